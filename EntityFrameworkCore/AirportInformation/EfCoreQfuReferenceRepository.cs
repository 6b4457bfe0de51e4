/*
 * Reads QFU references through EF Core with filtering, sorting by code and paging, and counts the
 * same filtered set; both public methods share ApplyFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace IxbeRio.AirportManagement.EntityFrameworkCore.AirportInformation;

public class EfCoreQfuReferenceRepository : EfCoreRepository<AirportManagementDbContext, QfuReference, Guid>, IQfuReferenceRepository
{
    /// <summary>
    /// Bare property name because the sorted rows are plain QfuReference entities; lowest code
    /// first by default.
    /// </summary>
    private const string DefaultSorting = nameof(QfuReference.QfuRefCode) + " asc";

    public EfCoreQfuReferenceRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    public virtual async Task<List<QfuReference>> GetListAsync(
        string? filterText = null, int? qfuRefCodeMin = null, int? qfuRefCodeMax = null, string? designation = null,
        string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, qfuRefCodeMin, qfuRefCodeMax, designation)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount)
            .ToListAsync(cancellationToken);
    }

    /// <summary>
    /// Takes the same filter arguments as GetListAsync, so its total matches the rows the list
    /// pages through.
    /// </summary>
    public virtual async Task<long> GetCountAsync(
        string? filterText = null, int? qfuRefCodeMin = null, int? qfuRefCodeMax = null, string? designation = null,
        CancellationToken cancellationToken = default)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, qfuRefCodeMin, qfuRefCodeMax, designation)
            .LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// filterText: the designation contains it; the code range is inclusive.
    /// </summary>
    private static IQueryable<QfuReference> ApplyFilter(
        IQueryable<QfuReference> query, string? filterText, int? qfuRefCodeMin, int? qfuRefCodeMax, string? designation)
    {
        // Both text arguments search the designation, and a null converted value leaves that
        // condition off.
        var text = filterText.ToUpperOrNull();
        var designationText = designation.ToUpperOrNull();
        // Conditions are ANDed: with filterText AB and designation C, a designation must contain
        // both. The code bounds are inclusive, so min 10 and max 20 keep codes 10 through 20, min
        // alone keeps 10 and up, and a min above the max leaves nothing.
        return query
            .WhereIf(text != null, e => e.Designation.ToUpper().Contains(text!))
            .WhereIf(qfuRefCodeMin.HasValue, e => e.QfuRefCode >= qfuRefCodeMin!.Value)
            .WhereIf(qfuRefCodeMax.HasValue, e => e.QfuRefCode <= qfuRefCodeMax!.Value)
            .WhereIf(designationText != null, e => e.Designation.ToUpper().Contains(designationText!));
    }
}
