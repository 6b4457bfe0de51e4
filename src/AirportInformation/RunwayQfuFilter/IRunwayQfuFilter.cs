/*
 * Defines a contract that narrows an airport's cached QFU list, taking a list in and returning a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation.Caching;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;
public interface IRunwayQfuFilter
{
    Task<List<QfuCacheItem>> FilterAsync(Guid airportId, List<QfuCacheItem> qfus);
}
