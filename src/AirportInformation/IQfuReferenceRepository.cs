/*
 * Declares data access for QfuReference records over the ABP generic repository: a filtered,
 * sorted and paged list of plain entities and a matching count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation;

public interface IQfuReferenceRepository : IRepository<QfuReference, Guid>
{
    /// <summary>
    /// qfuRefCodeMin and qfuRefCodeMax bound the code as a range, and either bound may be left
    /// null.
    /// </summary>
    Task<List<QfuReference>> GetListAsync(
        string? filterText = null,
        int? qfuRefCodeMin = null,
        int? qfuRefCodeMax = null,
        string? designation = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        int? qfuRefCodeMin = null,
        int? qfuRefCodeMax = null,
        string? designation = null,
        CancellationToken cancellationToken = default);
}
