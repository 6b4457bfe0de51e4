/*
 * Three named options; Default has value zero, the enum's default.
 */
namespace IxbeRio.AirportManagement.Airbus;

public enum V2Type
{
    Default,
    Speed,
    SpeedRatio
}
