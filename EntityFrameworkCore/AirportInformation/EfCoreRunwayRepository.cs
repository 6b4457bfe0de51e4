/*
 * Reads runways for the runway repository in the same pattern as the QFU reads. ApplyFilter
 * filters the Runway rows and feeds both the list and the count. For list and single reads,
 * JoinNavigationPropertiesAsync left-joins each runway to its airport. SortAndPage orders and
 * pages the joined rows, with "Runway" as the main member for unqualified sort clauses.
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

public class EfCoreRunwayRepository : EfCoreRepository<AirportManagementDbContext, Runway, Guid>, IRunwayRepository
{
    /// <summary>
    /// Written as "Runway." because it sorts the joined wrapper rows and is used as given when the
    /// caller passes no sorting.
    /// </summary>
    private const string DefaultSorting = "Runway.RunwayIdentification asc";

    public EfCoreRunwayRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The runway with its airport; null when no runway has this id.
    /// </summary>
    public virtual async Task<RunwayWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Filtering by id first limits the join to one runway; the result is null when no runway
        // has the id.
        var runways = (await GetQueryableAsync()).Where(x => x.Id == id);
        return await (await JoinNavigationPropertiesAsync(runways)).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<RunwayWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null, string? runwayIdentification = null, RunwayPavement? runwayPavement = null, Guid? airportId = null,
        string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filtering happens before the join, so only Runway columns can be tested.
        var runways = ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentification, runwayPavement, airportId);
        // Sorting "runwayPavement" becomes "Runway.runwayPavement"; "Airport.Name" is kept because
        // it already names a wrapper path.
        return await (await JoinNavigationPropertiesAsync(runways))
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount, nameof(RunwayWithNavigationProperties.Runway))
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Counts the filtered runways without joining the airport, since the left join adds or drops
    /// no rows.
    /// </summary>
    public virtual async Task<long> GetCountAsync(
        string? filterText = null, string? runwayIdentification = null, RunwayPavement? runwayPavement = null, Guid? airportId = null,
        CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentification, runwayPavement, airportId)
            .LongCountAsync(cancellationToken);
    }

    private async Task<IQueryable<RunwayWithNavigationProperties>> JoinNavigationPropertiesAsync(IQueryable<Runway> runways)
    {
        var dbContext = await GetDbContextAsync();
        // A left join, so a runway whose airport row is missing is still returned, with Airport
        // null.
        return from runway in runways
               join airport in dbContext.Airports on runway.AirportId equals airport.Id into airports
               from airport in airports.DefaultIfEmpty()
               select new RunwayWithNavigationProperties { Runway = runway, Airport = airport };
    }

    private static IQueryable<Runway> ApplyFilter(
        IQueryable<Runway> query, string? filterText, string? runwayIdentification, RunwayPavement? runwayPavement, Guid? airportId)
    {
        // filterText matches the identification or the strength text. The identification parameter
        // matches only the identification, and both comparisons ignore case because each side is
        // upper-cased.
        var text = filterText.ToUpperOrNull();
        var identification = runwayIdentification.ToUpperOrNull();
        return query
            .WhereIf(text != null, e => e.RunwayIdentification.ToUpper().Contains(text!) || e.Strength.ToUpper().Contains(text!))
            .WhereIf(identification != null, e => e.RunwayIdentification.ToUpper().Contains(identification!))
            .WhereIf(runwayPavement.HasValue, e => e.RunwayPavement == runwayPavement)
            .WhereIf(airportId.HasValue, e => e.AirportId == airportId);
    }
}
