/*
 * Groups a setting with its airport and its linked QFU records for reads that need them together.
 */
using System.Collections.Generic;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuEosidSettingWithNavigationProperties
    {
        public QfuEosidSetting QfuEosidSetting { get; set; }
        public Airport Airport { get; set; } = null!;
        public List<Qfu> Qfus { get; set; } = null!;
    }
}
