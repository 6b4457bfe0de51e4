// Stand-in for the ABP package Volo.Abp.Ddd.Domain (Volo.Abp.Linq), which NuGet does not serve here.
// Own code written from the module's callers; the EF Core stand-in implements it on EF's async operators.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Volo.Abp.Linq;

public interface IAsyncQueryableExecuter
{
    Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<T> FirstAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<T?> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<bool> AnyAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<T> MaxAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

}
