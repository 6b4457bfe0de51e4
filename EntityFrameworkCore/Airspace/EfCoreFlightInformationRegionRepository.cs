/*
 * Reads flight information regions for the region repository. ApplyFilter serves both the list and
 * the count. The list also loads each region's countries and sorts and pages through SortAndPage.
 * There is no join wrapper, so sort clauses name region properties directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.Airspace;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace IxbeRio.AirportManagement.EntityFrameworkCore.Airspace;

public class EfCoreFlightInformationRegionRepository : EfCoreRepository<AirportManagementDbContext, FlightInformationRegion, Guid>, IFlightInformationRegionRepository
{
    /// <summary>
    /// Resolves to "IcaoIdentifier asc". No main member is passed to SortAndPage, so caller sorting
    /// is also used as written.
    /// </summary>
    private const string DefaultSorting = nameof(FlightInformationRegion.IcaoIdentifier) + " asc";

    public EfCoreFlightInformationRegionRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The regions (with their countries) that pass every given filter.
    /// </summary>
    public virtual async Task<List<FlightInformationRegion>> GetListAsync(
        string? filterText = null, string? icaoIdentifier = null, FirType? type = null, string? name = null, Guid? countryId = null,
        string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Countries are included here so each returned region carries its country rows.
        return await ApplyFilter((await GetQueryableAsync()).Include(x => x.Countries), filterText, icaoIdentifier, type, name, countryId)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount)
            .ToListAsync(cancellationToken);
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null, string? icaoIdentifier = null, FirType? type = null, string? name = null, Guid? countryId = null,
        CancellationToken cancellationToken = default)
    {
        // The count omits the Include because loading countries does not change how many regions
        // pass.
        return await ApplyFilter(await GetQueryableAsync(), filterText, icaoIdentifier, type, name, countryId).LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// countryId: regions that hold that country.
    /// </summary>
    private static IQueryable<FlightInformationRegion> ApplyFilter(
        IQueryable<FlightInformationRegion> query, string? filterText, string? icaoIdentifier, FirType? type, string? name, Guid? countryId)
    {
        // filterText matches the ICAO identifier or the name, ignoring case. The countryId test
        // uses Any, so a region is kept once however many of its rows match.
        var text = filterText.ToUpperOrNull();
        var icaoText = icaoIdentifier.ToUpperOrNull();
        var nameText = name.ToUpperOrNull();
        return query
            .WhereIf(text != null, e => e.IcaoIdentifier.ToUpper().Contains(text!) || e.Name.ToUpper().Contains(text!))
            .WhereIf(icaoText != null, e => e.IcaoIdentifier.ToUpper().Contains(icaoText!))
            .WhereIf(type.HasValue, e => e.Type == type)
            .WhereIf(nameText != null, e => e.Name.ToUpper().Contains(nameText!))
            .WhereIf(countryId.HasValue, e => e.Countries.Any(c => c.CountryId == countryId));
    }
}
