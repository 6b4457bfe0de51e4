/*
 * Declares no members of its own; it names IAnchorEntitySnapshotManager closed over BombardierQfu,
 * Guid and BombardierQfuCacheItem.
 */
using System;
using IxbeRio.AirportManagement.Bombardier.Caching;
using IxbeRio.EntitySnapshot.Manager;

namespace IxbeRio.AirportManagement.Bombardier.Managers;

public interface IBombardierQfuSnapshotManager : IAnchorEntitySnapshotManager<BombardierQfu, Guid, BombardierQfuCacheItem>
{
}
