/*
 * Plugs Bombardier QFUs into the generic anchor snapshot manager by supplying its three mappings:
 * entity to cache item and snapshot to cache item through the module's object mapper, and entity
 * to snapshot by hand.
 */
using JetBrains.Annotations;
using System;
using IxbeRio.AirportManagement.Bombardier.Caching;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.Bombardier.Managers;

public class BombardierQfuSnapshotManager : AnchorEntitySnapshotManagerBase<BombardierQfu, Guid, BombardierQfuSnapshot, Guid, BombardierQfuCacheItem>, IBombardierQfuSnapshotManager
{
    /// <summary>
    /// Resolved lazily through the service provider rather than injected.
    /// </summary>
    protected IObjectMapper<AirportManagementDomainModule> ObjectMapper =>
        LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

    protected override BombardierQfuCacheItem MapToCacheItem(BombardierQfu entity)
    {
        return ObjectMapper.Map<BombardierQfu, BombardierQfuCacheItem>(entity);
    }

    protected override BombardierQfuCacheItem MapToCacheItem(BombardierQfuSnapshot snapshot)
    {
        return ObjectMapper.Map<BombardierQfuSnapshot, BombardierQfuCacheItem>(snapshot);
    }

    /// <summary>
    /// QfuCode, which the snapshot constructor does not take, is set by the initializer.
    /// </summary>
    protected override BombardierQfuSnapshot MapToSnapshot([NotNull] BombardierQfu entity)
    {
        // The snapshot gets a new id of its own, while entity.Id goes in as bombardierQfuId so the
        // copy points back at the live QFU.
        return new BombardierQfuSnapshot(GuidGenerator.Create(), entity.RunwayId, entity.AirportId, entity.QfuId, entity.Id,
                entity.FixedGrossLevelOffHeightFlag, entity.GrossLevelOffHeightInFeet,
                entity.ApproachClimbGrossGradientInPercent,
                entity.LandingClimbGrossGradientInPercent) { QfuCode = entity.QfuCode }
            ;
    }
}
