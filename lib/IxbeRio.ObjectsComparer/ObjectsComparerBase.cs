/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: base class of a comparer registered for one type.
/// </summary>
using System;
using ObjectsComparer;

namespace IxbeRio.ObjectsComparer;

public abstract class ObjectsComparerBase<T>
{
    private readonly Lazy<Comparer<T>> _comparer;

    protected ObjectsComparerBase()
    {
        _comparer = new Lazy<Comparer<T>>(InitializeComparer);
    }

    /// <summary>The comparer built once, on first use, by <see cref="InitializeComparer"/>.</summary>
    public Comparer<T> Comparer => _comparer.Value;

    public bool IsEqual(T x, T y) => Comparer.Compare(x, y);

    protected abstract Comparer<T> InitializeComparer();
}
