/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: the non-generic view of a registered comparer.
/// </summary>
using System;

namespace IxbeRio.ObjectsComparer;

public interface IObjectsComparer
{
    /// <summary>The type of the objects this comparer compares.</summary>
    Type ObjectType { get; }

    /// <summary>True when the two objects have no difference.</summary>
    bool IsEqual(object x, object y);
}
