/*
 * Customizes the ABP conventional registrar so that only types assignable to IRunwayQfuFilter are
 * registered automatically, and every other type is reported as disabled. Accepted filters get a
 * transient lifetime by default and are exposed as IRunwayQfuFilter in addition to the services
 * the base exposes. AddType follows the base flow but sends ReplaceServices and TryRegister
 * through the Replace and TryAdd helpers in this file, whose matching rules look at implementation
 * types as well as service types.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace IxbeRio.AirportManagement.DependencyInjection;

public class AirportManagementConventionalRegistrar : DefaultConventionalRegistrar
{
    protected override bool IsConventionalRegistrationDisabled(Type type)
    {
        // The negation turns this into an allow-list: a non-filter type is disabled even when the
        // base would accept it, and a filter can still be disabled by the base rules.
        return !IsRunwayQfuFilter(type) || base.IsConventionalRegistrationDisabled(type);
    }

    private static bool IsRunwayQfuFilter(Type type)
    {
        return typeof(IRunwayQfuFilter).IsAssignableFrom(type);
    }

    public override void AddType(IServiceCollection services, Type type)
    {
        if (IsConventionalRegistrationDisabled(type))
        {
            return;
        }

        var dependencyAttribute = GetDependencyAttributeOrNull(type);
        var lifeTime = GetLifeTimeOrNull(type, dependencyAttribute);
        if (lifeTime == null)
        {
            return;
        }

        var exposedServiceTypes = GetExposedServiceTypes(type);

        TriggerServiceExposing(services, type, exposedServiceTypes);

        foreach (var exposedServiceType in exposedServiceTypes)
        {
            // One descriptor is built per exposed type, and each one carries identifiers for the
            // whole exposed set.
            var serviceDescriptor = CreateServiceDescriptor(type, null, exposedServiceType, exposedServiceTypes.Select(x => new ServiceIdentifier(x)).ToList(), lifeTime.Value);

            if (dependencyAttribute != null && dependencyAttribute.ReplaceServices)
            {
                // Replace removes only an entry registered with this type's direct base class for
                // the same service, so sibling implementations stay registered.
                services.Replace(serviceDescriptor);
            }
            else if (dependencyAttribute != null && dependencyAttribute.TryRegister)
            {
                services.TryAdd(serviceDescriptor);
            }
            else
            {
                services.Add(serviceDescriptor);
            }
        }
    }

    protected override ServiceLifetime? GetDefaultLifeTimeOrNull(Type type)
    {
        if (IsRunwayQfuFilter(type))
        {
            return ServiceLifetime.Transient;
        }

        return base.GetDefaultLifeTimeOrNull(type);
    }

    protected override List<Type> GetExposedServiceTypes(Type type)
    {
        var result = base.GetExposedServiceTypes(type);

        var runwayQfuFilterType = typeof(IRunwayQfuFilter);
        if (!result.Contains(runwayQfuFilterType))
        {
            result.Add(runwayQfuFilterType);
        }

        return result;
    }
}

internal static class ServiceCollectionExtensions
{
    public static IServiceCollection Replace(this IServiceCollection services, ServiceDescriptor descriptor)
    {
        Check.NotNull(services, nameof(services));
        Check.NotNull(descriptor, nameof(descriptor));

        for (var i = 0; i < services.Count; i++)
        {
            var currentImplementationType = services[i].ImplementationType;

            // Only the direct base type matches. For Derived : Base, an existing
            // (IRunwayQfuFilter, Base) entry is removed, but an entry for Base's own base class is
            // not. Only the first match is removed, and when there is no match the descriptor is
            // simply appended.
            if (currentImplementationType == descriptor.ImplementationType?.BaseType && services[i].ServiceType == descriptor.ServiceType)
            {
                services.RemoveAt(i);
                break;
            }
        }

        services.Add(descriptor);
        return services;
    }

    public static void TryAdd(this IServiceCollection services, ServiceDescriptor descriptor)
    {
        Check.NotNull(services, nameof(services));
        Check.NotNull(descriptor, nameof(descriptor));

        // Only an exact duplicate of both implementation type and service type is skipped, so
        // several filter implementations can coexist under IRunwayQfuFilter.
        for (var i = services.Count - 1; i >= 0; i--)
        {
            if (services[i].ImplementationType == descriptor.ImplementationType && services[i].ServiceType == descriptor.ServiceType)
            {
                return;
            }
        }

        services.Add(descriptor);
    }
}
