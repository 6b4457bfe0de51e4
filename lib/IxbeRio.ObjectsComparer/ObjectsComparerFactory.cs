/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: the default IObjectsComparerFactory.
/// </summary>
using System;
using ObjectsComparer;

namespace IxbeRio.ObjectsComparer;

public class ObjectsComparerFactory : IObjectsComparerFactory
{
    private readonly IServiceProvider _serviceProvider;

    public ObjectsComparerFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public bool IsEqual<T>(T x, T y)
    {
        var registered = (ObjectsComparerBase<T>)_serviceProvider.GetService(typeof(ObjectsComparerBase<T>));
        return registered?.IsEqual(x, y) ?? new Comparer<T>().Compare(x, y);
    }
}
