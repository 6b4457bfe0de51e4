/*
 * Declares data access for Qfu records over the ABP generic repository: a navigation-property
 * lookup by id, a filtered, sorted and paged list, a matching count, and a manufacturer list for
 * each runway.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuRepository : IRepository<Qfu, Guid>
{
    Task<QfuWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The filters can target the runway by id or by identifier, and the airport by id.
    /// </summary>
    Task<List<QfuWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        string? runwayIdentifier = null,
        string? ident = null,
        QfuType? qfuType = null,
        EntryAngle? entryAngle = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Needs a runway id and takes no filter, sorting or paging arguments.
    /// </summary>
    Task<List<ManufacturerQfuNavigationProperties>> GetManufacturerQfuListAsync(
            Guid runwayId,
            CancellationToken cancellationToken = default);

    /// <summary>
    /// Uses the same filters as the list, so both can be called with one set of arguments.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        string? runwayIdentifier = null,
        string? ident = null,
        QfuType? qfuType = null,
        EntryAngle? entryAngle = null,
        Guid? runwayId = null,
        Guid? airportId = null,
        CancellationToken cancellationToken = default);
}
