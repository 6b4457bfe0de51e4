/*
 * Defines the cached form of an Airbus QFU's settings, plus two wrappers that pair it with its QFU
 * and, for airport-wide reads, its runway. AirbusQfuSnapshotManager maps both live AirbusQfu
 * entities and their snapshots to AirbusQfuCacheItem, so readers get the same shape from either
 * source. The item carries the settings and QfuId, but no tenant, anchor, modifier, runway or
 * airport fields.
 */
using System;
using Volo.Abp.Caching;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot.Caching;
using IxbeRio.EntitySnapshot.Manager;

namespace IxbeRio.AirportManagement.Airbus.Caching
{
    /// <summary>
    /// ABP's CacheName attribute sets the name the cache uses for this item type in place of the
    /// full type name.
    /// </summary>
    [CacheName("AirportManagement:AirbusQfus")]
    public class AirbusQfuCacheItem : ICacheHasKey<Guid>
    {
        public Guid Id { get; set; }

        public int QfuCode { get; set; }

        public V2Type V2MinType { get; set; }

        public double? V2MinValue { get; set; }

        public V2Type V2MaxType { get; set; }

        public double? V2MaxValue { get; set; }

        public double? MinEoAccHeightInFeet { get; set; }

        public double? TransitionAltitudeInFeet { get; set; }

        public bool EnableAecgComputation { get; set; }

        public double? ThrustReductionHeightInFeet { get; set; }

        public double? AccHeightInFeet { get; set; }

        public double? InitialClimbSpeedInKt { get; set; }

        public double? SpeedLimitAltitudeInFeet { get; set; }

        public double? FinalClimbSpeedInKt { get; set; }

        public double? IlsGlideSlopeInDegrees { get; set; }

        public GoAroundMethod? GoAroundMethod { get; set; }

        public double? GaGradientInPercent { get; set; }

        public double? DeltaHeightInFeet { get; set; }

        public double? TargetAltitudeInFeet { get; set; }

        public double? DecisionAltitudeInFeet { get; set; }

        public double? MinGaAccHeightInFeet { get; set; }

        public bool GaSpeedOptimizationFlag { get; set; }

        public double? MaxGaKvSpeedRatio { get; set; }

        public double? MaxGaDistanceInMeters { get; set; }

        /// <summary>
        /// This is the only foreign id kept on the item. The runway reaches readers through
        /// AirbusQfuWithRunwayCacheItem.
        /// </summary>
        public Guid QfuId { get; set; }
    }

    /// <summary>
    /// Returned by the per-runway reads of IAirbusQfuManager, pairing each settings item with its
    /// QFU.
    /// </summary>
    public class AirbusQfuWithQfuCacheItem
    {
        public AirbusQfuCacheItem AirbusQfu { get; set; }

        public QfuCacheItem Qfu { get; set; }
    }

    /// <summary>
    /// Returned by the ICAO-identifier reads of IAirbusQfuManager. Their results can cover several
    /// runways of one airport, so each entry carries its runway as well.
    /// </summary>
    public class AirbusQfuWithRunwayCacheItem
    {
        public RunwayCacheItem Runway { get; set; }

        public QfuCacheItem Qfu { get; set; }

        public AirbusQfuCacheItem AirbusQfu { get; set; }
    }
}
