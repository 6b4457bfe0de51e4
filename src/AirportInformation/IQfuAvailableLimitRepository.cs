/*
 * Declares the data-access contract for QfuAvailableLimit records on top of the ABP generic
 * repository, adding a lookup of one record with its navigation properties, a filtered, sorted and
 * paged list, and a matching count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;
public interface IQfuAvailableLimitRepository : IRepository<QfuAvailableLimit, Guid>
{
    Task<QfuAvailableLimitWithNavigationProperties> GetWithNavigationPropertiesAsync(
        Guid id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Each filter defaults to null, and maxResultCount defaults to int.MaxValue with skipCount at
    /// 0, so paging stays open unless the caller sets it.
    /// </summary>
    Task<List<QfuAvailableLimitWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null,
        RunwayAvailableStage? runwayAvailableStage = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? qfuId = null,
        Guid? aircraftTypeId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the list's filters in the same order but without sorting or paging, so one set of
    /// arguments can drive both a page and its total.
    /// </summary>
    Task<long> GetCountAsync(
        string? filterText = null,
        RunwayAvailableStage? runwayAvailableStage = null,
        bool? isEnabled = null,
        bool? specifyAircraftTypes = null,
        Guid? airportId = null,
        Guid? qfuId = null,
        Guid? aircraftTypeId = null,
        CancellationToken cancellationToken = default);
}
