/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: compares two objects with the comparer registered for their type.
/// </summary>
namespace IxbeRio.ObjectsComparer;

public interface IObjectsComparerFactory
{
    /// <summary>
    /// True when x and y have no difference, by the ObjectsComparerBase&lt;T&gt; registered for T,
    /// else by a default comparer.
    /// </summary>
    bool IsEqual<T>(T x, T y);
}
