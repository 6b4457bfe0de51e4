/*
 * Domain service that creates, updates, deletes and reads airports, keeping the airport table and
 * its snapshot history in step. Each write validates input, rejects clashes with other airports,
 * and saves through the repository with an immediate flush. Create calls GetOrAddAsync after the
 * insert, while update and delete call it before changing the row and UnAnchorLatestSnapshotAsync
 * afterwards, passing the timestamp the save wrote. Reads by ICAO identifier go only through the
 * snapshot manager, optionally at a given time, and return a cache item rather than the entity.
 * New airports get a sequential integer code one above the current maximum.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using IxbeRio.ObjectsComparer;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.Localization;
using IxbeRio.AirportManagement.AirportInformation.Managers;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.AirportInformation;

public class AirportManager : DomainService, IAirportManager
{
    /// <summary>
    /// Each dependency is resolved through ABP's lazy service provider on first access rather than
    /// injected through the constructor.
    /// </summary>
    protected IAirportRepository AirportRepository => LazyServiceProvider.LazyGetRequiredService<IAirportRepository>();
    protected IStringLocalizer<AirportManagementResource> L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();
    protected IObjectsComparerFactory ComparerFactory => LazyServiceProvider.LazyGetRequiredService<IObjectsComparerFactory>();
    protected IAirportSnapshotManager AirportSnapshotManager => LazyServiceProvider.LazyGetRequiredService<IAirportSnapshotManager>();

    public async Task<Airport> CreateAsync(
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
        Guid? timezoneId = null)
    {
        // Name must be non-blank and at most 50 characters, the ICAO identifier at most 4 and the
        // IATA code at most 3; Check throws on the first breach before any database call.
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 50);
        Check.NotNullOrWhiteSpace(icaoIdentifier, nameof(icaoIdentifier));
        Check.Length(icaoIdentifier, nameof(icaoIdentifier), 4);
        Check.NotNullOrWhiteSpace(iataCode, nameof(iataCode));
        Check.Length(iataCode, nameof(iataCode), 3);

        // A single match on any one of ICAO identifier, IATA code or name is enough to reject the
        // new airport.
        if (await AirportRepository.AnyAsync(x => x.IcaoIdentifier == icaoIdentifier || x.IataCode == iataCode || x.Name == name))
        {
            throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["Airport"]], logLevel: LogLevel.Warning);
        }

        // Sequential code: with stored codes 3, 7 and 12 the new airport gets 13, and with no
        // airports it gets 1.
        var airportCode = await GetMaxAirportCodeAsync() + 1;
        var airport = new Airport(GuidGenerator.Create(),
            name,
            icaoIdentifier,
            iataCode,
            elevationInFeet,
            trafficPermittedTypes,
            militaryOrCivilTypes,
            aerodromeReferenceNumericCode,
            aerodromeReferenceLetterCode,
            fireFightingCategory,
            airportCode,
            latitude,
            longitude,
            magneticVariation,
            flightInformationRegionId,
            countryId,
            provinceId,
            cityId,
            districtId,
            timezoneId);
        
        // The insert is flushed immediately (true), so the row exists in the database before
        // GetOrAddAsync is called with its Id.
        await AirportRepository.InsertAsync(airport, true);
        await AirportSnapshotManager.GetOrAddAsync(airport.Id);

        return airport;
    }

    public async Task<Airport> UpdateAsync(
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
        Guid? timezoneId = null)
    {
        Check.NotNullOrWhiteSpace(name, nameof(name));
        Check.Length(name, nameof(name), 50);
        Check.NotNull(trafficPermittedTypes, nameof(trafficPermittedTypes));
        Check.NotNull(militaryOrCivilTypes, nameof(militaryOrCivilTypes));
        Check.NotNull(aerodromeReferenceNumericCode, nameof(aerodromeReferenceNumericCode));
        Check.NotNull(aerodromeReferenceLetterCode, nameof(aerodromeReferenceLetterCode));
        Check.NotNull(fireFightingCategory, nameof(fireFightingCategory));

        // Only the name is checked for clashes, excluding this airport itself. ICAO, IATA and
        // AirportCode are not parameters and are copied from the stored row, so an update cannot
        // change them.
        if (await AirportRepository.AnyAsync(x => x.Name == name && x.Id != id))
        {
            throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["Airport"]], logLevel: LogLevel.Warning);
        }

        var airportInDb = await AirportRepository.GetAsync(id);
        // Builds an unsaved Airport from the request, plus the stored identifiers and code, only
        // to compare it with the stored one.
        var airportInReq = new Airport(GuidGenerator.Create(),
            name,
            airportInDb.IcaoIdentifier,
            airportInDb.IataCode,
            elevationInFeet,
            trafficPermittedTypes,
            militaryOrCivilTypes,
            aerodromeReferenceNumericCode,
            aerodromeReferenceLetterCode,
            fireFightingCategory,
            airportInDb.AirportCode,
            latitude,
            longitude,
            magneticVariation,
            flightInformationRegionId,
            countryId,
            provinceId,
            cityId,
            districtId,
            timezoneId);

        // When nothing changed, returns without writing, so no snapshot call is made and the
        // modification time is left as it was.
        if (ComparerFactory.IsEqual(airportInReq, airportInDb))
        {
            return airportInDb;
        }
        // Runs while airportInDb still holds its pre-update values, since the assignments below
        // come after it.
        await AirportSnapshotManager.GetOrAddAsync(id);

        airportInDb.FlightInformationRegionId = flightInformationRegionId;
        airportInDb.Name = name;
        airportInDb.ElevationInFeet = elevationInFeet;
        airportInDb.TrafficPermittedTypes = trafficPermittedTypes;
        airportInDb.MilitaryOrCivilTypes = militaryOrCivilTypes;
        airportInDb.AerodromeReferenceNumericCode = aerodromeReferenceNumericCode;
        airportInDb.AerodromeReferenceLetterCode = aerodromeReferenceLetterCode;
        airportInDb.FireFightingCategory = fireFightingCategory;
        airportInDb.Latitude = latitude;
        airportInDb.Longitude = longitude;
        airportInDb.MagneticVariation = magneticVariation;
        airportInDb.CountryId = countryId;
        airportInDb.ProvinceId = provinceId;
        airportInDb.CityId = cityId;
        airportInDb.DistrictId = districtId;
        airportInDb.TimezoneId = timezoneId;

        // Flushed immediately so that LastModificationTime, read on the next line, has been
        // stamped by the save; the null-forgiving operator depends on that.
        await AirportRepository.UpdateAsync(airportInDb, true);
        await AirportSnapshotManager.UnAnchorLatestSnapshotAsync(id, airportInDb.LastModificationTime!.Value);

        return airportInDb;
    }

    public async Task DeleteAsync(Guid id)
    {
        // GetAsync throws when no airport has this id, so nothing is snapshotted or deleted for an
        // unknown id.
        var airport = await AirportRepository.GetAsync(id);
        await AirportSnapshotManager.GetOrAddAsync(id);
        await AirportRepository.DeleteAsync(airport, true);
        // DeletionTime is read after the save; the null-forgiving operator relies on the delete
        // stamping it, as a soft delete does.
        await AirportSnapshotManager.UnAnchorLatestSnapshotAsync(id, airport.DeletionTime!.Value);
    }

    /// <summary>
    /// Matches on ICAO identifier through the snapshot manager instead of the repository;
    /// retrieveTime is passed through unchanged, null included.
    /// </summary>
    public async Task<AirportCacheItem> GetAirportAsync(string airportIcaoIdentifier, DateTime? retrieveTime = null)
    {
        return await AirportSnapshotManager
            .GetOrAddAsync(x => x.IcaoIdentifier == airportIcaoIdentifier, retrieveTime);
    }
    
    private async Task<int> GetMaxAirportCodeAsync()
    {
        // Guards the empty table, because LINQ Max over no rows throws instead of returning zero;
        // here an empty table yields 0, so the first airport gets code 1.
        if (!await AirportRepository.AnyAsync())
        {
            return 0;
        }

        return await AirportRepository.MaxAsync(x => x.AirportCode);
    }
}
