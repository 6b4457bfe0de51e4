/*
 * Shapes cached Bombardier QFU data under the named cache, keyed by Id, and pairs it with QFU data
 * either alongside a QFU cache item or on top of a QFU-with-runway item.
 */
using JetBrains.Annotations;
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.EntitySnapshot.Caching;
using Volo.Abp.Caching;

namespace IxbeRio.AirportManagement.Bombardier.Caching;

[CacheName("AirportManagement:BombardierQfus")]
public class BombardierQfuCacheItem : ICacheHasKey<Guid>
{
    /// <summary>
    /// Holds the live Bombardier QFU's id even when the item is built from a snapshot.
    /// </summary>
    public Guid Id { get; set; }
    public int QfuCode { get; set; }
    public BombardierFixedGrossLevelOffHeightFlag? FixedGrossLevelOffHeightFlag { get; set; }
    public double? GrossLevelOffHeightInFeet { get; set; }
    public double? ApproachClimbGrossGradientInPercent { get; set; }
    public double? LandingClimbGrossGradientInPercent { get; set; }
    public Guid QfuId { get; set; }
}

public class BombardierQfuWithQfuCacheItem
{
    public BombardierQfuCacheItem BombardierQfu { get; set; }
    public QfuCacheItem Qfu { get; set; }
}
public class BombardierQfuWithRunwayCacheItem : QfuWithRunwayCacheItem
{
    public BombardierQfuCacheItem BombardierQfu { get; set; }
}
