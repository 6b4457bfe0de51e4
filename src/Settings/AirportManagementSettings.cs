/*
 * Holds the setting group name constant for this module.
 */
using Volo.Abp.Settings;

namespace IxbeRio.AirportManagement.Settings;

public static class AirportManagementSettings
{
    public const string GroupName = "AirportManagement";
}
