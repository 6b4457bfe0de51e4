/*
 * Declares data access for QfuEosidSetting records over the ABP generic repository: a
 * navigation-property lookup, a filtered and paged list with a matching count, and a query that
 * returns Qfu entities for an airport and an aircraft type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuEosidSettingRepository : IRepository<QfuEosidSetting, Guid>
{
    Task<QfuEosidSettingWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Here aircraftTypeId comes before qfuId, the reverse of the available-limit repository, so
    /// positional arguments do not carry over between the two.
    /// </summary>
    Task<List<QfuEosidSettingWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        Guid? qfuId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? aircraftTypeId = null,
        Guid? qfuId = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both ids are required, and this method takes no cancellation token.
    /// </summary>
    Task<List<Qfu>> GetEosidQfusAsync(Guid airportId,
        Guid aircraftTypeId);
}
