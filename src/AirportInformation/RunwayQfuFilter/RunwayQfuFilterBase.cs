/*
 * Abstract base for QFU filters: each subclass implements FilterAsync and resolves its services
 * lazily through LazyServiceProvider, which must be set before any such property is read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Linq;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;

public abstract class RunwayQfuFilterBase : IRunwayQfuFilter
{
    public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

    protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();

    public abstract Task<List<QfuCacheItem>> FilterAsync(Guid airportId, List<QfuCacheItem> qfus);
}
