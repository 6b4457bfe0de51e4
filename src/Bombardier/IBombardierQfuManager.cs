/*
 * Defines the transient domain service for a QFU extension record, which is created against a
 * runway and a QFU and carries level-off height and climb gradient values. Its cached queries
 * mirror those of IQfuManager: keyed by runway id or by airport ICAO identifier, they narrow from
 * all records to available ones, then to available departure or arrival ones for an aircraft type.
 * Each result pairs the record with its QFU or runway data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Bombardier.Caching;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.Bombardier;

public interface IBombardierQfuManager : IDomainService, ITransientDependency
{
    /// <summary>
    /// airportId is nullable while the runway and QFU ids are required; the four performance values
    /// all default to null.
    /// </summary>
    Task<BombardierQfu> CreateAsync(
        Guid? airportId,
        Guid runwayId,
        Guid qfuId,
        BombardierFixedGrossLevelOffHeightFlag? fixedGrossLevelOffHeightFlag = null,
        double? grossLevelOffHeightInFeet = null,
        double? approachClimbGrossGradientInPercent = null,
        double? landingClimbGrossGradientInPercent = null
        );

    /// <summary>
    /// Only the four performance values can change here; the airport, runway and QFU links are
    /// fixed at creation.
    /// </summary>
    Task<BombardierQfu> UpdateAsync(
        Guid id,
        BombardierFixedGrossLevelOffHeightFlag? fixedGrossLevelOffHeightFlag = null,
        double? grossLevelOffHeightInFeet = null,
        double? approachClimbGrossGradientInPercent = null,
        double? landingClimbGrossGradientInPercent = null
    );

    Task DeleteAsync(Guid id);

    /// <summary>
    /// Takes the linked QFU id rather than the record's own id.
    /// </summary>
    Task DeleteByQfuIdAsync(Guid qfuId);

    Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds);

    #region Cached Query
    Task<List<BombardierQfuWithQfuCacheItem>> GetQfusAsync(Guid runwayId, DateTime? retrieveTime = null);

    Task<List<BombardierQfuWithQfuCacheItem>> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime = null);

    Task<List<BombardierQfuWithQfuCacheItem>> GetAvailableDepartureQfusAsync(Guid runwayId, Guid aircraftTypeId, RunwayEosidType runwayEosidType, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);

    Task<List<BombardierQfuWithQfuCacheItem>> GetAvailableArrivalQfusAsync(Guid runwayId, Guid aircraftTypeId, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);


    /// <summary>
    /// Unlike the matching IQfuManager methods, these two give retrieveTime no default, so every
    /// caller must pass it, even when the value is null.
    /// </summary>
    Task<List<BombardierQfuWithRunwayCacheItem>> GetQfuWithRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime);

    Task<List<BombardierQfuWithRunwayCacheItem>> GetAvailableQfuWithRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime);

    Task<List<BombardierQfuWithRunwayCacheItem>> GetAvailableDepartureQfuWithRunwaysAsync(string airportIcaoIdentifier, Guid aircraftTypeId, RunwayEosidType runwayEosidType, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);

    Task<List<BombardierQfuWithRunwayCacheItem>> GetAvailableArrivalQfuWithRunwaysAsync(string airportIcaoIdentifier, Guid aircraftTypeId, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null);
    #endregion
}
