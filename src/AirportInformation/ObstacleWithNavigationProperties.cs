/*
 * Groups an obstacle with the Qfu, runway, airport, aerodrome obstacle and obstacle type it
 * relates to, so they travel together as one result.
 */
namespace IxbeRio.AirportManagement.AirportInformation
{
    public class ObstacleWithNavigationProperties
    {
        public Obstacle Obstacle { get; set; }
        public Qfu Qfu { get; set; }
        public Runway Runway { get; set; }
        public Airport Airport { get; set; }
        public AerodromeObstacle AerodromeObstacle { get; set; }
        public ObstacleType ObstacleType { get; set; }
    }
}
