/*
 * Declares the airport repository on top of ABP's IRepository. It adds a single read with
 * navigation properties, two filtered and paged list reads (one with navigation properties, one
 * returning plain Airport entities) and a count. The filtered methods share optional filters that
 * all default to null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public interface IAirportRepository : IRepository<Airport, Guid>
    {
        Task<AirportWithNavigationProperties> GetWithNavigationPropertiesAsync(
            Guid id,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Paging defaults to skip 0 and take int.MaxValue, so the page size never limits a call
        /// that omits paging.
        /// </summary>
        Task<List<AirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
            string filterText = null,
            string name = null,
            string icaoIdentifier = null,
            string iataCode = null,
            TrafficPermittedTypes? trafficPermittedTypes = null,
            AerodromeMilitaryOrCivilTypes? militaryOrCivilTypes = null,
            AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null,
            AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
            AerodromeFireFightingCategory? fireFightingCategory = null,
            Guid? countryId = null,
            Guid? provinceId = null,
            Guid? cityId = null,
            Guid? districtId = null,
            Guid? timezoneId = null,
            Guid? flightInformationRegionId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same filters as the navigation read except flightInformationRegionId, so it
        /// can't filter on that region. It returns bare Airport entities.
        /// </summary>
        Task<List<Airport>> GetListAsync(
           string filterText = null,
            string name = null,
            string icaoIdentifier = null,
            string iataCode = null,
            TrafficPermittedTypes? trafficPermittedTypes = null,
            AerodromeMilitaryOrCivilTypes? militaryOrCivilTypes = null,
            AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null,
            AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
            AerodromeFireFightingCategory? fireFightingCategory = null,
            Guid? countryId = null,
            Guid? provinceId = null,
            Guid? cityId = null,
            Guid? districtId = null,
            Guid? timezoneId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Has the full filter set, including flightInformationRegionId, so its total can line up
        /// with GetListWithNavigationPropertiesAsync. A region filter here has no counterpart in
        /// GetListAsync.
        /// </summary>
        Task<long> GetCountAsync(
            string filterText = null,
            string name = null,
            string icaoIdentifier = null,
            string iataCode = null,
            TrafficPermittedTypes? trafficPermittedTypes = null,
            AerodromeMilitaryOrCivilTypes? militaryOrCivilTypes = null,
            AerodromeReferenceNumericCode? aerodromeReferenceNumericCode = null,
            AerodromeReferenceLetterCode? aerodromeReferenceLetterCode = null,
            AerodromeFireFightingCategory? fireFightingCategory = null,
            Guid? countryId = null,
            Guid? provinceId = null,
            Guid? cityId = null,
            Guid? districtId = null,
            Guid? timezoneId = null,
            Guid? flightInformationRegionId = null,
            CancellationToken cancellationToken = default);
    }
}
