/*
 * Declares data access for AuthorizedAirport records over the ABP generic repository: a
 * navigation-property lookup, a filtered, sorted and paged list, and a matching count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.OperatingNorms;

public interface IAuthorizedAirportRepository : IRepository<AuthorizedAirport, Guid>
{
    Task<AuthorizedAirportWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Filters by AuthorizedAirportType, by whether aircraft types are specified, by airport id and
    /// by aircraft type id; each filter defaults to null.
    /// </summary>
    Task<List<AuthorizedAirportWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        AuthorizedAirportType? authorizedAirportType = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the list filters in the same order, without sorting or paging.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        AuthorizedAirportType? authorizedAirportType = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        CancellationToken cancellationToken = default);
}
