// Stand-in for the ABP package Volo.Abp.Settings, which NuGet does not serve here. Own code written
// from the module's callers: the module defines no settings, so nothing reads them.
namespace Volo.Abp.Settings;

public interface ISettingDefinitionContext
{
}

public abstract class SettingDefinitionProvider
{
    public abstract void Define(ISettingDefinitionContext context);
}
