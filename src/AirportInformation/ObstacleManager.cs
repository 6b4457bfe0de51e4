/*
 * Maintains the runway obstacles of each QFU and keeps them in step with airport-wide aerodrome
 * obstacles, converting between a polar position (bearing, distance, elevation) and
 * runway-relative values (distance to EoT, lateral offset, height). Every write to an existing
 * obstacle follows one order: the snapshot manager's GetOrAddAsync for the obstacle id, then the
 * repository change, then UnAnchorLatestSnapshotAsync with the audit time the change produced.
 * Inserts instead call GetOrAddAsync afterwards with the creation time. Reads go through the
 * snapshot manager, optionally at a past time. Obstacle codes and aerodrome serial numbers are
 * handed out as the current maximum plus one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.AirportInformation.Managers;
using System;
using static System.Math;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using IxbeRio.ObjectsComparer;

namespace IxbeRio.AirportManagement.AirportInformation;

public class ObstacleManager : DomainService, IObstacleManager
{
    /// <summary>
    /// Each dependency is resolved through ABP's lazy service provider on first access rather than
    /// injected by constructor.
    /// </summary>
    protected IObjectsComparerFactory ComparerFactory => LazyServiceProvider.LazyGetRequiredService<IObjectsComparerFactory>();
    protected IObstacleRepository ObstacleRepository => LazyServiceProvider.LazyGetRequiredService<IObstacleRepository>();
    protected IRepository<Qfu, Guid> QfuRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<Qfu, Guid>>();
    protected IRepository<AerodromeObstacle, Guid> AerodromeObstacleRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<AerodromeObstacle, Guid>>();
    protected IObstacleSnapshotManager ObstacleSnapshotManager => LazyServiceProvider.LazyGetRequiredService<IObstacleSnapshotManager>();

    #region override
    public async Task<Obstacle> CreateAsync(Guid qfuId,
        Guid? aerodromeObstacleId,
        Guid? obstacleTypeId,
        double distanceInMetersToEoT,
        double heightInFeetToEoT,
        double latDistanceInMetersToEoT)
    {
        // The maximum is taken over all obstacles the repository returns, not per QFU: with codes
        // 3 and 7 stored, the new obstacle gets 8.
        var obstacleCode = await GetMaxObstacleCodeAsync().ConfigureAwait(false) + 1;
        // Runway and airport ids and the QFU code are copied from the QFU, so an unknown qfuId
        // fails here before anything is inserted.
        var qfu = await QfuRepository.GetAsync(qfuId).ConfigureAwait(false);

        var obstacle = new Obstacle(GuidGenerator.Create(),
            qfuId,
            qfu.RunwayId,
            qfu.AirportId,
            aerodromeObstacleId,
            obstacleTypeId,
            obstacleCode,
            qfu.QfuCode,
            distanceInMetersToEoT,
            heightInFeetToEoT,
            latDistanceInMetersToEoT);

        obstacle = await ObstacleRepository.InsertAsync(obstacle).ConfigureAwait(false);
        // Called only after the insert, because it needs the new id and the CreationTime the
        // insert set.
        await ObstacleSnapshotManager.GetOrAddAsync(obstacle.Id, obstacle.CreationTime).ConfigureAwait(false);

        return obstacle;
    }

    public async Task<Obstacle> UpdateAsync(Guid id,
        Guid? obstacleTypeId,
        double distanceInMetersToEoT,
        double heightInFeetToEoT,
        double latDistanceInMetersToEoT)
    {
        var obstacleInDb = await ObstacleRepository.GetAsync(id).ConfigureAwait(false);

        // A throw-away entity holding the requested values and the stored identity fields; it is
        // never saved and only feeds the equality check.
        var updatedObstacle = new Obstacle(GuidGenerator.Create(),
            obstacleInDb.QfuId,
            obstacleInDb.RunwayId,
            obstacleInDb.AirportId,
            obstacleInDb.AerodromeObstacleId,
            obstacleTypeId,
            obstacleInDb.ObstacleCode,
            obstacleInDb.QfuCode,
            distanceInMetersToEoT,
            heightInFeetToEoT,
            latDistanceInMetersToEoT);

        // When the comparer reports no difference, nothing is written and no snapshot call is
        // made, so a repeated identical update leaves no new snapshot.
        if (ComparerFactory.IsEqual(updatedObstacle, obstacleInDb))
        {
            return obstacleInDb;
        }

        // Called while the stored obstacle still holds its old values.
        await ObstacleSnapshotManager.GetOrAddAsync(id).ConfigureAwait(false);

        // Only the type and the three geometric values change; QfuId, AerodromeObstacleId and
        // ObstacleCode are never altered by an update.
        obstacleInDb.ObstacleTypeId = obstacleTypeId;
        obstacleInDb.DistanceInMetersToEoT = distanceInMetersToEoT;
        obstacleInDb.HeightInFeetToEoT = heightInFeetToEoT;
        obstacleInDb.LatDistanceInMeters = latDistanceInMetersToEoT;
        obstacleInDb = await ObstacleRepository.UpdateAsync(obstacleInDb).ConfigureAwait(false);

        // LastModificationTime must have been set by UpdateAsync; if it is null, .Value throws
        // after the update has already run.
        await ObstacleSnapshotManager.UnAnchorLatestSnapshotAsync(id, obstacleInDb.LastModificationTime!.Value).ConfigureAwait(false);

        return obstacleInDb;
    }

    public async Task DeleteAsync(Guid id)
    {
        var obstacle = await ObstacleRepository.GetAsync(id).ConfigureAwait(false);

        await ObstacleSnapshotManager.GetOrAddAsync(id).ConfigureAwait(false);
        await ObstacleRepository.DeleteAsync(obstacle).ConfigureAwait(false);

        // DeletionTime is read from the entity after DeleteAsync; if the delete leaves it null,
        // .Value throws.
        await ObstacleSnapshotManager.UnAnchorLatestSnapshotAsync(id, obstacle.DeletionTime!.Value).ConfigureAwait(false);
    }

    public async Task<List<ObstacleCacheItem>> GetObstaclesAsync(Guid qfuId, DateTime? retrieveTime = null)
    {
        // A null retrieveTime is passed on unchanged; the result is cache items from the snapshot
        // manager, not Obstacle entities.
        return await ObstacleSnapshotManager.GetListAsync(x => x.QfuId == qfuId, retrieveTime).ConfigureAwait(false);
    }
    #endregion

    #region ILink
    public async Task<Obstacle> LinkAsync(Guid qfuId, Guid aerodromeObstacleId)
    {
        // The next code is computed even when an existing link is found; it is then ignored in
        // favour of the stored code.
        var obstacleCode = await GetMaxObstacleCodeAsync().ConfigureAwait(false) + 1;
        var qfu = await QfuRepository.GetAsync(qfuId).ConfigureAwait(false);
        var aerodromeObstacle = await AerodromeObstacleRepository.GetAsync(aerodromeObstacleId).ConfigureAwait(false);
        // Turns the aerodrome obstacle's polar position into values relative to this QFU; Convert
        // shows a traced example.
        var (distance, latDistance, height) = Convert(qfu.MagneticBearing, qfu.ToraInMeters, qfu.RunwayEndElevationInFeet, aerodromeObstacle.MagneticBearing, aerodromeObstacle.DistanceInMeters, aerodromeObstacle.ElevationInFeet);

        // Linking the same QFU and aerodrome obstacle twice finds this record and refreshes it
        // instead of inserting a second obstacle.
        var existedObstacle = await ObstacleRepository.FirstOrDefaultAsync(x => x.QfuId == qfuId && x.AerodromeObstacleId == aerodromeObstacleId).ConfigureAwait(false);

        var newObstacle = new Obstacle(GuidGenerator.Create(), qfuId, qfu.RunwayId, qfu.AirportId, aerodromeObstacleId, aerodromeObstacle.ObstacleTypeId, existedObstacle?.ObstacleCode ?? obstacleCode, qfu.QfuCode, distance, height, latDistance);
        if (existedObstacle is not null)
        {
            // The comparison carries the stored code and ignores the id, while only the three
            // geometric fields are copied onto the existing record.
            if (!ComparerFactory.IsEqual(newObstacle, existedObstacle))
            {
                await ObstacleSnapshotManager.GetOrAddAsync(existedObstacle.Id).ConfigureAwait(false);
                existedObstacle.DistanceInMetersToEoT = distance;
                existedObstacle.LatDistanceInMeters = latDistance;
                existedObstacle.HeightInFeetToEoT = height;
                existedObstacle = await ObstacleRepository.UpdateAsync(existedObstacle).ConfigureAwait(false);
                await ObstacleSnapshotManager.UnAnchorLatestSnapshotAsync(existedObstacle.Id, existedObstacle.LastModificationTime!.Value).ConfigureAwait(false);
            }

            // An existing link is returned whether or not it changed.
            return existedObstacle;
        }

        // Only a pair not yet linked reaches the insert, which uses the freshly computed code.
        newObstacle = await ObstacleRepository.InsertAsync(newObstacle).ConfigureAwait(false);
        await ObstacleSnapshotManager.GetOrAddAsync(newObstacle.Id, newObstacle.CreationTime).ConfigureAwait(false);
        return newObstacle;
    }

    /// <summary>
    /// The obstacles of the given QFUs that are linked to the aerodrome obstacle lose the link; the
    /// obstacles themselves stay.
    /// </summary>
    public async Task UnlinkAsync(Guid aerodromeObstacleId, params Guid[] qfuIds)
    {
        // An empty qfuIds matches nothing, so the call then changes no obstacle.
        var obstacles = await ObstacleRepository.GetListAsync(x => x.AerodromeObstacleId == aerodromeObstacleId && qfuIds.Contains(x.QfuId)).ConfigureAwait(false);
        await UnlinkObstaclesAsync(obstacles).ConfigureAwait(false);
    }

    public async Task UnlinkAsync(params Guid[] aerodromeObstacleIds)
    {
        // The null check guards .Value for obstacles that have no link.
        var obstacles = await ObstacleRepository.GetListAsync(x => x.AerodromeObstacleId != null && aerodromeObstacleIds.Contains(x.AerodromeObstacleId.Value)).ConfigureAwait(false);
        await UnlinkObstaclesAsync(obstacles).ConfigureAwait(false);
    }

    /// <summary>
    /// Reverse of LinkAsync: the aerodrome obstacle's distance, bearing and elevation come from the
    /// obstacle and its QFU. An unlinked obstacle gets a new aerodrome obstacle of the QFU's airport.
    /// </summary>
    public async Task<AerodromeObstacle> LinkBackAsync(Guid obstacleId)
    {
        var obstacle = await ObstacleRepository.GetAsync(obstacleId).ConfigureAwait(false);
        var qfu = await QfuRepository.GetAsync(obstacle.QfuId).ConfigureAwait(false);

        // Runway-relative values back to polar form, with distance and bearing as whole numbers.
        var (distance, magneticBearing, elevation) = ConvertBack(qfu.MagneticBearing, qfu.ToraInMeters, qfu.RunwayEndElevationInFeet, obstacle.DistanceInMetersToEoT, obstacle.HeightInFeetToEoT, obstacle.LatDistanceInMeters);

        // A linked obstacle overwrites its aerodrome obstacle's position in place, with no
        // snapshot calls; the obstacle itself is left unchanged.
        if (obstacle.AerodromeObstacleId.HasValue)
        {
            var aerodromeObstacle = await AerodromeObstacleRepository.GetAsync(obstacle.AerodromeObstacleId.Value).ConfigureAwait(false);
            aerodromeObstacle.DistanceInMeters = distance;
            aerodromeObstacle.MagneticBearing = magneticBearing;
            aerodromeObstacle.ElevationInFeet = elevation;

            return await AerodromeObstacleRepository.UpdateAsync(aerodromeObstacle).ConfigureAwait(false);
        }

        // Casting to int? makes the maximum null when the airport has no aerodrome obstacles yet,
        // so the first serial number is 1; after serials 1 to 4 the next is 5.
        var serialNumbers = (await AerodromeObstacleRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(x => x.AirportId == qfu.AirportId)
            .Select(x => (int?)x.SerialNumber);
        var serialNumber = (await AsyncExecuter.MaxAsync(serialNumbers).ConfigureAwait(false) ?? 0) + 1;

        // AirportId!.Value throws when the QFU has no airport, before anything is inserted.
        var newAerodromeObstacle = new AerodromeObstacle(GuidGenerator.Create(), obstacle.ObstacleTypeId, qfu.AirportId!.Value, serialNumber, magneticBearing, distance, elevation, false);
        newAerodromeObstacle = await AerodromeObstacleRepository.InsertAsync(newAerodromeObstacle).ConfigureAwait(false);

        // The link is stored only after the new aerodrome obstacle exists, so its id is available,
        // and goes through the usual snapshot bracket.
        await ObstacleSnapshotManager.GetOrAddAsync(obstacle.Id).ConfigureAwait(false);
        obstacle.AerodromeObstacleId = newAerodromeObstacle.Id;
        obstacle = await ObstacleRepository.UpdateAsync(obstacle).ConfigureAwait(false);
        await ObstacleSnapshotManager.UnAnchorLatestSnapshotAsync(obstacle.Id, obstacle.LastModificationTime!.Value).ConfigureAwait(false);

        return newAerodromeObstacle;
    }

    public async Task LinkBackAsync(Guid[] obstacleIds)
    {
        // Obstacles are handled one at a time in order; an exception stops the loop, and earlier
        // ones are not undone here.
        foreach (var obstacleId in obstacleIds)
        {
            await LinkBackAsync(obstacleId).ConfigureAwait(false);
        }
    }
    #endregion

    #region Private
    /// <summary>
    /// Convert Aerodrome Obstacle to Runway Obstacle
    /// </summary>
    /// <param name="runwayMagneticBearing"></param>
    /// <param name="toraInMeters"></param>
    /// <param name="runwayEndElevationInFeet"></param>
    /// <param name="obstacleMagneticBearing"></param>
    /// <param name="obstacleDistanceInMeters"></param>
    /// <param name="obstacleElevationInFeet"></param>
    /// <returns>
    /// DistanceInMetersToEoT;
    /// LatDistanceInMeters;
    /// HeightInFeetToEoT
    /// </returns>
    private (double, double, double) Convert(short runwayMagneticBearing, int toraInMeters, double runwayEndElevationInFeet, short obstacleMagneticBearing, double obstacleDistanceInMeters, double obstacleElevationInFeet)
    {
        // aerodrome obstacle to runway Coordinates
        // distance
        var radians = (360 - (obstacleMagneticBearing - runwayMagneticBearing % 180)) % 360d / 180d * PI;
        // With runway 90, obstacle at 90 and 1000 m, TORA 3000: runway bearing mod 180 is 90, the
        // angle is 0, cosine 1, factor +1, so distance is 1000 - 1500 = -500. Runway 270 with
        // obstacle at 270 gives angle 180, cosine -1 and factor -1, and again -500, so folding the
        // bearing mod 180 and restoring the sign gives one result for both runway directions.
        var distance = obstacleDistanceInMeters * Cos(radians) * (runwayMagneticBearing % 360 < 180 ? 1 : -1) - toraInMeters / 2d;

        // lateral distance
        var latDistance = obstacleDistanceInMeters * Sin(radians);
        // The lateral distance takes its sign from the bearing difference brought into [-180, 180),
        // not from the sine, so an obstacle clockwise of the runway is positive, across north too.
        latDistance = Sign((obstacleMagneticBearing - runwayMagneticBearing + 540) % 360 - 180) * Abs(latDistance);

        // height
        var height = obstacleElevationInFeet - runwayEndElevationInFeet;

        // precision up to 4 digits
        distance = Math.Round(distance, 4);
        // Math.Round without a mode rounds midpoints to even, so a 5 in the fifth decimal goes to
        // the even neighbour.
        latDistance = Math.Round(latDistance, 4);
        height = Math.Round(height, 4);

        return (distance, latDistance, height);
    }

    /// <summary>
    /// Convert Runway Obstacle to Aerodrome Obstacle
    /// </summary>
    /// <param name="runwayMagneticBearing"></param>
    /// <param name="toraInMeters"></param>
    /// <param name="runwayEndElevationInFeet"></param>
    /// <param name="obstacleDistanceInMetersToEoT"></param>
    /// <param name="obstacleHeightInFeetToEoT"></param>
    /// <param name="obstacleLatDistanceInMeters"></param>
    /// <returns>
    /// DistanceInMeters;
    /// MagneticBearing;
    /// ElevationInFeet
    /// </returns>
    private (int, short, double) ConvertBack(short runwayMagneticBearing, int toraInMeters, double runwayEndElevationInFeet, double obstacleDistanceInMetersToEoT, double obstacleHeightInFeetToEoT, double obstacleLatDistanceInMeters)
    {
        // elevation
        var elevation = runwayEndElevationInFeet + obstacleHeightInFeetToEoT;

        // distance
        var distance = obstacleDistanceInMetersToEoT + toraInMeters / 2d;
        // Rounded to whole metres on return.
        var directDistance = Math.Sqrt(
            Math.Pow(distance, 2) +
            Math.Pow(obstacleLatDistanceInMeters, 2)
            );

        // magnetic bearing
        var theta = Math.Atan2(obstacleLatDistanceInMeters, distance) * 180d / PI;
        // Trace: runway 90, TORA 3000, distance to EoT -515.2, lateral 173.6 give an along value
        // of 984.8, a direct distance of about 1000 and theta about 10°, so the bearing is 100,
        // undoing Convert for an obstacle at 100° and 1000 m. Adding 360 keeps a negative theta in
        // range: runway 10 with theta -20 gives 350.
        var magneticBearing = (runwayMagneticBearing + theta + 360d) % 360d;

        // precision accuracy
        elevation = Math.Round(elevation, 4);
        // The bearing is also rounded to a whole degree, midpoints to even; elevation keeps four
        // decimals.
        return (Math.Round(directDistance).To<int>(), Math.Round(magneticBearing).To<short>(), elevation);
    }

    /// <summary>
    /// Each obstacle gets its own snapshot bracket; only the link is cleared.
    /// </summary>
    private async Task UnlinkObstaclesAsync(List<Obstacle> obstacles)
    {
        foreach (var obstacle in obstacles)
        {
            await ObstacleSnapshotManager.GetOrAddAsync(obstacle.Id).ConfigureAwait(false);
            obstacle.AerodromeObstacleId = null;
            await ObstacleRepository.UpdateAsync(obstacle).ConfigureAwait(false);
            await ObstacleSnapshotManager.UnAnchorLatestSnapshotAsync(obstacle.Id, obstacle.LastModificationTime!.Value).ConfigureAwait(false);
        }
    }

    private async Task<int> GetMaxObstacleCodeAsync()
    {
        // LINQ Max over an empty non-nullable sequence throws, so the empty case returns 0 and the
        // first code becomes 1.
        if (!await ObstacleRepository.AnyAsync().ConfigureAwait(false))
        {
            return 0;
        }

        return await ObstacleRepository.MaxAsync(x => x.ObstacleCode).ConfigureAwait(false);
    }
    #endregion
}
