/*
 * Creates and updates flight information regions. CreateAsync takes a fresh id, lets the
 * constructor check the ICAO identifier and name lengths, and inserts without autoSave, so the row
 * is written when the unit of work completes. UpdateAsync overwrites identifier, type and name on
 * the loaded region and applies the caller's concurrency stamp before saving.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.Airspace;

namespace IxbeRio.AirportManagement.Airspace;

public class FlightInformationRegionManager : DomainService
{
    private readonly IFlightInformationRegionRepository _flightInformationRegionRepository;

    public FlightInformationRegionManager(IFlightInformationRegionRepository flightInformationRegionRepository)
    {
        _flightInformationRegionRepository = flightInformationRegionRepository;
    }

    public async Task<FlightInformationRegion> CreateAsync(string icaoIdentifier, FirType type, string name)
    {
        var flightInformationRegion = new FlightInformationRegion(
            GuidGenerator.Create(),
            icaoIdentifier,
            type,
            name
        );

        return await _flightInformationRegionRepository.InsertAsync(flightInformationRegion).ConfigureAwait(false);
    }

    public async Task<FlightInformationRegion> UpdateAsync(
        Guid id,
        string icaoIdentifier, FirType type, string name, string? concurrencyStamp = null
    )
    {
        // Loaded through a queryable rather than GetAsync; a missing id throws a not-found exception.
        var queryable = (await _flightInformationRegionRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(x => x.Id == id);

        var flightInformationRegion = await AsyncExecuter.FirstOrDefaultAsync(queryable).ConfigureAwait(false)
            ?? throw new EntityNotFoundException(typeof(FlightInformationRegion), id);

        flightInformationRegion.IcaoIdentifier = icaoIdentifier;
        flightInformationRegion.Type = type;
        flightInformationRegion.Name = name;

        // When a stamp is given it replaces the loaded one, so the save is checked against the
        // version the caller read; with null the loaded stamp is kept.
        flightInformationRegion.SetConcurrencyStampIfNotNull(concurrencyStamp);
        return await _flightInformationRegionRepository.UpdateAsync(flightInformationRegion).ConfigureAwait(false);
    }
}
