/*
 * Builds versioned ObstacleSnapshot records and ObstacleCacheItem entries from Obstacle entities
 * for the anchor snapshot base class. The snapshot keeps the QFU, runway, airport and type keys.
 * The cache item, whether mapped from the entity or from a snapshot, can hold only Id, code,
 * distances and height.
 */
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation.Managers;

public class ObstacleSnapshotManager : AnchorEntitySnapshotManagerBase<Obstacle, Guid, ObstacleSnapshot, Guid, ObstacleCacheItem>, IObstacleSnapshotManager
{
    protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

    protected override ObstacleCacheItem MapToCacheItem(Obstacle entity)
    {
        return ObjectMapper.Map<Obstacle, ObstacleCacheItem>(entity);
    }

    protected override ObstacleCacheItem MapToCacheItem(ObstacleSnapshot snapshot)
    {
        return ObjectMapper.Map<ObstacleSnapshot, ObstacleCacheItem>(snapshot);
    }

    protected override ObstacleSnapshot MapToSnapshot(Obstacle entity)
    {
        // Fresh Guid per call, so every snapshot gets its own version.
        var version = GuidGenerator.Create();
        // Positional arguments; the order must match the ObstacleSnapshot constructor.
        return new ObstacleSnapshot(version,
            entity.Id,
            entity.QfuId,
            entity.RunwayId,
            entity.AirportId,
            entity.ObstacleTypeId,
            entity.AerodromeObstacleId,
            entity.ObstacleCode,
            entity.QfuCode,
            entity.DistanceInMetersToEoT,
            entity.HeightInFeetToEoT,
            entity.LatDistanceInMeters
        );
    }
}
