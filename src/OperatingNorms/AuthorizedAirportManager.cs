/*
 * Domain service that creates and updates AuthorizedAirport aggregates and keeps their aircraft
 * type links in line with a given list of ids. Create refuses a second record for the same
 * airport, while update loads the aggregate together with its links before changing them. Both
 * paths pass the id list through SetAircraftTypes before saving through the repository.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.Localization;
using Volo.Abp.Guids;
using IxbeRio.AirportManagement.OperatingNorms;

namespace IxbeRio.AirportManagement.OperatingNorms;

public class AuthorizedAirportManager : DomainService
{
    private readonly IAuthorizedAirportRepository _authorizedAirportRepository;

    protected IStringLocalizer<AirportManagementResource> L =>
        LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();

    public AuthorizedAirportManager(IAuthorizedAirportRepository authorizedAirportRepository)
    {
        _authorizedAirportRepository = authorizedAirportRepository;
    }

    public async Task<AuthorizedAirport> CreateAsync(List<Guid> aircraftTypeIds, Guid airportId, AuthorizedAirportType authorizedAirportType, bool specifyAircraftTypes)
    {
        // Only one authorized airport is allowed per airport; a match throws a localized message
        // instead of inserting.
        var exists = await _authorizedAirportRepository.AnyAsync(x => x.AirportId == airportId);
        if (exists)
        {
            throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["AuthorizedAirport"]]);
        }

        var authorizedAirport = new AuthorizedAirport(
            GuidGenerator.Create(),
            airportId,
            authorizedAirportType,
            specifyAircraftTypes
        );
        // When specifyAircraftTypes is false the passed ids are ignored and the new aggregate
        // starts with no links.
        if (specifyAircraftTypes)
        {
            SetAircraftTypes(authorizedAirport, aircraftTypeIds);
        }

        return await _authorizedAirportRepository.InsertAsync(authorizedAirport);
    }

    public async Task<AuthorizedAirport> UpdateAsync(
        Guid id,
        List<Guid> aircraftTypeIds,
        AuthorizedAirportType authorizedAirportType,
         bool specifyAircraftTypes,
        string? concurrencyStamp = null)
    {
        // Links must be loaded with the aggregate, or the remove and add steps would run against
        // an empty collection; FirstAsync throws if no record has this id.
        var authorizedAirport = await AsyncExecuter.FirstAsync(
            (await _authorizedAirportRepository.
            WithDetailsAsync(x => x.AircraftTypes)).Where(x => x.Id == id));

        authorizedAirport.AuthorizedAirportType = authorizedAirportType;
        authorizedAirport.SpecifyAircraftTypes = specifyAircraftTypes;
        // Turning specifyAircraftTypes off clears every existing link by passing an empty list.
        SetAircraftTypes(authorizedAirport, specifyAircraftTypes ? aircraftTypeIds : new List<Guid>());
    
        // A null stamp keeps the loaded one, so no caller version is compared.
        authorizedAirport.SetConcurrencyStampIfNotNull(concurrencyStamp);
        return await _authorizedAirportRepository.UpdateAsync(authorizedAirport);
    }

    private void SetAircraftTypes(AuthorizedAirport authorizedAirport, List<Guid> aircraftTypeIds)
    {
        if (aircraftTypeIds == null || !aircraftTypeIds.Any())
        {
            authorizedAirport.RemoveAllAircraftTypes();
            return;
        }

        // Removes links missing from the list first, then adds the new ones; with existing {A, B}
        // and ids {B, C} it drops A, skips B and adds C.
        authorizedAirport.RemoveAllAircraftTypesExceptGivenIds(aircraftTypeIds);

        foreach (var aircraftTypeId in aircraftTypeIds)
        {
            authorizedAirport.AddAircraftType(aircraftTypeId);
        }
    }
}
