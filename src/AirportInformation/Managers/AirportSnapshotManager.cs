/*
 * Converts Airport entities into versioned AirportSnapshot records and into AirportCacheItem
 * entries for the anchor snapshot base class. Cache items come from the module's object mapper,
 * built from either a live entity or a stored snapshot. Snapshots are built by hand, each with a
 * fresh version Guid.
 */
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation.Managers;

public class AirportSnapshotManager : AnchorEntitySnapshotManagerBase<Airport, Guid, AirportSnapshot, Guid, AirportCacheItem>, IAirportSnapshotManager
{
    /// <summary>
    /// Resolved through ABP's LazyServiceProvider on first use rather than injected at
    /// construction.
    /// </summary>
    protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

    protected override AirportCacheItem MapToCacheItem(Airport entity)
    {
        return ObjectMapper.Map<Airport, AirportCacheItem>(entity);
    }

    protected override AirportCacheItem MapToCacheItem(AirportSnapshot snapshot)
    {
        return ObjectMapper.Map<AirportSnapshot, AirportCacheItem>(snapshot);
    }

    protected override AirportSnapshot MapToSnapshot(Airport entity)
    {
        // A new Guid on every call, so two snapshots of an unchanged airport still carry different
        // versions.
        var version = GuidGenerator.Create();
        // Arguments are positional, and many share a type (double, Guid?), so their order must
        // follow the AirportSnapshot constructor exactly; a swap would still compile.
        return new AirportSnapshot(version,
            entity.Id,
            entity.Name,
            entity.IcaoIdentifier,
            entity.IataCode,
            entity.ElevationInFeet,
            entity.TrafficPermittedTypes,
            entity.MilitaryOrCivilTypes,
            entity.AerodromeReferenceNumericCode,
            entity.AerodromeReferenceLetterCode,
            entity.FireFightingCategory,
            entity.AirportCode,
            entity.Latitude,
            entity.Longitude,
            entity.MagneticVariation,
            entity.FlightInformationRegionId,
            entity.CountryId,
            entity.ProvinceId,
            entity.CityId,
            entity.DistrictId,
            entity.TimezoneId
        );
    }
}
