/*
 * Lets the anchor-entity snapshot base copy Obstacle records into ObstacleSnapshot rows and cache
 * both as ObstacleCacheItem. Cache items come from the domain module's object mapper, and
 * snapshots are filled field by field under a fresh Guid key.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation.Managers
{
    public class ObstacleSnapshotsManager : AnchorEntityMultipleSnapshotsManagerBase<
        Obstacle,
        Guid,
        ObstacleSnapshot,
        Guid,
        ObstacleCacheItem,
        Guid>, IObstacleSnapshotsManager
    {
        protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

        protected override ObstacleCacheItem MapToCacheItem(Obstacle entity) =>
            ObjectMapper.Map<Obstacle, ObstacleCacheItem>(entity);

        /// <summary>
        /// Yields the same cache item type as the entity overload, so either source fills the cache
        /// with items of one shape.
        /// </summary>
        protected override ObstacleCacheItem MapToCacheItem(ObstacleSnapshot snapshot) =>
            ObjectMapper.Map<ObstacleSnapshot, ObstacleCacheItem>(snapshot);

        /// <summary>
        /// The fresh key comes first and entity.Id second. Swapped Guid arguments would still
        /// compile, so the order must track the constructor.
        /// </summary>
        protected override ObstacleSnapshot MapToSnapshot(Obstacle entity) =>
            new ObstacleSnapshot(GuidGenerator.Create(), entity.Id, entity.QfuId, entity.RunwayId, entity.AirportId, entity.ObstacleTypeId, entity.AerodromeObstacleId, entity.ObstacleCode, entity.QfuCode, entity.DistanceInMetersToEoT, entity.HeightInFeetToEoT, entity.LatDistanceInMeters);
    }
}
