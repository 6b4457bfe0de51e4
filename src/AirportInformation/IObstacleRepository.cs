/*
 * Declares the QFU obstacle repository over ABP's IRepository. It adds a read by id with
 * navigation properties, a filtered and paged list of the same shape, and a count over the same
 * filters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public interface IObstacleRepository : IRepository<Obstacle, Guid>
    {
        Task<ObstacleWithNavigationProperties> GetWithNavigationPropertiesAsync(
            Guid id,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Can filter by QFU, runway, airport, aerodrome obstacle and obstacle type ids as well as
        /// free text. All filters default to null, with paging at skip 0 and take int.MaxValue.
        /// </summary>
        Task<List<ObstacleWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
            string filterText = null,
            Guid? qfuId = null,
            Guid? runwayId = null,
            Guid? airportId = null,
            Guid? aerodromeObstacleId = null,
            Guid? obstacleTypeId = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Mirrors the list's filters without sorting or paging, so it gives the total behind a
        /// page.
        /// </summary>
        Task<long> GetCountAsync(
            string filterText = null,
            Guid? qfuId = null,
            Guid? runwayId = null,
            Guid? airportId = null,
            Guid? aerodromeObstacleId = null,
            Guid? obstacleTypeId = null,
            CancellationToken cancellationToken = default);
    }
}
