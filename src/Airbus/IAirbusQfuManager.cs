/*
 * Declares the domain service for Airbus QFU settings: create, update and delete on the live
 * AirbusQfu entity, plus reads that return cache items rather than entities. Reads come in two
 * scopes, one runway by id or a whole airport by ICAO identifier. Within each scope there are four
 * kinds: all QFUs, available ones, and available ones for departure or for arrival by aircraft
 * type. Every read takes a nullable retrieveTime.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.AirportInformation;

namespace IxbeRio.AirportManagement.Airbus
{
    public interface IAirbusQfuManager : IDomainService
    {
        /// <summary>
        /// The parameter order differs from the AirbusQfuSnapshot constructor, because
        /// goAroundMethod comes before gaSpeedOptimizationFlag here. goAroundMethod also has no
        /// default, so callers must pass it even when it is null.
        /// </summary>
        Task<AirbusQfu> CreateAsync(
          Guid? airportId,
          Guid runwayId,
          Guid qfuId,
          V2Type v2MinType,
          V2Type v2MaxType,
          bool enableAecgComputation,
          GoAroundMethod? goAroundMethod,
          bool gaSpeedOptimizationFlag,
          double? v2MinValue = null,
          double? v2MaxValue = null,
          double? minEoAccHeightInFeet = null,
          double? transitionAltitudeInFeet = null,
          double? thrustReductionHeightInFeet = null,
          double? accHeightInFeet = null,
          double? initialClimbSpeedInKt = null,
          double? speedLimitAltitudeInFeet = null,
          double? finalClimbSpeedInKt = null,
          double? ilsGlideSlopeInDegrees = null,
          double? gaGradientInPercent = null,
          double? deltaHeightInFeet = null,
          double? targetAltitudeInFeet = null,
          double? decisionAltitudeInFeet = null,
          double? minGaAccHeightInFeet = null,
          double? maxGaKvSpeedRatio = null,
          double? maxGaDistanceInMeters = null);

        /// <summary>
        /// Takes the AirbusQfu's id but no airport, runway or QFU ids, so an update offers no way
        /// to move the record to another QFU.
        /// </summary>
        Task<AirbusQfu> UpdateAsync(
          Guid id,
          V2Type v2MinType,
          V2Type v2MaxType,
          bool enableAecgComputation,
          GoAroundMethod? goAroundMethod,
          bool gaSpeedOptimizationFlag,
          double? v2MinValue = null,
          double? v2MaxValue = null,
          double? minEoAccHeightInFeet = null,
          double? transitionAltitudeInFeet = null,
          double? thrustReductionHeightInFeet = null,
          double? accHeightInFeet = null,
          double? initialClimbSpeedInKt = null,
          double? speedLimitAltitudeInFeet = null,
          double? finalClimbSpeedInKt = null,
          double? ilsGlideSlopeInDegrees = null,
          double? gaGradientInPercent = null,
          double? deltaHeightInFeet = null,
          double? targetAltitudeInFeet = null,
          double? decisionAltitudeInFeet = null,
          double? minGaAccHeightInFeet = null,
          double? maxGaKvSpeedRatio = null,
          double? maxGaDistanceInMeters = null);

        Task DeleteAsync(Guid id);

        /// <summary>
        /// Keyed by the QFU id, unlike DeleteAsync, which takes the AirbusQfu's own id.
        /// </summary>
        Task DeleteByQfuIdAsync(Guid qfuId);

        Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds);

        /// <summary>
        /// Per-runway reads return AirbusQfuWithQfuCacheItem. In this read and the other per-runway
        /// reads, retrieveTime defaults to null.
        /// </summary>
        Task<List<AirbusQfuWithQfuCacheItem>> GetQfusAsync(Guid runwayId, DateTime? retrieveTime = null);

        Task<List<AirbusQfuWithQfuCacheItem>> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime = null);

        /// <summary>
        /// Departure reads also take a RunwayEosidType and an aircraft type id. extraConcerns is an
        /// optional ExtraPropertyDictionary that defaults to null.
        /// </summary>
        Task<List<AirbusQfuWithQfuCacheItem>> GetAvailableDepartureQfusAsync(
          Guid runwayId,
          Guid aircraftTypeId,
          RunwayEosidType runwayEosidType,
          ExtraPropertyDictionary extraConcerns = null,
          DateTime? retrieveTime = null);

        /// <summary>
        /// Same inputs as the departure read, but without a RunwayEosidType.
        /// </summary>
        Task<List<AirbusQfuWithQfuCacheItem>> GetAvailableArrivalQfusAsync(
          Guid runwayId,
          Guid aircraftTypeId,
          ExtraPropertyDictionary extraConcerns = null,
          DateTime? retrieveTime = null);

        /// <summary>
        /// Airport-wide reads select by ICAO identifier string and return
        /// AirbusQfuWithRunwayCacheItem. Here and in GetAvailableQfuWithRunwaysAsync, retrieveTime
        /// has no default, so callers must pass it explicitly, even as null.
        /// </summary>
        Task<List<AirbusQfuWithRunwayCacheItem>> GetQfuWithRunwaysAsync(
          string airportIcaoIdentifier,
          DateTime? retrieveTime);

        Task<List<AirbusQfuWithRunwayCacheItem>> GetAvailableQfuWithRunwaysAsync(
          string airportIcaoIdentifier,
          DateTime? retrieveTime);

        /// <summary>
        /// Mirrors GetAvailableDepartureQfusAsync at airport scope, and here retrieveTime is
        /// optional again.
        /// </summary>
        Task<List<AirbusQfuWithRunwayCacheItem>> GetAvailableDepartureQfuWithRunwaysAsync(
          string airportIcaoIdentifier,
          Guid aircraftTypeId,
          RunwayEosidType runwayEosidType,
          ExtraPropertyDictionary extraConcerns = null,
          DateTime? retrieveTime = null);

        Task<List<AirbusQfuWithRunwayCacheItem>> GetAvailableArrivalQfuWithRunwaysAsync(
          string airportIcaoIdentifier,
          Guid aircraftTypeId,
          ExtraPropertyDictionary extraConcerns = null,
          DateTime? retrieveTime = null);
    }
}
