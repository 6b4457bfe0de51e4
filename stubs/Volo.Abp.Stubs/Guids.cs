// Stand-in for the ABP package Volo.Abp.Guids, which NuGet does not serve here. Own code written
// from the module's callers.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Modularity;

namespace Volo.Abp.Guids;

public interface IGuidGenerator
{
    Guid Create();
}

public class SimpleGuidGenerator : IGuidGenerator
{
    public static SimpleGuidGenerator Instance { get; } = new();

    public virtual Guid Create() => Guid.NewGuid();
}

public class AbpGuidsModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.TryAddSingleton<IGuidGenerator>(SimpleGuidGenerator.Instance);
    }
}
