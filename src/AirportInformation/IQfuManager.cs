/*
 * Defines the domain service for Qfu entities, which ABP registers as transient, covering create,
 * update and delete plus cached queries. The queries come in two families: one keyed by runway id
 * that returns QfuCacheItem lists, and one keyed by airport ICAO identifier that returns
 * QfuWithRunwayCacheItem lists. Each family narrows in the same steps, from all QFUs to available
 * ones, and then to available departure or arrival ones for an aircraft type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuManager : IDomainService, ITransientDependency
{
    /// <summary>
    /// The runway id, runway identifier, ident and QFU type are set only here, since UpdateAsync
    /// takes none of them. Distances are whole meters, elevations are feet and slope is a percent.
    /// </summary>
    Task<Qfu> CreateAsync(

        Guid runwayId,
        string runwayIdentifier,
        short magneticBearing,
        string ident,
        QfuType qfuType,
        int toraInMeters,
        int asdaInMeters,
        int todaInMeters,
        double runwayEndElevationInFeet,
        double thresholdElevationInFeet,
        double slopeInPercent,
        int? ldaInMeters = null,
        double? thresholdLatitude = null,
        double? thresholdLongitude = null,
        int? takeoffShiftInMeters = null,
        EntryAngle? entryAngle = null,
        RunwaySurface? takeoffRunwaySurface = null,
        RunwaySurface? stopwayRunwaySurface = null,
        RunwaySurface? landingRunwaySurface = null
        );

    /// <summary>
    /// Identifies the QFU by id alone, and every optional argument defaults to null when left out.
    /// </summary>
    Task<Qfu> UpdateAsync(
        Guid id,
        short magneticBearing,
        int toraInMeters,
        int asdaInMeters,
        int todaInMeters,
        double runwayEndElevationInFeet,
        double thresholdElevationInFeet,
        double slopeInPercent,
        int? ldaInMeters = null,
        double? thresholdLatitude = null,
        double? thresholdLongitude = null,
        int? takeoffShiftInMeters = null,
        EntryAngle? entryAngle = null,
        RunwaySurface? takeoffRunwaySurface = null,
        RunwaySurface? stopwayRunwaySurface = null,
        RunwaySurface? landingRunwaySurface = null
    );

    Task DeleteAsync(Guid id);

    /// <summary>
    /// Scoped by runway id; the sequence lists the QFU ids that the method name marks as the ones
    /// to keep.
    /// </summary>
    Task DeleteAllExceptGivenIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds);

    #region Cached Query
    Task<List<QfuCacheItem>> GetQfusAsync(Guid runwayId, DateTime? retrieveTime = null);

    Task<List<QfuCacheItem>> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime = null);

    /// <summary>
    /// Departure takes a RunwayEosidType and arrival does not; both accept an optional
    /// ExtraPropertyDictionary of extra concerns.
    /// </summary>
    Task<List<QfuCacheItem>> GetAvailableDepartureQfusAsync(Guid runwayId, Guid aircraftTypeId, RunwayEosidType runwayEosidType, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);

    Task<List<QfuCacheItem>> GetAvailableArrivalQfusAsync(Guid runwayId, Guid aircraftTypeId, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);


    /// <summary>
    /// Offers the same four levels as the runway-id queries, keyed by the airport's ICAO
    /// identifier, with each QFU returned alongside its runway.
    /// </summary>
    Task<List<QfuWithRunwayCacheItem>> GetQfuWithRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime = null);

    Task<List<QfuWithRunwayCacheItem>> GetAvailableQfuWithRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime = null);

    Task<List<QfuWithRunwayCacheItem>> GetAvailableDepartureQfuWithRunwaysAsync(string airportIcaoIdentifier, Guid aircraftTypeId, RunwayEosidType runwayEosidType, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);

    Task<List<QfuWithRunwayCacheItem>> GetAvailableArrivalQfuWithRunwaysAsync(string airportIcaoIdentifier, Guid aircraftTypeId, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);
    #endregion
}
