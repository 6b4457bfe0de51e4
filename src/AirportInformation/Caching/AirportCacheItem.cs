using System;
using Volo.Abp.Caching;

namespace IxbeRio.AirportManagement.AirportInformation.Caching;

/// <summary>
/// Stored under the named cache. Renaming it makes entries already stored under the old name
/// unreachable.
/// </summary>
[CacheName("AirportManagement:Airports")]
public class AirportCacheItem
{
    public Guid Id { get; set; }

    public string Name { get; set; }
    public string IcaoIdentifier { get; set; }
    public string IataCode { get; set; }
    /// <summary>
    /// Elevation is required here, while the position fields below may be null when they are not
    /// known.
    /// </summary>
    public double ElevationInFeet { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? MagneticVariation { get; set; }

    // Indicates whether the airport is permitted for domestic and/or international flights at which these services are provided.
    public TrafficPermittedTypes TrafficPermittedTypes { get; set; }

    /*Indicates whether AD is classified as civil (CIV), military (MIL) or of joint/shared use (civil and military). . The
application field shows indicative information such as: 
- “MIET” for a MIL and civil AD where entry by special approval only is applicable*/
    public AerodromeMilitaryOrCivilTypes MilitaryOrCivilTypes { get; set; }

    /*1 <800 m 2 >=800 m < 1200 m 3 >= 1200 m < 1800 m 4 >=1800 m Use the whole runway length, including any stopways
or clearways, when determining the Code 
4. If the reference field used for ICAO/IATA is longer than 2000 m, use Code 4. Otherwise, the code number should be determined from Table 4-1 by using the longer of the following dimensions:*/
    public AerodromeReferenceNumericCode AerodromeReferenceNumericCode { get; set; }

    /// <summary>
    /// Set only by mapping, from the entity or from a snapshot. A property added here needs a
    /// matching source member in both mappings.
    /// </summary>
    public AerodromeReferenceLetterCode AerodromeReferenceLetterCode { get; set; }

    public AerodromeFireFightingCategory FireFightingCategory { get; set; }

    /// <summary>
    /// This is an integer code, separate from the Guid Id and from the ICAO and IATA identifiers.
    /// </summary>
    public int AirportCode { get; set; }

    public Guid? CountryId { get; set; }

    public Guid? ProvinceId { get; set; }

    public Guid? CityId { get; set; }

    public Guid? DistrictId { get; set; }

    public Guid? TimezoneId { get; set; }

    public Guid? FlightInformationRegionId { get; set; }
}
