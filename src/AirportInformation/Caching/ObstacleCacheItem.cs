/*
 * Cached obstacle record keyed by Id through ICacheHasKey, holding only its code, distances and
 * height, and stored under the class's cache name.
 */
using System;
using IxbeRio.EntitySnapshot.Caching;
using Volo.Abp.Caching;

namespace IxbeRio.AirportManagement.AirportInformation.Caching;

[CacheName("AirportManagement:Obstacles")]
public class ObstacleCacheItem : ICacheHasKey<Guid>
{
    public Guid Id { get; set; }
    public int ObstacleCode { get; set; }
    public double DistanceInMetersToEoT { get; set; }
    public double HeightInFeetToEoT { get; set; }
    public double LatDistanceInMeters { get; set; }
}
