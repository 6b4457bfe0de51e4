/*
 * Cached QFU record keyed by its Id through ICacheHasKey and stored under the class's cache name.
 * It holds bearing, distances in meters, elevations, slope, threshold position and surfaces, and
 * refers to its runway only through RunwayId.
 */
using System;
using IxbeRio.EntitySnapshot.Caching;
using Volo.Abp.Caching;

namespace IxbeRio.AirportManagement.AirportInformation.Caching;

[CacheName("AirportManagement:Qfus")]
public class QfuCacheItem : ICacheHasKey<Guid>
{
    public Guid Id { get; set; }
    public string RunwayIdentifier { get; set; }
    public short MagneticBearing { get; set; }
    public string Ident { get; set; }
    public QfuType QfuType { get; set; }
    public int ToraInMeters { get; set; }
    public int AsdaInMeters { get; set; }
    public int TodaInMeters { get; set; }
    /// <summary>
    /// Nullable, unlike the three distances above, so readers must handle a missing value.
    /// </summary>
    public int? LdaInMeters { get; set; }
    public int? TakeoffShiftInMeters { get; set; }
    public double RunwayEndElevationInFeet { get; set; }
    public double ThresholdElevationInFeet { get; set; }
    public double SlopeInPercent { get; set; }
    public double? ThresholdLatitude { get; set; }
    public double? ThresholdLongitude { get; set; }
    public EntryAngle? EntryAngle { get; set; }
    public RunwaySurface? TakeoffRunwaySurface { get; set; }
    public RunwaySurface? StopwayRunwaySurface { get; set; }
    public RunwaySurface? LandingRunwaySurface { get; set; }
    public int QfuCode { get; set; }
    
    public Guid RunwayId { get; set; }
}
