/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: the ABP module that registers the comparer factory.
/// </summary>
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Modularity;

namespace IxbeRio.ObjectsComparer;

public class ObjectsComparerModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.TryAddSingleton<IObjectsComparerFactory, ObjectsComparerFactory>();
    }
}
