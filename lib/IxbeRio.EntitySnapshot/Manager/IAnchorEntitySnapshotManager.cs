// The maker's IxbeRio.EntitySnapshot library, written here from its callers in src/.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace IxbeRio.EntitySnapshot.Manager;

/// <summary>
/// Reads an entity as it is now (no time) or as it was at a time, from its snapshots. Every read
/// first gives each live entity it concerns an open snapshot if it has none.
/// </summary>
public interface IAnchorEntitySnapshotManager<TEntity, TKey, TCacheItem>
{
    Task<TCacheItem> GetOrAddAsync(TKey id, DateTime? retrieveTime = null);

    Task<TCacheItem> GetOrAddAsync(Expression<Func<TEntity, bool>> predicate, DateTime? retrieveTime = null);

    Task<List<TCacheItem>> GetListAsync(Expression<Func<TEntity, bool>> predicate, DateTime? retrieveTime = null);

    /// <summary>Closes the open snapshot(s) of the entity at unAnchorTime and drops its cache entry.</summary>
    Task UnAnchorLatestSnapshotAsync(TKey id, DateTime unAnchorTime);
}
