/*
 * Creates and updates aerodrome obstacles through the repository. CreateAsync takes a new id from
 * GuidGenerator, lets the entity constructor enforce the bearing range, and inserts with autoSave
 * so the row is written at once instead of at the end of the unit of work. UpdateAsync checks the
 * bearing itself, loads the existing obstacle, overwrites its values and saves it the same way.
 */
using System;
using System.Threading.Tasks;
using IxbeRio.AirportManagement;
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.AirportInformation;

public class AerodromeObstacleManager : DomainService
{
    private readonly IAerodromeObstacleRepository _aerodromeObstacleRepository;

    public AerodromeObstacleManager(IAerodromeObstacleRepository aerodromeObstacleRepository)
    {
        _aerodromeObstacleRepository = aerodromeObstacleRepository;
    }

    public async Task<AerodromeObstacle> CreateAsync(
        Guid? obstacleTypeId, Guid airportId, int serialNumber, short magneticBearing, int distanceInMeters, double elevationInFeet, bool lighted)
    {
        Check.NotNull(airportId, nameof(airportId));

        var aerodromeObstacle = new AerodromeObstacle(
            GuidGenerator.Create(),
            obstacleTypeId, airportId, serialNumber, magneticBearing, distanceInMeters, elevationInFeet, lighted
        );

        return await _aerodromeObstacleRepository.InsertAsync(aerodromeObstacle, autoSave: true).ConfigureAwait(false);
    }

    public async Task<AerodromeObstacle> UpdateAsync(
        Guid id,
        Guid? obstacleTypeId, int serialNumber, short magneticBearing, int distanceInMeters, double elevationInFeet, bool lighted)
    {
        // The bearing keeps the constructor's 0 to 360 range.
        if (magneticBearing is < 0 or > 360)
            throw new ArgumentOutOfRangeException(nameof(magneticBearing), magneticBearing, "The value of 'magneticBearing' must be between 0 and 360");
        // GetAsync throws EntityNotFoundException when no obstacle has this id, so nothing is
        // changed for an unknown id.
        var aerodromeObstacle = await _aerodromeObstacleRepository.GetAsync(id).ConfigureAwait(false);

        // AirportId is not among the parameters, so an update keeps the obstacle on its original
        // airport.
        aerodromeObstacle.ObstacleTypeId = obstacleTypeId;
        aerodromeObstacle.SerialNumber = serialNumber;
        aerodromeObstacle.MagneticBearing = magneticBearing;
        aerodromeObstacle.DistanceInMeters = distanceInMeters;
        aerodromeObstacle.ElevationInFeet = elevationInFeet;
        aerodromeObstacle.Lighted = lighted;

        return await _aerodromeObstacleRepository.UpdateAsync(aerodromeObstacle, autoSave: true).ConfigureAwait(false);
    }
}
