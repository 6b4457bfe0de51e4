/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: registers a module's comparers.
/// </summary>
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace IxbeRio.ObjectsComparer;

public static class ObjectsComparerServiceCollectionExtensions
{
    /// <summary>
    /// Registers every non-abstract ObjectsComparerBase&lt;T&gt; subclass in TModule's assembly as a
    /// singleton, as ObjectsComparerBase&lt;T&gt;.
    /// </summary>
    public static IServiceCollection AddObjectsComparer<TModule>(this IServiceCollection services)
    {
        foreach (var type in typeof(TModule).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
        {
            var baseType = FindComparerBase(type);
            if (baseType == null)
            {
                continue;
            }

            services.AddSingleton(baseType, type);
        }

        return services;
    }

    private static Type FindComparerBase(Type type)
    {
        for (var current = type.BaseType; current != null; current = current.BaseType)
        {
            if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(ObjectsComparerBase<>))
            {
                return current;
            }
        }

        return null;
    }
}
