/*
 * Declares data access for FlightInformationRegion records over the ABP generic repository: a
 * filtered, sorted and paged list of plain entities and a count.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.Airspace;

public interface IFlightInformationRegionRepository : IRepository<FlightInformationRegion, Guid>
{
    /// <summary>
    /// The filters include the FirType, a name and a country id, and each one defaults to null.
    /// </summary>
    Task<List<FlightInformationRegion>> GetListAsync(
        string? filterText = null,
        string? icaoIdentifier = null,
        FirType? type = null,
        string? name = null,
        Guid? countryId = null,
        string? sorting = null,
        int maxResultCount = int.MaxValue,
        int skipCount = 0,
        CancellationToken cancellationToken = default);

    Task<long> GetCountAsync(
        string? filterText = null,
        string? icaoIdentifier = null,
        FirType? type = null,
        string? name = null,
        Guid? countryId = null,
        CancellationToken cancellationToken = default);
}
