/*
 * Pairs a Runway with its Airport in one object with no logic.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class RunwayWithNavigationProperties
{
    public Runway Runway { get; set; }

    public Airport Airport { get; set; }
}
