/*
 * Reads obstacle types through EF Core with filtering, sorting and paging. The list and the count
 * share ApplyFilter, so the count reports how many rows the same arguments can page through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace IxbeRio.AirportManagement.EntityFrameworkCore.AirportInformation;

public class EfCoreObstacleTypeRepository : EfCoreRepository<AirportManagementDbContext, ObstacleType, Guid>, IObstacleTypeRepository
{
    /// <summary>
    /// Bare property name, since these queries sort plain ObstacleType rows; alphabetical by name
    /// by default.
    /// </summary>
    private const string DefaultSorting = nameof(ObstacleType.Name) + " asc";

    public EfCoreObstacleTypeRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<ObstacleType>> GetListAsync(
        string filterText = null, string name = null, string abbreviation = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, abbreviation)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount)
            .ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(
        string filterText = null, string name = null, string abbreviation = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, abbreviation).LongCountAsync(cancellationToken);
    }

    private static IQueryable<ObstacleType> ApplyFilter(IQueryable<ObstacleType> query, string filterText, string name, string abbreviation)
    {
        // A null converted value leaves that condition off.
        var text = filterText.ToUpperOrNull();
        var nameText = name.ToUpperOrNull();
        var abbreviationText = abbreviation.ToUpperOrNull();
        // Conditions are ANDed. For example, filterText AB keeps a type whose name or abbreviation
        // contains AB, and abbreviation C then also requires the abbreviation to contain C.
        return query
            .WhereIf(text != null, e => e.Name.ToUpper().Contains(text!) || e.Abbreviation.ToUpper().Contains(text!))
            .WhereIf(nameText != null, e => e.Name.ToUpper().Contains(nameText!))
            .WhereIf(abbreviationText != null, e => e.Abbreviation.ToUpper().Contains(abbreviationText!));
    }
}
