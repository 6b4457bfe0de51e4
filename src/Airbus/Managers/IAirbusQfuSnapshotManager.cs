/*
 * Fixes the generic snapshot manager contract to AirbusQfu entities, Guid keys and
 * AirbusQfuCacheItem results.
 */
using System;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.EntitySnapshot.Manager;

namespace IxbeRio.AirportManagement.Airbus.Managers;

public interface IAirbusQfuSnapshotManager : IAnchorEntitySnapshotManager<AirbusQfu, Guid, AirbusQfuCacheItem>
{
}
