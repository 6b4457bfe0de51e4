/*
 * Four members with implicit values 0 to 3; Asphalt, at 0, is the default.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum RunwayPavement
{
    Asphalt,
    Concrete,
    Gravel,
    Grass
}
