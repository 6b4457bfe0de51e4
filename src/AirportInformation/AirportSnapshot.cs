/*
 * Stores a copy of an airport's fields, linked to the source airport through AirportId and to a
 * time window through AnchorTime and UnAnchorTime. It carries the same attributes the manager
 * writes on an airport, plus tenant and modifier, and implements IEntitySnapshot and IMultiTenant.
 */
using System;
using JetBrains.Annotations;
using IxbeRio.EntitySnapshot.Anchoring;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class AirportSnapshot : Entity<Guid>, IMultiTenant, IEntitySnapshot
{
    public virtual Guid? TenantId { get; set; }
    public virtual string Name { get; set; } = null!;
    public virtual string IcaoIdentifier { get; set; } = null!;
    public virtual string IataCode { get; set; } = null!;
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
    public virtual Guid? FlightInformationRegionId { get; set; }
    /// <summary>
    /// AnchorTime is required while UnAnchorTime is nullable, so a snapshot can have a start
    /// without an end; the constructor sets neither.
    /// </summary>
    public virtual DateTime AnchorTime { get; set; }
    public virtual DateTime? UnAnchorTime { get; set; }
    public virtual Guid? ModifierId { get; set; }

    /// <summary>
    /// The attribute marks this property as the link back to the airport; it holds the airport's
    /// Id, which differs from the snapshot's own Id passed to the base constructor.
    /// </summary>
    [AnchorEntityForeignKey] public virtual Guid AirportId { get; set; }

    /// <summary>
    /// Parameterless constructor for materializing rows; its strings start as null.
    /// </summary>
    public AirportSnapshot() { }

    public AirportSnapshot(
        Guid id,
        Guid airportId,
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
        Guid? timezoneId = null)
        : base(id)
    {
        // Rejects only null strings, so empty or whitespace values pass, with the same 50, 4 and 3
        // character limits the manager enforces on create.
        Check.NotNull(name, nameof(name));
        Check.Length(name, nameof(name), 50);
        Check.NotNull(icaoIdentifier, nameof(icaoIdentifier));
        Check.Length(icaoIdentifier, nameof(icaoIdentifier), 4);
        Check.NotNull(iataCode, nameof(iataCode));
        Check.Length(iataCode, nameof(iataCode), 3);

        // TenantId, AnchorTime, UnAnchorTime and ModifierId are not assigned here and keep their
        // defaults until the caller sets them.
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
        Latitude = latitude;
        Longitude = longitude;
        MagneticVariation = magneticVariation;
        AirportId = airportId;
        CountryId = countryId;
        ProvinceId = provinceId;
        CityId = cityId;
        DistrictId = districtId;
        TimezoneId = timezoneId;
        FlightInformationRegionId = flightInformationRegionId;
    }
}
