/*
 * Setting definition provider for this module; its Define method adds no settings.
 */
using Volo.Abp.Settings;

namespace IxbeRio.AirportManagement.Settings;

public class AirportManagementSettingDefinitionProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
    }
}
