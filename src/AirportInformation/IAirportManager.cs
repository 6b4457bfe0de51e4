/*
 * Declares the airport domain service: create, update and delete for the Airport entity, and a
 * read by ICAO identifier that returns an AirportCacheItem rather than the entity.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.AirportInformation.Caching;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public interface IAirportManager : IDomainService
    {
        /// <summary>
        /// Required inputs come first: name, ICAO and IATA codes, elevation, traffic and military
        /// or civil types, reference codes and fire-fighting category. Coordinates, magnetic
        /// variation and the location and timezone ids are optional and default to null.
        /// </summary>
        Task<Airport> CreateAsync(
            Guid? flightInformationRegionId,
            string name,
            string icaoIdentifier,
            string iataCode,
            double elevationInFeet,
            TrafficPermittedTypes trafficPermittedTypes,
            AerodromeMilitaryOrCivilTypes militaryOrCivilTypes,
            AerodromeReferenceNumericCode aerodromeReferenceNumericCode,
            AerodromeReferenceLetterCode aerodromeReferenceLetterCode,
            AerodromeFireFightingCategory fireFightingCategory,
            double? latitude = null,
            double? longitude = null,
            double? magneticVariation = null,
            Guid? countryId = null,
            Guid? provinceId = null,
            Guid? cityId = null,
            Guid? districtId = null,
            Guid? timezoneId = null);

        /// <summary>
        /// Takes no icaoIdentifier or iataCode, so an update can't change those codes. The
        /// remaining create inputs keep their order after the id.
        /// </summary>
        Task<Airport> UpdateAsync(
            Guid id,
            Guid? flightInformationRegionId,
            string name,
            double elevationInFeet,
            TrafficPermittedTypes trafficPermittedTypes,
            AerodromeMilitaryOrCivilTypes militaryOrCivilTypes,
            AerodromeReferenceNumericCode aerodromeReferenceNumericCode,
            AerodromeReferenceLetterCode aerodromeReferenceLetterCode,
            AerodromeFireFightingCategory fireFightingCategory,
            double? latitude = null,
            double? longitude = null,
            double? magneticVariation = null,
            Guid? countryId = null,
            Guid? provinceId = null,
            Guid? cityId = null,
            Guid? districtId = null,
            Guid? timezoneId = null);

        Task DeleteAsync(Guid id);

        /// <summary>
        /// Looks up by ICAO identifier string rather than by id and returns cache data.
        /// retrieveTime is optional and defaults to null.
        /// </summary>
        Task<AirportCacheItem> GetAirportAsync(
            string airportIcaoIdentifier,
            DateTime? retrieveTime = null);
    }
}
