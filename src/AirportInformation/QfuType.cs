/*
 * Four members with implicit values 0 to 3, from Takeoff, the default, to DisplacedThreshold.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum QfuType
{
    Takeoff,
    Landing,
    Both,
    DisplacedThreshold
}
