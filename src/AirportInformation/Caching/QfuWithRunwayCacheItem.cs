/*
 * Pairs one cached runway item with one cached QFU item.
 */
namespace IxbeRio.AirportManagement.AirportInformation.Caching;

public class QfuWithRunwayCacheItem
{
    public RunwayCacheItem Runway { get; set; }
    public QfuCacheItem Qfu { get; set; }
}
