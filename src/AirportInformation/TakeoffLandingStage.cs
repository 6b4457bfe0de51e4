namespace IxbeRio.AirportManagement.AirportInformation;

/// <summary>
/// Departure and Arrival are the names the QFU managers use for Takeoff and Landing.
/// </summary>
public enum TakeoffLandingStage
{
    Takeoff = 1,
    Landing = 2,
    Departure = Takeoff,
    Arrival = Landing
}
