/*
 * Maps Qfu entities and their stored QfuSnapshot rows to QfuCacheItem, and builds new snapshots,
 * for the anchor-entity snapshot base that drives these hooks. The object mapper handles both
 * cache conversions, and the snapshot constructor is called directly with each field copied.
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
    public class QfuSnapshotsManager :  AnchorEntityMultipleSnapshotsManagerBase<
        Qfu,
        Guid,
        QfuSnapshot,
        Guid,
        QfuCacheItem,
        Guid>,
        IQfuSnapshotsManager
    {
        /// <summary>
        /// Each read goes through LazyServiceProvider instead of a constructor-injected field.
        /// </summary>
        protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

        protected override QfuCacheItem MapToCacheItem(Qfu entity) =>
            ObjectMapper.Map<Qfu, QfuCacheItem>(entity);
        
        protected override QfuCacheItem MapToCacheItem(QfuSnapshot snapshot) =>
            ObjectMapper.Map<QfuSnapshot, QfuCacheItem>(snapshot);
        
        /// <summary>
        /// Copies 23 entity values plus a new GuidGenerator key, keeping entity.Id as a separate
        /// argument so the snapshot has its own key apart from the entity's. The positional order
        /// must match the constructor.
        /// </summary>
        protected override QfuSnapshot MapToSnapshot(Qfu entity) =>
            new QfuSnapshot(GuidGenerator.Create(), entity.Id, entity.RunwayId, entity.AirportId, entity.QfuCode, entity.RunwayCode, entity.RunwayIdentifier, entity.QfuType, entity.Ident, entity.MagneticBearing, entity.ToraInMeters, entity.AsdaInMeters, entity.TodaInMeters, entity.RunwayEndElevationInFeet, entity.ThresholdElevationInFeet, entity.SlopeInPercent, entity.LdaInMeters, entity.ThresholdLatitude, entity.ThresholdLongitude, entity.TakeoffShiftInMeters, entity.EntryAngle, entity.TakeoffRunwaySurface, entity.StopwayRunwaySurface, entity.LandingRunwaySurface);
    }
}
