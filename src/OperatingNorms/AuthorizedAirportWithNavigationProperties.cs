/*
 * Pairs an authorized airport with its Airport entity for reads that need both.
 */
using IxbeRio.AirportManagement.AirportInformation;

namespace IxbeRio.AirportManagement.OperatingNorms;

public class AuthorizedAirportWithNavigationProperties
{
    public AuthorizedAirport AuthorizedAirport { get; set; }

    public Airport Airport { get; set; }
}
