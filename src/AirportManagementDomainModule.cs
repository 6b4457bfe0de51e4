/*
 * Registers the airport management domain layer as an ABP module. Before services are registered
 * it attaches a callback that decides per registration whether to add the QFU filter interceptor,
 * and it adds a custom conventional registrar. It then sets up AutoMapper profiles and object
 * comparers found in this assembly.
 */
using Microsoft.Extensions.DependencyInjection;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;
using IxbeRio.AirportManagement.DependencyInjection;
using IxbeRio.EntitySnapshot;
using IxbeRio.ObjectsComparer;
using Volo.Abp.AutoMapper;
using Volo.Abp.Caching;
using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement;

[DependsOn(typeof(AbpDddDomainModule),
    typeof(AbpAutoMapperModule),
    typeof(ObjectsComparerModule),
    typeof(AbpCachingModule),
    typeof(EntitySnapshotModule),
    typeof(AirportManagementDomainSharedModule))]
public class AirportManagementDomainModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        // Attached in PreConfigureServices so the callback also sees the registrations made later
        // by conventional registration.
        context.Services.OnRegistered(QfuFilterContextInterceptorRegistrar.RegisterIfNeeded);
        
        context.Services.AddConventionalRegistrar(new AirportManagementConventionalRegistrar());
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<AirportManagementDomainModule>();
        // validate: false skips AutoMapper configuration validation, so unmapped members in these
        // profiles do not fail at startup.
        Configure<AbpAutoMapperOptions>(options => { options.AddMaps<AirportManagementDomainModule>(validate: false); });

        context.Services.AddObjectsComparer<AirportManagementDomainModule>();
    }
}
