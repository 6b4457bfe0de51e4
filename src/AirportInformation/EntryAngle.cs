/*
 * Each value equals its degree count: 0, 90 or 180, with Degrees0 as the default.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum EntryAngle
{
    Degrees0 = 0,
    Degrees90 = 90,
    Degrees180 = 180
}
