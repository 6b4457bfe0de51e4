/*
 * Declares the obstacle type repository over ABP's IRepository, adding a filtered, sorted and
 * paged list and a matching count.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public interface IObstacleTypeRepository : IRepository<ObstacleType, Guid>
    {
        /// <summary>
        /// Filters on free text, name and abbreviation, all defaulting to null. Paging defaults to
        /// skip 0 and take int.MaxValue.
        /// </summary>
        Task<List<ObstacleType>> GetListAsync(
            string filterText = null,
            string name = null,
            string abbreviation = null,
            string sorting = null,
            int maxResultCount = int.MaxValue,
            int skipCount = 0,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same three filters without sorting or paging, so its total matches a list call
        /// made with the same filters.
        /// </summary>
        Task<long> GetCountAsync(
            string filterText = null,
            string name = null,
            string abbreviation = null,
            CancellationToken cancellationToken = default);
    }
}
