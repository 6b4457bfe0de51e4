// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code: IAsyncQueryableExecuter on EF Core's async operators, and plain LINQ for queryables
// that EF does not provide (in-memory lists).
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Volo.Abp.Linq;

namespace Volo.Abp.EntityFrameworkCore;

/// <summary>
/// Only five operators are offered. ABP's executer also has Count, Sum, Min, Single and others, and
/// falls back to plain LINQ in the same way.
/// </summary>
public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter
{
    private static bool IsEf<T>(IQueryable<T> queryable) => queryable.Provider is IAsyncQueryProvider;

    public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        return IsEf(queryable) ? queryable.ToListAsync(cancellationToken) : Task.FromResult(queryable.ToList());
    }

    public Task<T> FirstAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        return IsEf(queryable) ? queryable.FirstAsync(cancellationToken) : Task.FromResult(queryable.First());
    }

    public Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        return IsEf(queryable) ? queryable.FirstOrDefaultAsync(cancellationToken) : Task.FromResult(queryable.FirstOrDefault());
    }

    public Task<bool> AnyAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        return IsEf(queryable) ? queryable.AnyAsync(cancellationToken) : Task.FromResult(queryable.Any());
    }

    public Task<T> MaxAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        return IsEf(queryable) ? queryable.MaxAsync(cancellationToken) : Task.FromResult(queryable.Max()!);
    }
}
