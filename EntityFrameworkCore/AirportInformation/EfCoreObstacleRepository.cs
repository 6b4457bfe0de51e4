/*
 * Reads obstacles through EF Core, always as a wide row that left-joins the obstacle's QFU,
 * runway, airport, aerodrome obstacle and obstacle type. Every public method starts from the same
 * joined query built by GetQueryForNavigationPropertiesAsync. The filter runs after the join
 * because the text search reads the joined tables. The list sorts and pages that filtered query
 * and the count counts it, so both see the same rows for the same arguments.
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

public class EfCoreObstacleRepository : EfCoreRepository<AirportManagementDbContext, Obstacle, Guid>, IObstacleRepository
{
    /// <summary>
    /// Uses the Obstacle property path because sorting happens on the joined wrapper rows.
    /// </summary>
    private const string DefaultSorting = "Obstacle.ObstacleCode asc";

    public EfCoreObstacleRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The obstacle with its QFU, runway, airport, aerodrome obstacle and obstacle type (each null
    /// when not linked); null when no obstacle has this id.
    /// </summary>
    public virtual async Task<ObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The id test runs on the joined rows, so it has to go through the Obstacle inside the
        // wrapper.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(x => x.Obstacle.Id == id, cancellationToken);
    }

    public virtual async Task<List<ObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null, Guid? qfuId = null, Guid? runwayId = null, Guid? airportId = null,
        Guid? aerodromeObstacleId = null, Guid? obstacleTypeId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filters the joined query, then sorts and pages it; the prefix names the wrapper property
        // that holds the obstacle.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, qfuId, runwayId, airportId, aerodromeObstacleId, obstacleTypeId)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount, nameof(ObstacleWithNavigationProperties.Obstacle))
            .ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(
        string filterText = null, Guid? qfuId = null, Guid? runwayId = null, Guid? airportId = null,
        Guid? aerodromeObstacleId = null, Guid? obstacleTypeId = null, CancellationToken cancellationToken = default)
    {
        // Runs all five joins as well, since the text condition can depend on them.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, qfuId, runwayId, airportId, aerodromeObstacleId, obstacleTypeId)
            .LongCountAsync(cancellationToken);
    }

    private async Task<IQueryable<ObstacleWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Each join ... into ... DefaultIfEmpty pair is a left join, so an obstacle with an unset
        // link, or a link whose row is missing, is kept with null on that side. The Guid? casts
        // give each key the type of its nullable foreign key.
        return from obstacle in await GetQueryableAsync()
               join qfu in dbContext.Qfus on obstacle.QfuId equals qfu.Id into qfus
               from qfu in qfus.DefaultIfEmpty()
               join runway in dbContext.Runways on obstacle.RunwayId equals (Guid?)runway.Id into runways
               from runway in runways.DefaultIfEmpty()
               join airport in dbContext.Airports on obstacle.AirportId equals (Guid?)airport.Id into airports
               from airport in airports.DefaultIfEmpty()
               join aerodromeObstacle in dbContext.AerodromeObstacles on obstacle.AerodromeObstacleId equals (Guid?)aerodromeObstacle.Id into aerodromeObstacles
               from aerodromeObstacle in aerodromeObstacles.DefaultIfEmpty()
               join obstacleType in dbContext.ObstacleTypes on obstacle.ObstacleTypeId equals (Guid?)obstacleType.Id into obstacleTypes
               from obstacleType in obstacleTypes.DefaultIfEmpty()
               select new ObstacleWithNavigationProperties
               {
                   Obstacle = obstacle,
                   Qfu = qfu,
                   Runway = runway,
                   Airport = airport,
                   AerodromeObstacle = aerodromeObstacle,
                   ObstacleType = obstacleType
               };
    }

    /// <summary>
    /// An obstacle has no text of its own: filterText matches its obstacle code, the identifier of
    /// its aerodrome obstacle, the name or abbreviation of its type, or its QFU's runway
    /// identifier or ident.
    /// </summary>
    private static IQueryable<ObstacleWithNavigationProperties> ApplyFilter(
        IQueryable<ObstacleWithNavigationProperties> query, string filterText, Guid? qfuId, Guid? runwayId, Guid? airportId,
        Guid? aerodromeObstacleId, Guid? obstacleTypeId)
    {
        // The query is translated to SQL, so an unlinked aerodrome obstacle, type or QFU gives
        // NULL columns, and that alternative just doesn't match instead of failing. ObstacleCode
        // is searched as text, so 7 matches codes 7, 17 and 70.
        var text = filterText.ToUpperOrNull();
        // The id filters test the obstacle's own foreign keys, not the joined rows, and each is
        // ANDed with the text match.
        return query
            .WhereIf(text != null, e => e.Obstacle.ObstacleCode.ToString().Contains(text!)
                                        || e.AerodromeObstacle.Identifier!.ToUpper().Contains(text!)
                                        || e.ObstacleType.Name.ToUpper().Contains(text!)
                                        || e.ObstacleType.Abbreviation.ToUpper().Contains(text!)
                                        || e.Qfu.RunwayIdentifier.ToUpper().Contains(text!)
                                        || e.Qfu.Ident.ToUpper().Contains(text!))
            .WhereIf(qfuId.HasValue, e => e.Obstacle.QfuId == qfuId)
            .WhereIf(runwayId.HasValue, e => e.Obstacle.RunwayId == runwayId)
            .WhereIf(airportId.HasValue, e => e.Obstacle.AirportId == airportId)
            .WhereIf(aerodromeObstacleId.HasValue, e => e.Obstacle.AerodromeObstacleId == aerodromeObstacleId)
            .WhereIf(obstacleTypeId.HasValue, e => e.Obstacle.ObstacleTypeId == obstacleTypeId);
    }
}
