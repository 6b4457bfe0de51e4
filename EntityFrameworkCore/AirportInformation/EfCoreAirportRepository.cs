/*
 * Reads airports through EF Core, either as plain airports or paired with their flight information
 * region by a left join. One static ApplyFilter builds every query, and each argument that is
 * supplied adds one more condition, so all given conditions must hold together. The joined list
 * filters, joins, sorts and pages. GetListAsync filters, sorts and pages bare airports without the
 * join and never filters by region. The count filters bare airports with the region id included,
 * so it takes the same arguments as the joined list.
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

public class EfCoreAirportRepository : EfCoreRepository<AirportManagementDbContext, Airport, Guid>, IAirportRepository
{
    /// <summary>
    /// Holds only the bare property name. GetListAsync sorts bare airports with it as it stands,
    /// while the joined list prefixes it with Airport. to reach the same column inside the wrapper.
    /// </summary>
    private const string DefaultSorting = nameof(Airport.Name) + " asc";

    public EfCoreAirportRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The airport with its flight information region (null when it has none); null when no
    /// airport has this id.
    /// </summary>
    public virtual async Task<AirportWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Narrowing to the id before the join leaves only that airport's row to join.
        var airports = (await GetQueryableAsync()).Where(x => x.Id == id);
        return await (await JoinNavigationPropertiesAsync(airports)).FirstOrDefaultAsync(cancellationToken);
    }

    public virtual async Task<List<AirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string filterText = null, string name = null, string icaoIdentifier = null, string iataCode = null,
        TrafficPermittedTypes? trafficPermittedTypes = null, AerodromeMilitaryOrCivilTypes? militaryOrCivilTypes = null,
        AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null, AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
        AerodromeFireFightingCategory? fireFightingCategory = null, Guid? countryId = null, Guid? provinceId = null, Guid? cityId = null,
        Guid? districtId = null, Guid? timezoneId = null, Guid? flightInformationRegionId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filtering happens on bare airports ahead of the join, so only airport columns are
        // tested. The flight information region id is the airport's own foreign key, not a joined
        // value.
        var airports = ApplyFilter(await GetQueryableAsync(), filterText, name, icaoIdentifier, iataCode, trafficPermittedTypes,
            militaryOrCivilTypes, aerodromeReferenceNumericCode, aerodromeReferenceLetterCode, fireFightingCategory,
            countryId, provinceId, cityId, districtId, timezoneId, flightInformationRegionId);
        // The default sort becomes Airport.Name asc here, because the rows being sorted are
        // AirportWithNavigationProperties.
        return await (await JoinNavigationPropertiesAsync(airports))
            .SortAndPage(sorting, nameof(AirportWithNavigationProperties.Airport) + "." + DefaultSorting, maxResultCount, skipCount, nameof(AirportWithNavigationProperties.Airport))
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Has no flight information region parameter. It passes null for it, so that condition is
    /// never added, and it returns airports without their region.
    /// </summary>
    public virtual async Task<List<Airport>> GetListAsync(
        string filterText = null, string name = null, string icaoIdentifier = null, string iataCode = null,
        TrafficPermittedTypes? trafficPermittedTypes = null, AerodromeMilitaryOrCivilTypes? militaryOrCivilTypes = null,
        AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null, AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
        AerodromeFireFightingCategory? fireFightingCategory = null, Guid? countryId = null, Guid? provinceId = null, Guid? cityId = null,
        Guid? districtId = null, Guid? timezoneId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // SortAndPage is called without a prefix because these rows are plain airports.
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, icaoIdentifier, iataCode, trafficPermittedTypes,
                militaryOrCivilTypes, aerodromeReferenceNumericCode, aerodromeReferenceLetterCode, fireFightingCategory,
                countryId, provinceId, cityId, districtId, timezoneId, flightInformationRegionId: null)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount)
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Takes the same filter arguments as the joined list, so a caller can pair the two calls to
    /// get a page plus its total.
    /// </summary>
    public virtual async Task<long> GetCountAsync(
        string filterText = null, string name = null, string icaoIdentifier = null, string iataCode = null,
        TrafficPermittedTypes? trafficPermittedTypes = null, AerodromeMilitaryOrCivilTypes? militaryOrCivilTypes = null,
        AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null, AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
        AerodromeFireFightingCategory? fireFightingCategory = null, Guid? countryId = null, Guid? provinceId = null, Guid? cityId = null,
        Guid? districtId = null, Guid? timezoneId = null, Guid? flightInformationRegionId = null, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, icaoIdentifier, iataCode, trafficPermittedTypes,
                militaryOrCivilTypes, aerodromeReferenceNumericCode, aerodromeReferenceLetterCode, fireFightingCategory,
                countryId, provinceId, cityId, districtId, timezoneId, flightInformationRegionId)
            .LongCountAsync(cancellationToken);
    }

    private async Task<IQueryable<AirportWithNavigationProperties>> JoinNavigationPropertiesAsync(IQueryable<Airport> airports)
    {
        var dbContext = await GetDbContextAsync();
        // Left join: an airport with no region, or whose region row is missing, still appears with
        // FlightInformationRegion null. The Guid? cast matches the region key to the nullable
        // foreign key.
        return from airport in airports
               join region in dbContext.FlightInformationRegions on airport.FlightInformationRegionId equals (Guid?)region.Id into regions
               from region in regions.DefaultIfEmpty()
               select new AirportWithNavigationProperties { Airport = airport, FlightInformationRegion = region };
    }

    private static IQueryable<Airport> ApplyFilter(
        IQueryable<Airport> query, string filterText, string name, string icaoIdentifier, string iataCode,
        TrafficPermittedTypes? trafficPermittedTypes, AerodromeMilitaryOrCivilTypes? militaryOrCivilTypes,
        AerodromeReferenceNumericCode? aerodromeReferenceNumericCode, AerodromeReferenceLetterCode? aerodromeReferenceLetterCode,
        AerodromeFireFightingCategory? fireFightingCategory, Guid? countryId, Guid? provinceId, Guid? cityId,
        Guid? districtId, Guid? timezoneId, Guid? flightInformationRegionId)
    {
        // Each text argument is converted once, up front, and a null result leaves its condition
        // off.
        var text = filterText.ToUpperOrNull();
        var nameText = name.ToUpperOrNull();
        var icaoText = icaoIdentifier.ToUpperOrNull();
        var iataText = iataCode.ToUpperOrNull();
        // Conditions are combined with AND. For example, filterText XY with iataCode Z keeps only
        // airports whose name, ICAO identifier or IATA code contains XY and whose IATA code also
        // contains Z. Columns are upper-cased inside the query so they can be compared with the
        // converted values. The ABP WhereIf adds each Where only when its first argument is true,
        // so a null enum or id argument puts no limit on that field.
        return query
            .WhereIf(text != null, e => e.Name.ToUpper().Contains(text!) || e.IcaoIdentifier.ToUpper().Contains(text!) || e.IataCode.ToUpper().Contains(text!))
            .WhereIf(nameText != null, e => e.Name.ToUpper().Contains(nameText!))
            .WhereIf(icaoText != null, e => e.IcaoIdentifier.ToUpper().Contains(icaoText!))
            .WhereIf(iataText != null, e => e.IataCode.ToUpper().Contains(iataText!))
            .WhereIf(trafficPermittedTypes.HasValue, e => e.TrafficPermittedTypes == trafficPermittedTypes)
            .WhereIf(militaryOrCivilTypes.HasValue, e => e.MilitaryOrCivilTypes == militaryOrCivilTypes)
            .WhereIf(aerodromeReferenceNumericCode.HasValue, e => e.AerodromeReferenceNumericCode == aerodromeReferenceNumericCode)
            .WhereIf(aerodromeReferenceLetterCode.HasValue, e => e.AerodromeReferenceLetterCode == aerodromeReferenceLetterCode)
            .WhereIf(fireFightingCategory.HasValue, e => e.FireFightingCategory == fireFightingCategory)
            .WhereIf(countryId.HasValue, e => e.CountryId == countryId)
            .WhereIf(provinceId.HasValue, e => e.ProvinceId == provinceId)
            .WhereIf(cityId.HasValue, e => e.CityId == cityId)
            .WhereIf(districtId.HasValue, e => e.DistrictId == districtId)
            .WhereIf(timezoneId.HasValue, e => e.TimezoneId == timezoneId)
            .WhereIf(flightInformationRegionId.HasValue, e => e.FlightInformationRegionId == flightInformationRegionId);
    }
}
