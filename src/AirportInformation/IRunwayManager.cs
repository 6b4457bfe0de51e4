/*
 * Defines the transient domain service for Runway entities: create, update and delete, a bulk
 * delete scoped to an airport, and cached runway lookups.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IRunwayManager : IDomainService, ITransientDependency
{
    /// <summary>
    /// The airport id and runway identification are set only here; UpdateAsync cannot change them.
    /// </summary>
    Task<Runway> CreateAsync(

        Guid airportId,
        string runwayIdentification,
        int widthInMeters,
        int lengthInMeters,
        string strength,
        short magneticBearing,

        RunwayPavement runwayPavement,

        double? stabilizedShoulderInMeters = null
        );

    Task<Runway> UpdateAsync(
        Guid id,
        int widthInMeters,
        int lengthInMeters,
        string strength,
        short magneticBearing,

        RunwayPavement runwayPavement,

        double? stabilizedShoulderInMeters = null);

    Task DeleteAsync(Guid id);

    /// <summary>
    /// Scoped by airport id; the sequence lists the runway ids that the method name marks as the
    /// ones to keep.
    /// </summary>
    Task DeleteAllExceptGivenIdsAsync(Guid airportId, IEnumerable<Guid> runwayIds);

    #region Cached Query
    /// <summary>
    /// Two overloads return the same cache items, one keyed by ICAO identifier and the other by
    /// airport id.
    /// </summary>
    Task<List<RunwayCacheItem>> GetRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime = null);

    Task<List<RunwayCacheItem>> GetRunwaysAsync(Guid airportId, DateTime? retrieveTime = null);
    #endregion
}
