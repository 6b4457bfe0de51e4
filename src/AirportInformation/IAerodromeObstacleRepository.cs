/*
 * Declares the aerodrome obstacle repository. Beyond ABP's standard IRepository operations, it
 * adds reads that return obstacles with their navigation properties, and a count over the same
 * filters for paged lists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public interface IAerodromeObstacleRepository : IRepository<AerodromeObstacle, Guid>
    {
        Task<AerodromeObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(
            Guid id,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Every filter defaults to null. Paging defaults to skip 0 and take int.MaxValue, so the
        /// page size never limits a call that omits paging.
        /// </summary>
        Task<List<AerodromeObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
            string filterText = null,
            bool? lighted = null,
            Guid? obstacleTypeId = null,
            Guid? airportId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same filters without sorting or paging. Called with matching filters, it gives
        /// the total behind one page of GetListWithNavigationPropertiesAsync.
        /// </summary>
        Task<long> GetCountAsync(
            string filterText = null,
            bool? lighted = null,
            Guid? obstacleTypeId = null,
            Guid? airportId = null,
            CancellationToken cancellationToken = default);
    }
}
