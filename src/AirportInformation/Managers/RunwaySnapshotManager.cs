/*
 * Builds versioned RunwaySnapshot records and RunwayCacheItem entries from Runway entities for the
 * anchor snapshot base class. Cache items are produced by the module's object mapper from either
 * the entity or a stored snapshot. Snapshots are constructed by hand with a fresh version Guid.
 */
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation.Managers;

public class RunwaySnapshotManager : AnchorEntitySnapshotManagerBase<Runway, Guid, RunwaySnapshot, Guid, RunwayCacheItem>, 
    IRunwaySnapshotManager
{
    /// <summary>
    /// Resolved on first use through ABP's LazyServiceProvider.
    /// </summary>
    protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

    protected override RunwayCacheItem MapToCacheItem(Runway entity)
    {
        return ObjectMapper.Map<Runway, RunwayCacheItem>(entity);
    }

    protected override RunwayCacheItem MapToCacheItem(RunwaySnapshot snapshot)
    {
        return ObjectMapper.Map<RunwaySnapshot, RunwayCacheItem>(snapshot);
    }

    protected override RunwaySnapshot MapToSnapshot(Runway entity)
    {
        // Each call creates a distinct version Guid.
        var version = GuidGenerator.Create();
        // Arguments are positional and must match the RunwaySnapshot constructor's parameter
        // order.
        return new RunwaySnapshot(version,
            entity.Id,
            entity.AirportId,
            entity.RunwayIdentification,
            entity.WidthInMeters,
            entity.LengthInMeters,
            entity.Strength,
            entity.MagneticBearing,
            entity.RunwayPavement,
            entity.RunwayCode,
            entity.AirportCode,
            entity.StabilizedShoulderInMeters);
    }
}
