/*
 * Gives the anchor-entity snapshot base its Runway mappings. Both the entity and a RunwaySnapshot
 * become RunwayCacheItem through the domain module's object mapper, and a new RunwaySnapshot is
 * built directly from the entity's fields under a fresh Guid.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation.Managers
{
    public class RunwaySnapshotsManager : AnchorEntityMultipleSnapshotsManagerBase<
            Runway,
            Guid,
            RunwaySnapshot,
            Guid,
            RunwayCacheItem,
            Guid>,
        IRunwaySnapshotsManager
    {
        protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

        protected override RunwayCacheItem MapToCacheItem(Runway entity) =>
            ObjectMapper.Map<Runway, RunwayCacheItem>(entity);

        /// <summary>
        /// Builds the cache item from the stored snapshot's values, not from the live Runway.
        /// </summary>
        protected override RunwayCacheItem MapToCacheItem(RunwaySnapshot snapshot) =>
            ObjectMapper.Map<RunwaySnapshot, RunwayCacheItem>(snapshot);

        /// <summary>
        /// entity.Id follows the new key and precedes AirportId. A swapped Guid pair would compile,
        /// so the order must track the constructor.
        /// </summary>
        protected override RunwaySnapshot MapToSnapshot(Runway entity) =>
            new RunwaySnapshot(GuidGenerator.Create(), entity.Id, entity.AirportId, entity.RunwayIdentification, entity.WidthInMeters, entity.LengthInMeters, entity.Strength, entity.MagneticBearing, entity.RunwayPavement, entity.RunwayCode, entity.AirportCode, entity.StabilizedShoulderInMeters);
    }
}
