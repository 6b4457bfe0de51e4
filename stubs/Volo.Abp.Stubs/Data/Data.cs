// Stand-in for the ABP package Volo.Abp.Data (extra properties and data seeding), which NuGet does
// not serve here. Own code written from the module's callers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;

namespace Volo.Abp.Data;

[Serializable]
public class ExtraPropertyDictionary : Dictionary<string, object?>
{
}

public interface IHasExtraProperties
{
    ExtraPropertyDictionary ExtraProperties { get; }
}

public static class HasExtraPropertiesExtensions
{
    /// <summary>
    /// Object extension defaults are not part of this stand-in, so there are none to set.
    /// </summary>
    public static void SetDefaultsForExtraProperties(this IHasExtraProperties source)
    {
    }
}

public static class HasConcurrencyStampExtensions
{
    /// <summary>
    /// Keeps the stamp the caller read, so that saving a stale copy fails.
    /// </summary>
    public static void SetConcurrencyStampIfNotNull(this IHasConcurrencyStamp entity, string? concurrencyStamp)
    {
        if (!string.IsNullOrEmpty(concurrencyStamp))
        {
            entity.ConcurrencyStamp = concurrencyStamp;
        }
    }
}

public class DataSeedContext
{
    public Guid? TenantId { get; set; }

    public DataSeedContext(Guid? tenantId = null)
    {
        TenantId = tenantId;
    }
}

public interface IDataSeedContributor
{
    Task SeedAsync(DataSeedContext context);
}

public interface IDataSeeder
{
    Task SeedAsync(DataSeedContext? context = null);
}

public class DataSeeder : IDataSeeder, ITransientDependency
{
    protected IServiceProvider ServiceProvider { get; }

    public DataSeeder(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    public virtual async Task SeedAsync(DataSeedContext? context = null)
    {
        context ??= new DataSeedContext();
        using var scope = ServiceProvider.CreateScope();
        foreach (var contributorType in scope.ServiceProvider.GetRequiredService<AbpDataSeedContributorTypes>().Types)
        {
            var contributor = (IDataSeedContributor)scope.ServiceProvider.GetRequiredService(contributorType);
            await contributor.SeedAsync(context).ConfigureAwait(false);
        }
    }
}

/// <summary>
/// Every IDataSeedContributor class registered in the container, in registration order.
/// </summary>
public class AbpDataSeedContributorTypes
{
    public List<Type> Types { get; } = new();
}

public class AbpDataModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        var types = new AbpDataSeedContributorTypes();
        context.Services.AddSingleton(types);
        context.Services.OnRegistered(registered =>
        {
            if (typeof(IDataSeedContributor).IsAssignableFrom(registered.ImplementationType) && !types.Types.Contains(registered.ImplementationType))
            {
                types.Types.Add(registered.ImplementationType);
            }
        });
    }
}
