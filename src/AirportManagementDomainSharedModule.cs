using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement;

/// <summary>
/// Shared part of the module: its localized texts (Localization/AirportManagementResource.resx),
/// read through IStringLocalizer&lt;AirportManagementResource&gt;.
/// </summary>
public class AirportManagementDomainSharedModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddLocalization();
    }
}
