/*
 * Holds a cached snapshot of a runway under the ABP cache name AirportManagement:Runways, keyed by
 * Id through ICacheHasKey<Guid>. It carries size, surface and bearing data plus the owning
 * airport's id.
 */
using System;
using IxbeRio.EntitySnapshot.Caching;
using Volo.Abp.Caching;

namespace IxbeRio.AirportManagement.AirportInformation.Caching;

[CacheName("AirportManagement:Runways")]
public class RunwayCacheItem : ICacheHasKey<Guid>
{
    public Guid Id { get; set; }
    
    public string RunwayIdentification { get; set; }

    public int WidthInMeters { get; set; }

    public int LengthInMeters { get; set; }

    public string Strength { get; set; }

    public double? StabilizedShoulderInMeters { get; set; }

    public short MagneticBearing { get; set; }
    public RunwayPavement RunwayPavement { get; set; }
    
    public int RunwayCode { get; set; }

    public Guid AirportId { get; set; }
}
