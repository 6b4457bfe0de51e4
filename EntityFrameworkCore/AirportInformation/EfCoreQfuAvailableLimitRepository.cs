/*
 * Reads QFU available limits through EF Core, each with its aircraft type collection loaded and
 * its airport and QFU left-joined. All three public methods start from
 * GetQueryForNavigationPropertiesAsync and filter the joined rows, because the text search reads
 * airport and QFU columns. The list sorts and pages after filtering, and the count counts the same
 * filtered rows.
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

public class EfCoreQfuAvailableLimitRepository : EfCoreRepository<AirportManagementDbContext, QfuAvailableLimit, Guid>, IQfuAvailableLimitRepository
{
    /// <summary>
    /// Newest first by default. The QfuAvailableLimit path is needed because the sorted rows are
    /// wrappers.
    /// </summary>
    private const string DefaultSorting = "QfuAvailableLimit.CreationTime desc";

    public EfCoreQfuAvailableLimitRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The limit (with its aircraft types) with its airport and QFU (null when not found); null
    /// when no limit has this id.
    /// </summary>
    public virtual async Task<QfuAvailableLimitWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The id test runs on the joined rows, so it goes through the QfuAvailableLimit property.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(x => x.QfuAvailableLimit.Id == id, cancellationToken);
    }

    public virtual async Task<List<QfuAvailableLimitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null, RunwayAvailableStage? runwayAvailableStage = null, bool? isEnabled = null, bool? specifyAircraftTypes = null,
        Guid? airportId = null, Guid? qfuId = null, Guid? aircraftTypeId = null,
        string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filters, sorts and pages before loading, so only the requested page is read.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, runwayAvailableStage, isEnabled, specifyAircraftTypes, airportId, qfuId, aircraftTypeId)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount, nameof(QfuAvailableLimitWithNavigationProperties.QfuAvailableLimit))
            .ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null, RunwayAvailableStage? runwayAvailableStage = null, bool? isEnabled = null, bool? specifyAircraftTypes = null,
        Guid? airportId = null, Guid? qfuId = null, Guid? aircraftTypeId = null, CancellationToken cancellationToken = default)
    {
        // Same filtered query as the list, counted on the database by LongCountAsync.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, runwayAvailableStage, isEnabled, specifyAircraftTypes, airportId, qfuId, aircraftTypeId)
            .LongCountAsync(cancellationToken);
    }

    private async Task<IQueryable<QfuAvailableLimitWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Include loads each limit's AircraftTypes collection into the returned entity. Airport
        // and QFU are left joins, so a limit whose airport or QFU is unset or missing is kept with
        // that side null. The Guid? cast matches the airport key to the nullable foreign key.
        return from limit in (await GetQueryableAsync()).Include(x => x.AircraftTypes)
               join airport in dbContext.Airports on limit.AirportId equals (Guid?)airport.Id into airports
               from airport in airports.DefaultIfEmpty()
               join qfu in dbContext.Qfus on limit.QfuId equals qfu.Id into qfus
               from qfu in qfus.DefaultIfEmpty()
               select new QfuAvailableLimitWithNavigationProperties { QfuAvailableLimit = limit, Airport = airport, Qfu = qfu };
    }

    /// <summary>
    /// A limit has no text of its own: filterText matches its airport's name or ICAO identifier
    /// or its QFU's runway identifier or ident. aircraftTypeId: limits that name that type.
    /// </summary>
    private static IQueryable<QfuAvailableLimitWithNavigationProperties> ApplyFilter(
        IQueryable<QfuAvailableLimitWithNavigationProperties> query, string? filterText, RunwayAvailableStage? runwayAvailableStage,
        bool? isEnabled, bool? specifyAircraftTypes, Guid? airportId, Guid? qfuId, Guid? aircraftTypeId)
    {
        // Translated to SQL, so a null airport or QFU gives NULL columns and that alternative just
        // fails to match. For example, filterText 09 matches a limit whose QFU runway identifier
        // contains 09 even when its airport is null.
        var text = filterText.ToUpperOrNull();
        // aircraftTypeId becomes an Any over the limit's aircraft type links, so a limit that
        // lists several types is kept once when one of them matches. A limit with
        // SpecifyAircraftTypes false and no listed types is excluded by this condition.
        return query
            .WhereIf(text != null, e => e.Airport.Name.ToUpper().Contains(text!)
                                        || e.Airport.IcaoIdentifier.ToUpper().Contains(text!)
                                        || e.Qfu.RunwayIdentifier.ToUpper().Contains(text!)
                                        || e.Qfu.Ident.ToUpper().Contains(text!))
            .WhereIf(runwayAvailableStage.HasValue, e => e.QfuAvailableLimit.RunwayAvailableStage == runwayAvailableStage)
            .WhereIf(isEnabled.HasValue, e => e.QfuAvailableLimit.IsEnabled == isEnabled)
            .WhereIf(specifyAircraftTypes.HasValue, e => e.QfuAvailableLimit.SpecifyAircraftTypes == specifyAircraftTypes)
            .WhereIf(airportId.HasValue, e => e.QfuAvailableLimit.AirportId == airportId)
            .WhereIf(qfuId.HasValue, e => e.QfuAvailableLimit.QfuId == qfuId)
            .WhereIf(aircraftTypeId.HasValue, e => e.QfuAvailableLimit.AircraftTypes.Any(a => a.AircraftTypeId == aircraftTypeId));
    }
}
