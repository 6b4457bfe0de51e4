/*
 * Provides BombardierQfu mappings to the anchor-entity snapshot base. Live entities and stored
 * snapshots both become BombardierQfuCacheItem through the domain module's object mapper, and new
 * snapshots are built directly with a fresh Guid key.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Bombardier.Caching;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.EntitySnapshot;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using IxbeRio.AirportManagement;

namespace IxbeRio.AirportManagement.Bombardier.Managers
{
    public class BombardierQfuSnapshotsManager : AnchorEntityMultipleSnapshotsManagerBase<
        BombardierQfu,
        Guid,
        BombardierQfuSnapshot,
        Guid,
        BombardierQfuCacheItem,
        Guid>, IBombardierQfuSnapshotsManager
    {

        /// <summary>
        /// Resolved through LazyServiceProvider when read; the lookup fails if no mapper for
        /// AirportManagementDomainModule is registered.
        /// </summary>
        protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

        protected override BombardierQfuCacheItem MapToCacheItem(BombardierQfu entity) =>
            ObjectMapper.Map<BombardierQfu, BombardierQfuCacheItem>(entity);
        
        protected override BombardierQfuCacheItem MapToCacheItem(BombardierQfuSnapshot snapshot) =>
            ObjectMapper.Map<BombardierQfuSnapshot, BombardierQfuCacheItem>(snapshot);

        /// <summary>
        /// The order differs from AirbusQfu: RunwayId, AirportId and QfuId come first, then
        /// entity.Id. All four are Guids, so a wrong order compiles silently and stores mismatched
        /// links.
        /// </summary>
        protected override BombardierQfuSnapshot MapToSnapshot(BombardierQfu entity) =>
            new BombardierQfuSnapshot(GuidGenerator.Create(), entity.RunwayId, entity.AirportId, entity.QfuId, entity.Id, entity.FixedGrossLevelOffHeightFlag, entity.GrossLevelOffHeightInFeet, entity.ApproachClimbGrossGradientInPercent, entity.LandingClimbGrossGradientInPercent);
    }
}
