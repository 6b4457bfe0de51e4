// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code written from the module's callers: the default repository on a DbContext. There is no
// unit of work: every write is saved before the call returns (whatever autoSave says), so the
// audit properties are set in the call itself (on update and delete here, on insert by the save).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Linq;

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore;

public class EfCoreRepository<TDbContext, TEntity> : IRepository<TEntity>
    where TDbContext : DbContext
    where TEntity : class, IEntity
{
    private readonly IDbContextProvider<TDbContext> _dbContextProvider;

    /// <summary>
    /// Set by property injection.
    /// </summary>
    public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

    public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
    {
        _dbContextProvider = dbContextProvider;
    }

    public IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();

    protected virtual Task<TDbContext> GetDbContextAsync() => _dbContextProvider.GetDbContextAsync();

    protected async Task<DbSet<TEntity>> GetDbSetAsync() => (await GetDbContextAsync().ConfigureAwait(false)).Set<TEntity>();

    public virtual async Task<IQueryable<TEntity>> GetQueryableAsync()
    {
        return (await GetDbSetAsync().ConfigureAwait(false)).AsQueryable();
    }

    /// <summary>
    /// With selectors: the queryable including each of them. Without: the queryable with the
    /// details configured for the entity (AbpEntityOptions), or none.
    /// </summary>
    public virtual async Task<IQueryable<TEntity>> WithDetailsAsync(params Expression<Func<TEntity, object>>[] propertySelectors)
    {
        var query = await GetQueryableAsync().ConfigureAwait(false);
        if (propertySelectors == null || propertySelectors.Length == 0)
        {
            return IncludeDetails(query);
        }

        foreach (var propertySelector in propertySelectors)
        {
            query = query.Include(propertySelector);
        }

        return query;
    }

    /// <summary>
    /// Applies the entity's default details; override to include more.
    /// </summary>
    protected virtual IQueryable<TEntity> IncludeDetails(IQueryable<TEntity> query)
    {
        var options = LazyServiceProvider.LazyGetRequiredService<IOptions<AbpEntityOptions>>().Value.GetOrNull<TEntity>();
        return options?.DefaultWithDetailsFunc != null ? options.DefaultWithDetailsFunc(query) : query;
    }

    protected async Task<IQueryable<TEntity>> GetQueryableAsync(bool includeDetails)
    {
        return includeDetails ? await WithDetailsAsync().ConfigureAwait(false) : await GetQueryableAsync().ConfigureAwait(false);
    }

    public virtual async Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryableAsync(includeDetails).ConfigureAwait(false);
        return await query.Where(predicate).SingleOrDefaultAsync(cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryableAsync(includeDetails).ConfigureAwait(false);
        return await query.Where(predicate).ToListAsync(cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        var dbContext = await GetDbContextAsync().ConfigureAwait(false);
        var entry = await dbContext.Set<TEntity>().AddAsync(entity, cancellationToken).ConfigureAwait(false);
        await SaveAsync(dbContext, cancellationToken).ConfigureAwait(false);
        return entry.Entity;
    }

    public virtual async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        var dbContext = await GetDbContextAsync().ConfigureAwait(false);
        await dbContext.Set<TEntity>().AddRangeAsync(entities, cancellationToken).ConfigureAwait(false);
        await SaveAsync(dbContext, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        var dbContext = await GetDbContextAsync().ConfigureAwait(false);
        MarkModified(dbContext, entity);
        await SaveAsync(dbContext, cancellationToken).ConfigureAwait(false);
        return entity;
    }

    public virtual async Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        var dbContext = await GetDbContextAsync().ConfigureAwait(false);
        MarkDeleted(dbContext, entity);
        await SaveAsync(dbContext, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default)
    {
        var dbContext = await GetDbContextAsync().ConfigureAwait(false);
        foreach (var entity in entities.ToList())
        {
            MarkDeleted(dbContext, entity);
        }

        await SaveAsync(dbContext, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Attaches the entity (clearing the context first if another instance with its key is
    /// tracked), sets its LastModificationTime to now and marks it modified; the stamp it carries
    /// is checked and renewed when saved.
    /// </summary>
    protected virtual void MarkModified(DbContext dbContext, TEntity entity)
    {
        var entry = Attach(dbContext, entity, update: true);
        AbpEntityAuditing.SetModificationTime(entity);
        if (entry.State == EntityState.Unchanged)
        {
            entry.State = EntityState.Modified;
        }
    }

    /// <summary>
    /// ISoftDelete: IsDeleted = true and DeletionTime = now, saved as an update. Others: removed.
    /// </summary>
    protected virtual void MarkDeleted(DbContext dbContext, TEntity entity)
    {
        var entry = Attach(dbContext, entity, update: false);
        if (AbpEntityAuditing.IsSoftDelete(entity.GetType()))
        {
            AbpEntityAuditing.SoftDelete(entry);
            return;
        }

        entry.State = EntityState.Deleted;
    }

    private static EntityEntry<TEntity> Attach(DbContext dbContext, TEntity entity, bool update)
    {
        var entry = dbContext.Entry(entity);
        if (entry.State != EntityState.Detached)
        {
            return entry;
        }

        // Another instance with the same key is tracked (with, maybe, its join rows): as with a
        // new unit of work, the context forgets what it tracks (every write is already saved).
        var tracked = dbContext.Set<TEntity>().Local.FindEntryUntyped(entity.GetKeys());
        if (tracked != null && !ReferenceEquals(tracked.Entity, entity))
        {
            dbContext.ChangeTracker.Clear();
        }

        return update ? dbContext.Update(entity) : dbContext.Attach(entity);
    }

    /// <summary>
    /// Saves the context; a failed save leaves nothing pending (as a rolled-back unit of work
    /// would): the tracked entities are dropped, to be read again.
    /// </summary>
    protected virtual async Task SaveAsync(DbContext dbContext, CancellationToken cancellationToken)
    {
        try
        {
            await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            dbContext.ChangeTracker.Clear();
            throw;
        }
    }
}

public class EfCoreRepository<TDbContext, TEntity, TKey> : EfCoreRepository<TDbContext, TEntity>, IRepository<TEntity, TKey>
    where TDbContext : DbContext
    where TEntity : class, IEntity<TKey>
{
    public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default)
    {
        var query = await GetQueryableAsync(includeDetails).ConfigureAwait(false);
        return await query.Where(EqualsId(id)).FirstOrDefaultAsync(cancellationToken).ConfigureAwait(false)
               ?? throw new EntityNotFoundException(typeof(TEntity), id);
    }

    /// <summary>
    /// e => e.Id == id, with id as a captured value so EF parameterises it.
    /// </summary>
    protected static Expression<Func<TEntity, bool>> EqualsId(TKey id)
    {
        var parameter = Expression.Parameter(typeof(TEntity), "e");
        Expression<Func<TKey>> idHolder = () => id;
        var body = Expression.Equal(Expression.Property(parameter, nameof(IEntity<TKey>.Id)), idHolder.Body);
        return Expression.Lambda<Func<TEntity, bool>>(body, parameter);
    }
}
