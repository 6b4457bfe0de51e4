/*
 * Bundles a QFU availability limit with its airport and QFU into one result.
 */
namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuAvailableLimitWithNavigationProperties
    {
        public QfuAvailableLimit QfuAvailableLimit { get; set; }
        public Airport Airport { get; set; }
        public Qfu Qfu { get; set; }
    }
}
