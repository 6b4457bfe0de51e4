/*
 * Groups a Qfu with its Runway and Airport in one object with no logic.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuWithNavigationProperties
{
    public Qfu Qfu { get; set; }

    public Runway Runway { get; set; }

    public Airport Airport { get; set; }
}
