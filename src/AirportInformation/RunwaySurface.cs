/*
 * Two members with implicit values: Paved 0, which is the default, and Unpaved 1.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum RunwaySurface
{
    Paved,
    Unpaved
}
