/*
 * Builds versioned QfuSnapshot records and QfuCacheItem entries from Qfu entities for the anchor
 * snapshot base class. Cache items come from the module's object mapper, built from the entity or
 * from a stored snapshot. Snapshots are built by hand with a fresh version Guid and also carry
 * AirportId and RunwayCode, which the cache item has no place for.
 */
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation.Managers;

public class QfuSnapshotManager : AnchorEntitySnapshotManagerBase<Qfu, Guid, QfuSnapshot, Guid, QfuCacheItem>, IQfuSnapshotManager
{
    /// <summary>
    /// Looked up lazily on first access through ABP's LazyServiceProvider.
    /// </summary>
    protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

    protected override QfuCacheItem MapToCacheItem(Qfu entity)
    {
        return ObjectMapper.Map<Qfu, QfuCacheItem>(entity);
    }

    protected override QfuCacheItem MapToCacheItem(QfuSnapshot snapshot)
    {
        return ObjectMapper.Map<QfuSnapshot, QfuCacheItem>(snapshot);
    }

    protected override QfuSnapshot MapToSnapshot(Qfu entity)
    {
        // A new Guid per call gives each snapshot its own version.
        var version = GuidGenerator.Create();
        // The order follows the QfuSnapshot constructor, not QfuCacheItem's property order.
        // Neighbours share types (int distances, double elevations), so a swap would compile
        // silently.
        return new QfuSnapshot(version,
            entity.Id,
            entity.RunwayId,
            entity.AirportId,
            entity.QfuCode,
            entity.RunwayCode,
            entity.RunwayIdentifier,
            entity.QfuType,
            entity.Ident,
            entity.MagneticBearing,
            entity.ToraInMeters,
            entity.AsdaInMeters,
            entity.TodaInMeters,
            entity.RunwayEndElevationInFeet,
            entity.ThresholdElevationInFeet,
            entity.SlopeInPercent,
            entity.LdaInMeters,
            entity.ThresholdLatitude,
            entity.ThresholdLongitude,
            entity.TakeoffShiftInMeters,
            entity.EntryAngle,
            entity.TakeoffRunwaySurface,
            entity.StopwayRunwaySurface,
            entity.LandingRunwaySurface
        );
    }
}
