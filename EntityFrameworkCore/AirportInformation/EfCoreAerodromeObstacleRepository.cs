/*
 * Reads aerodrome obstacles through EF Core, optionally paired with their obstacle type and
 * airport by left joins. The list and the count run the same ApplyFilter over the plain obstacle
 * set. The list then joins, sorts and pages. The count stops at the filtered set, so it never
 * reads the joined tables. The single-item read narrows to one id before it joins.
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

public class EfCoreAerodromeObstacleRepository : EfCoreRepository<AirportManagementDbContext, AerodromeObstacle, Guid>, IAerodromeObstacleRepository
{
    /// <summary>
    /// Written with the AerodromeObstacle property path because it sorts the joined wrapper rows,
    /// not bare obstacles.
    /// </summary>
    private const string DefaultSorting = "AerodromeObstacle.SerialNumber asc";

    public EfCoreAerodromeObstacleRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The aerodrome obstacle with its obstacle type (null when it has none) and airport; null
    /// when no aerodrome obstacle has this id.
    /// </summary>
    public virtual async Task<AerodromeObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Filtering by id before the join leaves only that obstacle's row to be joined.
        var obstacles = (await GetQueryableAsync()).Where(x => x.Id == id);
        return await (await JoinNavigationPropertiesAsync(obstacles)).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<AerodromeObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null, bool? lighted = null, Guid? obstacleTypeId = null, Guid? airportId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filters run on plain obstacles before the join, so they can test only the obstacle's own
        // columns.
        var obstacles = ApplyFilter(await GetQueryableAsync(), filterText, lighted, obstacleTypeId, airportId);
        return await (await JoinNavigationPropertiesAsync(obstacles))
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount, nameof(AerodromeObstacleWithNavigationProperties.AerodromeObstacle))
            .ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(
        string filterText = null, bool? lighted = null, Guid? obstacleTypeId = null, Guid? airportId = null,
        CancellationToken cancellationToken = default)
    {
        // Uses the same filter as the list, so the total agrees with what the list pages through.
        // No join is needed because the filter reads only obstacle columns.
        return await ApplyFilter(await GetQueryableAsync(), filterText, lighted, obstacleTypeId, airportId)
            .LongCountAsync(cancellationToken);
    }

    private async Task<IQueryable<AerodromeObstacleWithNavigationProperties>> JoinNavigationPropertiesAsync(IQueryable<AerodromeObstacle> obstacles)
    {
        var dbContext = await GetDbContextAsync();
        // Each join ... into ... DefaultIfEmpty pair is a left join, so an obstacle is kept when
        // its type or airport row is missing and that side comes back null. The Guid? cast gives
        // the type key the type of the nullable foreign key, since a LINQ join needs both keys to
        // have the same type.
        return from obstacle in obstacles
               join obstacleType in dbContext.ObstacleTypes on obstacle.ObstacleTypeId equals (Guid?)obstacleType.Id into obstacleTypes
               from obstacleType in obstacleTypes.DefaultIfEmpty()
               join airport in dbContext.Airports on obstacle.AirportId equals airport.Id into airports
               from airport in airports.DefaultIfEmpty()
               select new AerodromeObstacleWithNavigationProperties { AerodromeObstacle = obstacle, ObstacleType = obstacleType, Airport = airport };
    }

    /// <summary>
    /// filterText: the identifier or the serial number contains it.
    /// </summary>
    private static IQueryable<AerodromeObstacle> ApplyFilter(
        IQueryable<AerodromeObstacle> query, string filterText, bool? lighted, Guid? obstacleTypeId, Guid? airportId)
    {
        // A null converted value leaves the text condition off. SerialNumber is converted to text
        // and searched as a substring, so a filter of 12 matches serial 512 as well as 1200.
        var text = filterText.ToUpperOrNull();
        return query
            .WhereIf(text != null, e => e.Identifier!.ToUpper().Contains(text!) || e.SerialNumber.ToString().Contains(text!))
            .WhereIf(lighted.HasValue, e => e.Lighted == lighted)
            .WhereIf(obstacleTypeId.HasValue, e => e.ObstacleTypeId == obstacleTypeId)
            .WhereIf(airportId.HasValue, e => e.AirportId == airportId);
    }
}
