// Stand-in for the ABP package Volo.Abp.Caching, which NuGet does not serve here. Own code written
// from its callers, on Microsoft.Extensions.Caching.Memory: items are kept per [CacheName].
using System;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Caching;

[AttributeUsage(AttributeTargets.Class)]
public class CacheNameAttribute : Attribute
{
    public string Name { get; }

    public CacheNameAttribute(string name)
    {
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Name = name;
    }

    public static string GetCacheName(Type cacheItemType)
    {
        return cacheItemType.GetCustomAttribute<CacheNameAttribute>(true)?.Name ?? cacheItemType.FullName!;
    }
}

public interface IDistributedCache<TCacheItem, TCacheKey>
    where TCacheItem : class
{
    Task<TCacheItem?> GetAsync(TCacheKey key);

    Task SetAsync(TCacheKey key, TCacheItem value);

    Task RemoveAsync(TCacheKey key);
}

public class DistributedCache<TCacheItem, TCacheKey> : IDistributedCache<TCacheItem, TCacheKey>
    where TCacheItem : class
{
    private static readonly string CacheName = CacheNameAttribute.GetCacheName(typeof(TCacheItem));

    private readonly IMemoryCache _memoryCache;

    public DistributedCache(IMemoryCache memoryCache)
    {
        _memoryCache = memoryCache;
    }

    /// <summary>
    /// Items stay as object references in the process memory cache, so GetAsync returns the very
    /// instance that SetAsync stored. ABP serializes each item instead, so a read there gives a new
    /// copy.
    /// </summary>
    public Task<TCacheItem?> GetAsync(TCacheKey key)
    {
        return Task.FromResult(_memoryCache.Get<TCacheItem>(NormalizeKey(key)));
    }

    public Task SetAsync(TCacheKey key, TCacheItem value)
    {
        _memoryCache.Set(NormalizeKey(key), value);
        return Task.CompletedTask;
    }

    public Task RemoveAsync(TCacheKey key)
    {
        _memoryCache.Remove(NormalizeKey(key));
        return Task.CompletedTask;
    }

    private static string NormalizeKey(TCacheKey key) => $"c:{CacheName},k:{key}";
}

public class AbpCachingModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddMemoryCache();
        context.Services.AddSingleton(typeof(IDistributedCache<,>), typeof(DistributedCache<,>));
    }
}
