/*
 * Holds an airport's reference data: name, ICAO and IATA codes, elevation, optional coordinates
 * and magnetic variation, classification enums, a numeric airport code, and optional links to
 * country, province, city, district, timezone and flight information region records. It is a
 * tenant-scoped, fully audited aggregate root. Only the parameterised constructor validates
 * anything, and only the three text fields; all other values are stored as given.
 */
using System;
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class Airport : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; }
    public virtual string IcaoIdentifier { get; set; }
    public virtual string IataCode { get; set; }
    public virtual double ElevationInFeet { get; set; }
    public virtual double? Latitude { get; set; }
    public virtual double? Longitude { get; set; }
    public virtual double? MagneticVariation { get; set; }
    public virtual TrafficPermittedTypes TrafficPermittedTypes { get; set; }
    public virtual AerodromeMilitaryOrCivilTypes MilitaryOrCivilTypes { get; set; }
    public virtual AerodromeReferenceNumericCode AerodromeReferenceNumericCode { get; set; }
    public virtual AerodromeReferenceLetterCode AerodromeReferenceLetterCode { get; set; }
    public virtual AerodromeFireFightingCategory FireFightingCategory { get; set; }
    public virtual int AirportCode { get; set; }
    public virtual Guid? CountryId { get; set; }
    public virtual Guid? ProvinceId { get; set; }
    public virtual Guid? CityId { get; set; }
    public virtual Guid? DistrictId { get; set; }
    public virtual Guid? TimezoneId { get; set; }
    public Guid? FlightInformationRegionId { get; set; }

    /// <summary>
    /// Performs no checks and leaves the text properties null.
    /// </summary>
    public Airport()
    {
    }

    public Airport(
        Guid id,
        string name,
        string icaoIdentifier,
        string iataCode,
        double elevationInFeet,
        TrafficPermittedTypes trafficPermittedTypes,
        AerodromeMilitaryOrCivilTypes militaryOrCivilTypes,
        AerodromeReferenceNumericCode aerodromeReferenceNumericCode,
        AerodromeReferenceLetterCode aerodromeReferenceLetterCode,
        AerodromeFireFightingCategory fireFightingCategory,
        int airportCode,
        double? latitude = null,
        double? longitude = null,
        double? magneticVariation = null,
        Guid? flightInformationRegionId = null,
        Guid? countryId = null,
        Guid? provinceId = null,
        Guid? cityId = null,
        Guid? districtId = null,
        Guid? timezoneId = null
    ) : base(id)
    {
        // Each text field is checked for null and then for a maximum length: name up to 50, ICAO
        // up to 4 and IATA up to 3 characters, so "KJFK" passes while a five-letter ICAO value
        // throws ArgumentException; shorter values are accepted.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 50);
        Check.NotNull(icaoIdentifier, nameof(icaoIdentifier));
        Check.Length(icaoIdentifier, nameof(icaoIdentifier), 4);
        Check.NotNull(iataCode, nameof(iataCode));
        Check.Length(iataCode, nameof(iataCode), 3);
        // All checks run before the first assignment, so a rejected argument leaves no property
        // set.
        Name = name;
        IcaoIdentifier = icaoIdentifier;
        IataCode = iataCode;
        ElevationInFeet = elevationInFeet;
        TrafficPermittedTypes = trafficPermittedTypes;
        MilitaryOrCivilTypes = militaryOrCivilTypes;
        AerodromeReferenceNumericCode = aerodromeReferenceNumericCode;
        AerodromeReferenceLetterCode = aerodromeReferenceLetterCode;
        FireFightingCategory = fireFightingCategory;
        AirportCode = airportCode;
        // The trailing optional parameters default to null, so callers can omit the coordinates,
        // the variation and every location link.
        Latitude = latitude;
        Longitude = longitude;
        MagneticVariation = magneticVariation;
        CountryId = countryId;
        ProvinceId = provinceId;
        CityId = cityId;
        DistrictId = districtId;
        TimezoneId = timezoneId;
        FlightInformationRegionId = flightInformationRegionId;
    }
}
