/*
 * Declares the obstacle domain service, where an Obstacle belongs to one QFU and may refer to an
 * AerodromeObstacle. Besides create, update, delete and a cached read per QFU, it offers link,
 * unlink and link-back operations between QFU obstacles and aerodrome obstacles.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.AirportInformation.Caching;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public interface IObstacleManager : IDomainService
    {
        /// <summary>
        /// Position is given relative to EoT as distance, height and lateral distance, in the units
        /// the parameter names state. aerodromeObstacleId and obstacleTypeId may be null.
        /// </summary>
        Task<Obstacle> CreateAsync(
            Guid qfuId,
            Guid? aerodromeObstacleId,
            Guid? obstacleTypeId,
            double distanceInMetersToEoT,
            double heightInFeetToEoT,
            double latDistanceInMetersToEoT);

        /// <summary>
        /// Takes no QFU id or aerodrome obstacle id, so an update can't change either of them.
        /// </summary>
        Task<Obstacle> UpdateAsync(
            Guid id,
            Guid? obstacleTypeId,
            double distanceInMetersToEoT,
            double heightInFeetToEoT,
            double latDistanceInMetersToEoT);

        Task DeleteAsync(Guid id);

        Task<List<ObstacleCacheItem>> GetObstaclesAsync(
            Guid qfuId,
            DateTime? retrieveTime = null);

        /// <summary>
        /// Takes a QFU id and an aerodrome obstacle id and returns the resulting Obstacle.
        /// </summary>
        Task<Obstacle> LinkAsync(
            Guid qfuId,
            Guid aerodromeObstacleId);

        /// <summary>
        /// The two overloads differ in scope. This one takes one aerodrome obstacle and any number
        /// of QFU ids, the other takes only aerodrome obstacle ids, and both accept an empty array.
        /// </summary>
        Task UnlinkAsync(
            Guid aerodromeObstacleId,
            params Guid[] qfuIds);

        Task UnlinkAsync(params Guid[] aerodromeObstacleIds);

        /// <summary>
        /// The single form returns the AerodromeObstacle, while the array form returns nothing.
        /// Callers that need the results must use the single form.
        /// </summary>
        Task<AerodromeObstacle> LinkBackAsync(
            Guid obstacleId);

        Task LinkBackAsync(Guid[] obstacleIds);
    }
}
