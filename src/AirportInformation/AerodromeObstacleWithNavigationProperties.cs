/*
 * Bundles an obstacle with its obstacle type and airport so a query can return all three together.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public class AerodromeObstacleWithNavigationProperties
{
    public AerodromeObstacle AerodromeObstacle { get; set; } = null!;
    public ObstacleType ObstacleType { get; set; } = null!;
    public Airport Airport { get; set; } = null!;
}
