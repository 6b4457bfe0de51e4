/*
 * Supplies the three mapping hooks that the anchor-entity snapshot base needs for AirbusQfu:
 * entity to cache item, stored snapshot to cache item, and entity to a new snapshot. Both cache
 * mappings go through the domain module's object mapper, while the snapshot is built by hand.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.EntitySnapshot;
using IxbeRio.EntitySnapshot.Manager;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using IxbeRio.AirportManagement;

namespace IxbeRio.AirportManagement.Airbus.Managers
{
    public class AirbusQfuSnapshotsManager : AnchorEntityMultipleSnapshotsManagerBase<
        AirbusQfu,
        Guid,
        AirbusQfuSnapshot,
        Guid,
        AirbusQfuCacheItem,
        Guid>, IAirbusQfuSnapshotsManager
    {

        /// <summary>
        /// Resolved through LazyServiceProvider when read rather than injected through the
        /// constructor; the required lookup fails if no mapper for this module is registered.
        /// </summary>
        protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

        protected override AirbusQfuCacheItem MapToCacheItem(AirbusQfu entity) =>
            ObjectMapper.Map<AirbusQfu, AirbusQfuCacheItem>(entity);
        
        protected override AirbusQfuCacheItem MapToCacheItem(AirbusQfuSnapshot snapshot) =>
            ObjectMapper.Map<AirbusQfuSnapshot, AirbusQfuCacheItem>(snapshot);

        /// <summary>
        /// Arguments are positional and several are Guids, so they must follow the constructor's
        /// order; here entity.Id comes fourth, after QfuId, RunwayId and AirportId. GuidGenerator
        /// gives each snapshot its own key.
        /// </summary>
        protected override AirbusQfuSnapshot MapToSnapshot(AirbusQfu entity) =>
            new AirbusQfuSnapshot(GuidGenerator.Create(), entity.QfuId, entity.RunwayId, entity.AirportId, entity.Id, entity.V2MinType, entity.V2MaxType, entity.EnableAecgComputation, entity.GaSpeedOptimizationFlag, entity.GoAroundMethod, entity.V2MinValue, entity.V2MaxValue, entity.MinEoAccHeightInFeet, entity.TransitionAltitudeInFeet, entity.ThrustReductionHeightInFeet, entity.AccHeightInFeet, entity.InitialClimbSpeedInKt, entity.SpeedLimitAltitudeInFeet, entity.FinalClimbSpeedInKt, entity.IlsGlideSlopeInDegrees, entity.GaGradientInPercent, entity.DeltaHeightInFeet, entity.TargetAltitudeInFeet, entity.DecisionAltitudeInFeet, entity.MinGaAccHeightInFeet, entity.MaxGaKvSpeedRatio, entity.MaxGaDistanceInMeters);
    }
}
