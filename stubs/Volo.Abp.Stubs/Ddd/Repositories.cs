// Stand-in for the ABP package Volo.Abp.Ddd.Domain (repositories), which NuGet does not serve here.
// Own code written from the module's callers: only the members they use. The working implementation
// is the EF Core stand-in's repository.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Linq;

namespace Volo.Abp.Domain.Repositories;

public interface IRepository
{
}

/// <summary>
/// AnyAsync, MaxAsync and FirstOrDefaultAsync are default interface members here, so they resolve
/// only through an IRepository&lt;TEntity&gt; reference, not on a variable of a class type. ABP
/// offers them as extension methods on repositories.
/// </summary>
public interface IRepository<TEntity> : IRepository
    where TEntity : class, IEntity
{
    IAsyncQueryableExecuter AsyncExecuter { get; }

    Task<IQueryable<TEntity>> GetQueryableAsync();

    Task<IQueryable<TEntity>> WithDetailsAsync(params Expression<Func<TEntity, object>>[] propertySelectors);

    Task<TEntity?> FindAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = true, CancellationToken cancellationToken = default);

    Task<List<TEntity>> GetListAsync(Expression<Func<TEntity, bool>> predicate, bool includeDetails = false, CancellationToken cancellationToken = default);

    Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

    Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);

    Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

    Task DeleteAsync(TEntity entity, bool autoSave = false, CancellationToken cancellationToken = default);

    Task DeleteManyAsync(IEnumerable<TEntity> entities, bool autoSave = false, CancellationToken cancellationToken = default);

    // The queryable helpers the callers use, run through AsyncExecuter.
    async Task<bool> AnyAsync(Expression<Func<TEntity, bool>>? predicate = null, CancellationToken cancellationToken = default)
    {
        var queryable = await GetQueryableAsync().ConfigureAwait(false);
        return await AsyncExecuter.AnyAsync(predicate == null ? queryable : queryable.Where(predicate), cancellationToken).ConfigureAwait(false);
    }

    async Task<TResult> MaxAsync<TResult>(Expression<Func<TEntity, TResult>> selector, CancellationToken cancellationToken = default)
    {
        var queryable = await GetQueryableAsync().ConfigureAwait(false);
        return await AsyncExecuter.MaxAsync(queryable.Select(selector), cancellationToken).ConfigureAwait(false);
    }

    async Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        var queryable = await GetQueryableAsync().ConfigureAwait(false);
        return await AsyncExecuter.FirstOrDefaultAsync(queryable.Where(predicate), cancellationToken).ConfigureAwait(false);
    }
}

public interface IRepository<TEntity, TKey> : IRepository<TEntity>
    where TEntity : class, IEntity<TKey>
{
    Task<TEntity> GetAsync(TKey id, bool includeDetails = true, CancellationToken cancellationToken = default);
}
