/*
 * Declares no members of its own; it names IAnchorEntitySnapshotManager closed over Obstacle, Guid
 * and ObstacleCacheItem.
 */
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot.Manager;

namespace IxbeRio.AirportManagement.AirportInformation.Managers;

public interface IObstacleSnapshotManager : IAnchorEntitySnapshotManager<Obstacle, Guid, ObstacleCacheItem>
{
}
