/*
 * Three members with implicit values: Regular 0, which is the default, then Alternate 1 and
 * Emergency 2.
 */
namespace IxbeRio.AirportManagement.OperatingNorms;

public enum AuthorizedAirportType
{
    Regular,
    Alternate,
    Emergency
}
