/*
 * Reads airport authorisations for the authorisation repository.
 * GetQueryForNavigationPropertiesAsync loads each authorisation with its aircraft types and
 * left-joins its airport. Unlike the QFU and runway reads, the filter runs on these joined rows,
 * because the text search looks at airport columns. The count therefore goes through the same
 * join, and list reads sort and page with AuthorizedAirport as the main member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.OperatingNorms;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace IxbeRio.AirportManagement.EntityFrameworkCore.OperatingNorms;

public class EfCoreAuthorizedAirportRepository : EfCoreRepository<AirportManagementDbContext, AuthorizedAirport, Guid>, IAuthorizedAirportRepository
{
    /// <summary>
    /// Sorts by the joined airport's name, qualified because the query is over wrapper rows.
    /// </summary>
    private const string DefaultSorting = "Airport.Name asc";

    public EfCoreAuthorizedAirportRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The authorisation (with its aircraft types) with its airport; null when no authorisation
    /// has this id.
    /// </summary>
    public virtual async Task<AuthorizedAirportWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The id test is applied to the joined query, and the result is null when nothing matches.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(x => x.AuthorizedAirport.Id == id, cancellationToken);
    }

    public virtual async Task<List<AuthorizedAirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null, AuthorizedAirportType? authorizedAirportType = null, bool? specifyAircraftTypes = null,
        Guid? airportId = null, Guid? aircraftTypeId = null,
        string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Sorting "specifyAircraftTypes" becomes "AuthorizedAirport.specifyAircraftTypes";
        // "Airport.IcaoIdentifier" stays as written.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, authorizedAirportType, specifyAircraftTypes, airportId, aircraftTypeId)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount, nameof(AuthorizedAirportWithNavigationProperties.AuthorizedAirport))
            .ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null, AuthorizedAirportType? authorizedAirportType = null, bool? specifyAircraftTypes = null,
        Guid? airportId = null, Guid? aircraftTypeId = null, CancellationToken cancellationToken = default)
    {
        // The count uses the joined, filtered query so it agrees with the list. With no
        // filterText, an authorisation whose airport row is missing is still counted.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, authorizedAirportType, specifyAircraftTypes, airportId, aircraftTypeId)
            .LongCountAsync(cancellationToken);
    }

    private async Task<IQueryable<AuthorizedAirportWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // AircraftTypes is included on the authorisation before the join, so each wrapper's
        // authorisation carries its aircraft-type rows. The left join gives a null Airport when
        // the airport row is missing.
        return from authorizedAirport in (await GetQueryableAsync()).Include(x => x.AircraftTypes)
               join airport in dbContext.Airports on authorizedAirport.AirportId equals airport.Id into airports
               from airport in airports.DefaultIfEmpty()
               select new AuthorizedAirportWithNavigationProperties { AuthorizedAirport = authorizedAirport, Airport = airport };
    }

    /// <summary>
    /// An authorisation has no text of its own: filterText matches its airport's name, ICAO
    /// identifier or IATA code. aircraftTypeId: authorisations that name that aircraft type.
    /// </summary>
    private static IQueryable<AuthorizedAirportWithNavigationProperties> ApplyFilter(
        IQueryable<AuthorizedAirportWithNavigationProperties> query, string? filterText, AuthorizedAirportType? authorizedAirportType,
        bool? specifyAircraftTypes, Guid? airportId, Guid? aircraftTypeId)
    {
        // Upper-cased once, or null when blank so the text condition is skipped. The conditions
        // that are added are combined with AND, so an airport filter plus an aircraft-type filter
        // keeps only authorisations that pass both.
        var text = filterText.ToUpperOrNull();
        return query
            .WhereIf(text != null, e => e.Airport.Name.ToUpper().Contains(text!)
                                        || e.Airport.IcaoIdentifier.ToUpper().Contains(text!)
                                        || e.Airport.IataCode.ToUpper().Contains(text!))
            .WhereIf(authorizedAirportType.HasValue, e => e.AuthorizedAirport.AuthorizedAirportType == authorizedAirportType)
            .WhereIf(specifyAircraftTypes.HasValue, e => e.AuthorizedAirport.SpecifyAircraftTypes == specifyAircraftTypes)
            .WhereIf(airportId.HasValue, e => e.AuthorizedAirport.AirportId == airportId)
            .WhereIf(aircraftTypeId.HasValue, e => e.AuthorizedAirport.AircraftTypes.Any(a => a.AircraftTypeId == aircraftTypeId));
    }
}
