/*
 * Reads QFUs for the QFU repository. ApplyFilter builds one filtered query that both the list read
 * and the count read use, so a page and its total match. For single and list reads,
 * JoinNavigationPropertiesAsync left-joins each filtered QFU to its runway and airport.
 * SortAndPage then orders and pages the joined rows, treating the wrapper's Qfu member as the main
 * entity. GetManufacturerQfuListAsync builds its own joins straight on the DbContext, and nothing
 * runs against the database until a query is awaited.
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

public class EfCoreQfuRepository : EfCoreRepository<AirportManagementDbContext, Qfu, Guid>, IQfuRepository
{
    /// <summary>
    /// Names are qualified with "Qfu." because sorting runs on the joined wrapper rows, and
    /// SortAndPage uses a default order as given, without qualifying it.
    /// </summary>
    private const string DefaultSorting = "Qfu.RunwayIdentifier asc, Qfu.Ident asc";

    public EfCoreQfuRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The QFU with its runway and airport (null when the QFU has no airport); null when no QFU
    /// has this id.
    /// </summary>
    public virtual async Task<QfuWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Filtering by id before the join means the join works on at most one QFU;
        // FirstOrDefaultAsync then gives null when the id is unknown.
        var qfus = (await GetQueryableAsync()).Where(x => x.Id == id);
        return await (await JoinNavigationPropertiesAsync(qfus)).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<QfuWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null, string? runwayIdentifier = null, string? ident = null, QfuType? qfuType = null,
        EntryAngle? entryAngle = null, Guid? runwayId = null, Guid? airportId = null,
        string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // The filter runs on the bare Qfu rows, before the join, so every condition here can test
        // only Qfu columns.
        var qfus = ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentifier, ident, qfuType, entryAngle, runwayId, airportId);
        // A caller's sorting such as "ident desc" becomes "Qfu.ident desc", while
        // "Runway.RunwayIdentification" contains a dot and is kept as written.
        return await (await JoinNavigationPropertiesAsync(qfus))
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount, nameof(QfuWithNavigationProperties.Qfu))
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Each QFU of the runway with its Airbus and Bombardier settings (null when it has none).
    /// </summary>
    public virtual async Task<List<ManufacturerQfuNavigationProperties>> GetManufacturerQfuListAsync(Guid runwayId, CancellationToken cancellationToken = default)
    {
        var dbContext = await GetDbContextAsync();
        // Both joins are left joins, so a QFU with no Airbus or Bombardier row still appears, with
        // null in that member. A QFU with two Airbus rows and one Bombardier row yields two
        // results.
        var query = from qfu in dbContext.Qfus.Where(x => x.RunwayId == runwayId)
                    join airbusQfu in dbContext.AirbusQfus on qfu.Id equals airbusQfu.QfuId into airbusQfus
                    from airbusQfu in airbusQfus.DefaultIfEmpty()
                    join bombardierQfu in dbContext.BombardierQfus on qfu.Id equals bombardierQfu.QfuId into bombardierQfus
                    from bombardierQfu in bombardierQfus.DefaultIfEmpty()
                    orderby qfu.RunwayIdentifier, qfu.Ident
                    select new ManufacturerQfuNavigationProperties { Qfu = qfu, AirbusQfu = airbusQfu, BombardierQfu = bombardierQfu };
        return await query.ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Counting skips the join and the sorting, since neither changes how many QFUs pass the
    /// filter.
    /// </summary>
    public virtual async Task<long> GetCountAsync(
        string? filterText = null, string? runwayIdentifier = null, string? ident = null, QfuType? qfuType = null,
        EntryAngle? entryAngle = null, Guid? runwayId = null, Guid? airportId = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, runwayIdentifier, ident, qfuType, entryAngle, runwayId, airportId)
            .LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// Left joins keep QFUs whose runway or airport row is missing. The (Guid?) cast makes the
    /// airport key match the nullable AirportId, and a QFU whose AirportId is null matches no
    /// airport, so its Airport is null.
    /// </summary>
    private async Task<IQueryable<QfuWithNavigationProperties>> JoinNavigationPropertiesAsync(IQueryable<Qfu> qfus)
    {
        var dbContext = await GetDbContextAsync();
        return from qfu in qfus
               join runway in dbContext.Runways on qfu.RunwayId equals runway.Id into runways
               from runway in runways.DefaultIfEmpty()
               join airport in dbContext.Airports on qfu.AirportId equals (Guid?)airport.Id into airports
               from airport in airports.DefaultIfEmpty()
               select new QfuWithNavigationProperties { Qfu = qfu, Runway = runway, Airport = airport };
    }

    private static IQueryable<Qfu> ApplyFilter(
        IQueryable<Qfu> query, string? filterText, string? runwayIdentifier, string? ident, QfuType? qfuType,
        EntryAngle? entryAngle, Guid? runwayId, Guid? airportId)
    {
        // Blank or null text becomes null, and that condition is left out. Otherwise the columns
        // are upper-cased in the query and compared with upper-cased text, so "09l" matches "09L".
        // Each WhereIf adds its condition only when its flag is true, and the added conditions are
        // combined with AND.
        var text = filterText.ToUpperOrNull();
        var identifierText = runwayIdentifier.ToUpperOrNull();
        var identText = ident.ToUpperOrNull();
        return query
            .WhereIf(text != null, e => e.RunwayIdentifier.ToUpper().Contains(text!) || e.Ident.ToUpper().Contains(text!))
            .WhereIf(identifierText != null, e => e.RunwayIdentifier.ToUpper().Contains(identifierText!))
            .WhereIf(identText != null, e => e.Ident.ToUpper().Contains(identText!))
            .WhereIf(qfuType.HasValue, e => e.QfuType == qfuType)
            .WhereIf(entryAngle.HasValue, e => e.EntryAngle == entryAngle)
            .WhereIf(runwayId.HasValue, e => e.RunwayId == runwayId)
            .WhereIf(airportId.HasValue, e => e.AirportId == airportId);
    }
}
