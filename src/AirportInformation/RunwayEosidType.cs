using System;

namespace IxbeRio.AirportManagement.AirportInformation;

/// <summary>
/// Which QFUs an engine-out departure may use; Both means no preference.
/// </summary>
[Flags]
public enum RunwayEosidType
{
    Both = 0,
    AirportRunwayStandardEosid = 1,
    LimitRunwayEosidSetting = 2,
    LimitRunwayEosidSettingFirst = 4,
    AirportManagementSetting = 8
}
