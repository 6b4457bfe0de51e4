/*
 * Declares data access for Runway records over the ABP generic repository: a navigation-property
 * lookup, a filtered, sorted and paged list, and a matching count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IRunwayRepository : IRepository<Runway, Guid>
{
    Task<RunwayWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The filters default to null, and paging defaults to int.MaxValue results with a skip of 0.
    /// </summary>
    Task<List<RunwayWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? runwayIdentification = null,
        RunwayPavement? runwayPavement = null,
        Guid? airportId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Mirrors the list filters without sorting or paging.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? runwayIdentification = null,
        RunwayPavement? runwayPavement = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default);
}
