// The maker's IxbeRio.EntitySnapshot library, written here from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using IxbeRio.EntitySnapshot.Anchoring;
using IxbeRio.EntitySnapshot.Helpers;
using Volo.Abp;
using Volo.Abp.Auditing;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Guids;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.EntitySnapshot.Manager;

/// <summary>
/// Snapshot reads for one entity type. A snapshot covers
/// [AnchorTime, UnAnchorTime); UnAnchorTime null marks the open, current version. Before any read,
/// each live entity the read concerns gets an open snapshot if it has none. Current single items
/// are cached by id; reads at a time come from the snapshots and never use the cache.
/// </summary>
public abstract class AnchorEntitySnapshotManagerBase<TEntity, TKey, TSnapshot, TSnapshotKey, TCacheItem>
    : IAnchorEntitySnapshotManager<TEntity, TKey, TCacheItem>, ITransientDependency
    where TEntity : class, IEntity<TKey>
    where TSnapshot : class, IEntity<TSnapshotKey>, IEntitySnapshot
    where TCacheItem : class
{
    /// <summary>
    /// This is null when TSnapshot does not implement IMultiTenant. As a static field of a generic
    /// class, it is worked out once for each closed type and then used to copy the entity's tenant
    /// onto new snapshots.
    /// </summary>
    private static readonly PropertyInfo TenantIdProperty =
        typeof(IMultiTenant).IsAssignableFrom(typeof(TSnapshot)) ? typeof(TSnapshot).GetProperty(nameof(IMultiTenant.TenantId)) : null;

    /// <summary>
    /// This provider is filled in after construction; each service property below resolves its
    /// service through it on first use.
    /// </summary>
    public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

    /// <summary>
    /// When no IGuidGenerator is registered, SimpleGuidGenerator.Instance is used instead.
    /// </summary>
    protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetService<IGuidGenerator>(SimpleGuidGenerator.Instance);

    protected IRepository<TEntity, TKey> EntityRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<TEntity, TKey>>();

    protected IRepository<TSnapshot, TSnapshotKey> SnapshotRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<TSnapshot, TSnapshotKey>>();

    /// <summary>
    /// Entries are keyed by entity id and hold only current items; timed reads never touch this
    /// cache.
    /// </summary>
    protected IDistributedCache<TCacheItem, TKey> Cache => LazyServiceProvider.LazyGetRequiredService<IDistributedCache<TCacheItem, TKey>>();

    /// <summary>The snapshot property holding the entity's id.</summary>
    protected static PropertyInfo AnchorKey => SnapshotExpressionHelper.GetAnchorForeignKey(typeof(TSnapshot));

    protected abstract TCacheItem MapToCacheItem(TEntity entity);

    protected abstract TCacheItem MapToCacheItem(TSnapshot snapshot);

    /// <summary>
    /// The result does not need AnchorTime or the tenant set, because EnsureOpenSnapshotsAsync
    /// overwrites both after mapping.
    /// </summary>
    protected abstract TSnapshot MapToSnapshot(TEntity entity);

    /// <summary>
    /// A current read returns a cache hit without touching the database. On a miss, it reads the
    /// live entity and caches it. A timed read skips the cache entirely and reads from the
    /// snapshots.
    /// </summary>
    public virtual async Task<TCacheItem> GetOrAddAsync(TKey id, DateTime? retrieveTime = null)
    {
        if (retrieveTime == null)
        {
            var cached = await Cache.GetAsync(id).ConfigureAwait(false);
            if (cached != null)
            {
                return cached;
            }
        }

        // This also runs for timed reads, so an entity that has never had a snapshot gets one
        // before the snapshot table is searched.
        var entities = await EnsureOpenSnapshotsAsync(EntityIdEquals(id)).ConfigureAwait(false);
        if (retrieveTime == null)
        {
            // The cached item is mapped from the live entity, not from its snapshot. A missing id
            // throws instead of caching anything.
            var item = MapToCacheItem(entities.FirstOrDefault() ?? throw new EntityNotFoundException(typeof(TEntity), id));
            await Cache.SetAsync(id, item).ConfigureAwait(false);
            return item;
        }

        // Example: with snapshots [09:00, 11:00) and [11:00, open), a time of 10:00 returns the
        // first and 12:00 the second. A time of 08:00 matches neither, and the read throws.
        var snapshot = await FindLatestSnapshotAsync(AnchorKeyIn([id]), retrieveTime.Value).ConfigureAwait(false);
        return MapToCacheItem(snapshot ?? throw new EntityNotFoundException(typeof(TEntity), id));
    }

    /// <summary>
    /// This overload never uses the cache. The current read takes the first live match of a query
    /// that has no ordering.
    /// </summary>
    public virtual async Task<TCacheItem> GetOrAddAsync(Expression<Func<TEntity, bool>> predicate, DateTime? retrieveTime = null)
    {
        Check.NotNull(predicate, nameof(predicate));
        var entities = await EnsureOpenSnapshotsAsync(predicate).ConfigureAwait(false);
        if (retrieveTime == null)
        {
            return MapToCacheItem(entities.FirstOrDefault() ?? throw new EntityNotFoundException(typeof(TEntity)));
        }

        // The entity predicate is rewritten onto snapshot properties, so the match is made against
        // the values stored in each snapshot, which can differ from the live entity's.
        var snapshot = await FindLatestSnapshotAsync(SnapshotExpressionHelper.ToSnapshotPredicate<TEntity, TSnapshot>(predicate), retrieveTime.Value).ConfigureAwait(false);
        return MapToCacheItem(snapshot ?? throw new EntityNotFoundException(typeof(TEntity)));
    }

    /// <summary>
    /// When nothing matches, an empty list is returned rather than an exception.
    /// </summary>
    public virtual async Task<List<TCacheItem>> GetListAsync(Expression<Func<TEntity, bool>> predicate, DateTime? retrieveTime = null)
    {
        Check.NotNull(predicate, nameof(predicate));
        var entities = await EnsureOpenSnapshotsAsync(predicate).ConfigureAwait(false);
        if (retrieveTime == null)
        {
            return entities.Select(MapToCacheItem).ToList();
        }

        // Every matching snapshot valid at the time is returned, so an entity with more than one
        // such snapshot appears more than once.
        var query = (await SnapshotRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(And(SnapshotExpressionHelper.ToSnapshotPredicate<TEntity, TSnapshot>(predicate), ValidAt(retrieveTime.Value)));
        var snapshots = await SnapshotRepository.AsyncExecuter.ToListAsync(query).ConfigureAwait(false);
        return snapshots.Select(MapToCacheItem).ToList();
    }

    /// <summary>
    /// Every open snapshot of the id is closed and saved at once. No new snapshot is inserted; the
    /// next read adds one through EnsureOpenSnapshotsAsync, anchored at the entity's modification
    /// time.
    /// </summary>
    public virtual async Task UnAnchorLatestSnapshotAsync(TKey id, DateTime unAnchorTime)
    {
        var query = (await SnapshotRepository.GetQueryableAsync().ConfigureAwait(false)).Where(And(AnchorKeyIn([id]), IsOpen()));
        foreach (var snapshot in await SnapshotRepository.AsyncExecuter.ToListAsync(query).ConfigureAwait(false))
        {
            snapshot.UnAnchorTime = unAnchorTime;
            await SnapshotRepository.UpdateAsync(snapshot, autoSave: true).ConfigureAwait(false);
        }

        // The cache entry is removed even when no snapshot was open, so the next current read
        // rebuilds it from the entity.
        await Cache.RemoveAsync(id).ConfigureAwait(false);
    }

    /// <summary>
    /// Loads the live entities matching the predicate and inserts an open snapshot for each that
    /// has none, anchored at LastModificationTime ?? CreationTime. Returns the entities.
    /// </summary>
    protected virtual async Task<List<TEntity>> EnsureOpenSnapshotsAsync(Expression<Func<TEntity, bool>> predicate)
    {
        var entityQuery = (await EntityRepository.GetQueryableAsync().ConfigureAwait(false)).Where(predicate);
        var entities = await EntityRepository.AsyncExecuter.ToListAsync(entityQuery).ConfigureAwait(false);
        // With no matching entities, the snapshot table is not queried at all.
        if (entities.Count == 0)
        {
            return entities;
        }

        // The open snapshots of all loaded entities are fetched in one query rather than one query
        // per entity.
        var openQuery = (await SnapshotRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(And(AnchorKeyIn(entities.Select(e => e.Id)), IsOpen()));
        // The set holds boxed anchor key values. Boxed Guids compare by value, so Contains below
        // matches equal ids.
        var open = (await SnapshotRepository.AsyncExecuter.ToListAsync(openQuery).ConfigureAwait(false))
            .Select(s => AnchorKey.GetValue(s)).ToHashSet();
        foreach (var entity in entities.Where(e => !open.Contains(e.Id)))
        {
            var snapshot = MapToSnapshot(entity);
            // Example: an entity created at 10:00 and modified at 11:00 gets a snapshot anchored
            // at 11:00.
            snapshot.AnchorTime = GetAnchorTime(entity);
            // The tenant is copied only when the entity is multi-tenant and the snapshot type has
            // a writable TenantId.
            if (entity is IMultiTenant multiTenant && TenantIdProperty?.CanWrite == true)
            {
                TenantIdProperty.SetValue(snapshot, multiTenant.TenantId);
            }

            // Each insert is saved at once, so later queries in the same call see it.
            await SnapshotRepository.InsertAsync(snapshot, autoSave: true).ConfigureAwait(false);
        }

        return entities;
    }

    /// <summary>
    /// Order of preference: LastModificationTime when set, then CreationTime, then the local
    /// DateTime.Now.
    /// </summary>
    protected virtual DateTime GetAnchorTime(TEntity entity) => entity switch
    {
        IHasModificationTime { LastModificationTime: { } modified } => modified,
        IHasCreationTime created => created.CreationTime,
        _ => DateTime.Now
    };

    /// <summary>
    /// This returns the valid snapshot with the highest AnchorTime, or null when none is valid at
    /// the time. The ordering lambda is built by property name because TSnapshot is only known as a
    /// generic type.
    /// </summary>
    private async Task<TSnapshot> FindLatestSnapshotAsync(Expression<Func<TSnapshot, bool>> predicate, DateTime time)
    {
        var parameter = Expression.Parameter(typeof(TSnapshot), "s");
        var anchorTime = Expression.Lambda<Func<TSnapshot, DateTime>>(Expression.Property(parameter, nameof(IEntitySnapshot.AnchorTime)), parameter);
        var query = (await SnapshotRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(And(predicate, ValidAt(time))).OrderByDescending(anchorTime);
        return await SnapshotRepository.AsyncExecuter.FirstOrDefaultAsync(query).ConfigureAwait(false);
    }

    private static Expression<Func<TEntity, bool>> EntityIdEquals(TKey id)
    {
        var e = Expression.Parameter(typeof(TEntity), "e");
        var key = Expression.Property(e, nameof(IEntity<TKey>.Id));
        // The id goes in as a field read on a constant, so EF Core sends it as a query parameter.
        return Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(key, SnapshotExpressionHelper.Value(id, key.Type)), e);
    }

    /// <summary>s => ids.Contains(s.AnchorKey), over a list typed as the anchor key property.</summary>
    private static Expression<Func<TSnapshot, bool>> AnchorKeyIn(IEnumerable<TKey> ids)
    {
        // The list element type is the anchor property's own type, so Enumerable.Contains
        // type-checks against that property.
        var keyType = AnchorKey.PropertyType;
        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(keyType))!;
        foreach (var id in ids)
        {
            list.Add(id);
        }

        var s = Expression.Parameter(typeof(TSnapshot), "s");
        // The constant list is embedded in the tree, which EF Core translates into a membership
        // test in SQL.
        var contains = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), [keyType], Expression.Constant(list), Expression.Property(s, AnchorKey));
        return Expression.Lambda<Func<TSnapshot, bool>>(contains, s);
    }

    private static Expression<Func<TSnapshot, bool>> IsOpen()
    {
        var s = Expression.Parameter(typeof(TSnapshot), "s");
        var unAnchor = Expression.Property(s, nameof(IEntitySnapshot.UnAnchorTime));
        // The null constant is typed as the property's nullable type; Expression.Equal needs both
        // sides to have the same type.
        return Expression.Lambda<Func<TSnapshot, bool>>(Expression.Equal(unAnchor, Expression.Constant(null, unAnchor.Type)), s);
    }

    /// <summary>s => s.AnchorTime &lt;= time &amp;&amp; (s.UnAnchorTime == null || s.UnAnchorTime &gt; time)</summary>
    private static Expression<Func<TSnapshot, bool>> ValidAt(DateTime time)
    {
        // The interval is half-open: a snapshot [10:00, 11:00) is valid at 10:00 and at 10:59 but
        // not at 11:00, when the next version takes over.
        var s = Expression.Parameter(typeof(TSnapshot), "s");
        var unAnchor = Expression.Property(s, nameof(IEntitySnapshot.UnAnchorTime));
        var body = Expression.AndAlso(
            Expression.LessThanOrEqual(Expression.Property(s, nameof(IEntitySnapshot.AnchorTime)), SnapshotExpressionHelper.Value(time, typeof(DateTime))),
            Expression.OrElse(
                Expression.Equal(unAnchor, Expression.Constant(null, unAnchor.Type)),
                Expression.GreaterThan(unAnchor, SnapshotExpressionHelper.Value(time, unAnchor.Type))));
        return Expression.Lambda<Func<TSnapshot, bool>>(body, s);
    }

    private static Expression<Func<TSnapshot, bool>> And(Expression<Func<TSnapshot, bool>> left, Expression<Func<TSnapshot, bool>> right)
    {
        // Right's parameter is replaced with left's so that both bodies share one parameter.
        // Without this, the combined lambda would reference an unbound parameter.
        var body = new ReplaceParameter(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
        return Expression.Lambda<Func<TSnapshot, bool>>(Expression.AndAlso(left.Body, body), left.Parameters);
    }

    private sealed class ReplaceParameter(ParameterExpression from, ParameterExpression to) : ExpressionVisitor
    {
        protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : node;
    }
}
