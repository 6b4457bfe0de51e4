/*
 * Creates, updates and deletes runways and reads runway lists as they stood at a chosen time. Each
 * write follows the same order: GetOrAddAsync makes sure the snapshot store holds the runway as
 * currently stored, then the runway is changed, then UnAnchorLatestSnapshotAsync is called with
 * the audit time of that change. Reads never touch the live tables; they go through the airport
 * and runway snapshot managers, passing an optional retrieveTime. Every dependency is resolved
 * lazily from the service provider on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using IxbeRio.AirportManagement.AirportInformation.Managers;
using IxbeRio.AirportManagement.Localization;
using IxbeRio.ObjectsComparer;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.AirportInformation;

public class RunwayManager : DomainService, IRunwayManager
{
    protected IStringLocalizer<AirportManagementResource> L =>
        LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();

    protected IObjectsComparerFactory ComparerFactory =>
        LazyServiceProvider.LazyGetRequiredService<IObjectsComparerFactory>();

    protected IRunwayRepository RunwayRepository =>
        LazyServiceProvider.LazyGetRequiredService<IRunwayRepository>();

    protected IRepository<Airport, Guid> AirportRepository =>
        LazyServiceProvider.LazyGetRequiredService<IRepository<Airport, Guid>>();

    protected IRunwaySnapshotManager RunwaySnapshotManager =>
        LazyServiceProvider.LazyGetRequiredService<IRunwaySnapshotManager>();

    protected IAirportSnapshotManager AirportSnapshotManager =>
        LazyServiceProvider.LazyGetRequiredService<IAirportSnapshotManager>();


    public async Task<Runway> CreateAsync(Guid airportId, string runwayIdentification, int widthInMeters, int lengthInMeters, string strength, short magneticBearing, RunwayPavement runwayPavement, double? stabilizedShoulderInMeters = null)
    {
        // Identification must be unique within an airport; the same identification at another
        // airport is allowed.
        var exists = await RunwayRepository.AnyAsync(x => x.AirportId == airportId && x.RunwayIdentification == runwayIdentification).ConfigureAwait(false);
        if (exists)
        {
            throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["Runway"]], logLevel: LogLevel.Warning);
        }

        // GetAsync throws if the airport does not exist. The airport is needed for its
        // AirportCode, which is copied onto the runway.
        var airport = await AirportRepository.GetAsync(airportId).ConfigureAwait(false);

        // For example, if the largest existing RunwayCode is 7, the new runway gets 8; with no
        // runways at all it gets 0 + 1 = 1.
        var runwayCode = (await GetMaxRunwayCodeAsync().ConfigureAwait(false)) + 1;

        var runway = new Runway(GuidGenerator.Create(), airportId, runwayIdentification, widthInMeters, lengthInMeters, strength, magneticBearing, runwayPavement, runwayCode, airport.AirportCode, stabilizedShoulderInMeters);

        await RunwayRepository.InsertAsync(runway).ConfigureAwait(false);

        // Records a snapshot of the new runway right after insertion, so time-based reads can find
        // it.
        await RunwaySnapshotManager.GetOrAddAsync(runway.Id).ConfigureAwait(false);

        return runway;
    }

    public async Task<Runway> UpdateAsync(Guid id, int widthInMeters, int lengthInMeters, string strength, short magneticBearing, RunwayPavement runwayPavement, double? stabilizedShoulderInMeters = null)
    {
        var runwayInDb = await RunwayRepository.GetAsync(id).ConfigureAwait(false);

        // Building a throwaway Runway runs all constructor range checks on the new values, so bad
        // input throws before anything is saved. It is also the object compared against the stored
        // runway; identification, codes and airport are taken from the stored row because they
        // cannot change here.
        var runway = new Runway(GuidGenerator.Create(), runwayInDb.AirportId, runwayInDb.RunwayIdentification, widthInMeters, lengthInMeters, strength, magneticBearing, runwayPavement, runwayInDb.RunwayCode, runwayInDb.AirportCode, stabilizedShoulderInMeters);
        // When the comparer reports no difference, the stored runway is returned and no snapshot
        // work or database write happens.
        if (ComparerFactory.IsEqual(runwayInDb, runway)) // has no change
        {
            return runwayInDb;
        }

        // Called before any field changes, so the snapshot store holds the runway's values as
        // stored before this edit.
        await RunwaySnapshotManager.GetOrAddAsync(id).ConfigureAwait(false);

        runwayInDb.WidthInMeters = widthInMeters;
        runwayInDb.LengthInMeters = lengthInMeters;
        runwayInDb.Strength = strength;
        runwayInDb.MagneticBearing = magneticBearing;
        runwayInDb.RunwayPavement = runwayPavement;
        runwayInDb.StabilizedShoulderInMeters = stabilizedShoulderInMeters;

        await RunwayRepository.UpdateAsync(runwayInDb).ConfigureAwait(false);

        // LastModificationTime is expected to be filled by the audited update; if it were still
        // null, the null-forgiving Value access would throw after the update had already run.
        await RunwaySnapshotManager.UnAnchorLatestSnapshotAsync(id, runwayInDb.LastModificationTime!.Value).ConfigureAwait(false);

        return runwayInDb;
    }

    public async Task DeleteAsync(Guid id)
    {
        var runway = await RunwayRepository.GetAsync(id).ConfigureAwait(false);

        await RunwaySnapshotManager.GetOrAddAsync(id).ConfigureAwait(false);

        await RunwayRepository.DeleteAsync(runway).ConfigureAwait(false);

        // DeletionTime comes from the audited delete of this FullAudited entity and closes the
        // latest snapshot at that moment.
        await RunwaySnapshotManager.UnAnchorLatestSnapshotAsync(id, runway.DeletionTime!.Value).ConfigureAwait(false);
    }

    public async Task DeleteAllExceptGivenIdsAsync(Guid airportId, IEnumerable<Guid> runwayIds)
    {
        // Selects the runways of this airport whose IDs are not in runwayIds. An empty runwayIds
        // therefore selects every runway of the airport.
        var query = (await RunwayRepository.GetQueryableAsync().ConfigureAwait(false))
            .Where(e => e.AirportId == airportId && !runwayIds.Contains(e.Id));

        var runways = await AsyncExecuter.ToListAsync(query).ConfigureAwait(false);
        if (runways.Any())
        {
            foreach (var runway in runways)
            {
                // Snapshots are ensured for every runway before the bulk delete. Unanchoring must
                // wait until after it, because only then is each DeletionTime set.
                await RunwaySnapshotManager.GetOrAddAsync(runway.Id).ConfigureAwait(false);
            }

            await RunwayRepository.DeleteManyAsync(runways).ConfigureAwait(false);

            foreach (var runway in runways)
            {
                await RunwaySnapshotManager.UnAnchorLatestSnapshotAsync(runway.Id, runway.DeletionTime!.Value).ConfigureAwait(false);
            }
        }
    }

    public async Task<List<Caching.RunwayCacheItem>> GetRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime = null)
    {
        // First finds the airport snapshot by ICAO identifier at retrieveTime, then lists that
        // airport's runway snapshots at the same time, so both reads are for one moment.
        var airport = await AirportSnapshotManager.GetOrAddAsync(x => x.IcaoIdentifier == airportIcaoIdentifier, retrieveTime).ConfigureAwait(false);

        return await RunwaySnapshotManager.GetListAsync(x => x.AirportId == airport.Id, retrieveTime).ConfigureAwait(false);
    }

    public Task<List<Caching.RunwayCacheItem>> GetRunwaysAsync(Guid airportId, DateTime? retrieveTime = null)
    {
        return RunwaySnapshotManager.GetListAsync(x => x.AirportId == airportId, retrieveTime);
    }

    /// <summary>
    /// Checks AnyAsync first because taking the maximum of an empty set of non-nullable ints
    /// throws, so an empty table yields 0 instead.
    /// </summary>
    private async Task<int> GetMaxRunwayCodeAsync()
    {
        var exists = await RunwayRepository.AnyAsync().ConfigureAwait(false);
        if (!exists)
        {
            return 0;
        }

        return await RunwayRepository.MaxAsync(x => x.RunwayCode).ConfigureAwait(false);
    }
}
