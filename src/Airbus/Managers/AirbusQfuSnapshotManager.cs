/*
 * Supplies the Airbus QFU mappings for the shared snapshot logic in
 * AnchorEntitySnapshotManagerBase. It turns a live AirbusQfu into a new AirbusQfuSnapshot, and
 * turns either of them into the AirbusQfuCacheItem that readers receive. Both cache mappings go
 * through the domain module's object mapper, while the snapshot is built by hand with its full
 * constructor.
 */
using System;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Services;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.EntitySnapshot;
using IxbeRio.EntitySnapshot.Caching;
using IxbeRio.EntitySnapshot.Manager;

namespace IxbeRio.AirportManagement.Airbus.Managers
{
    public class AirbusQfuSnapshotManager : AnchorEntitySnapshotManagerBase<AirbusQfu, Guid, AirbusQfuSnapshot, Guid, AirbusQfuCacheItem>, IAirbusQfuSnapshotManager
    {
        /// <summary>
        /// Resolved through LazyServiceProvider on access instead of being injected through a
        /// constructor. It is typed on AirportManagementDomainModule so that module's configured
        /// mappings apply.
        /// </summary>
        protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

        /// <summary>
        /// Both overloads produce the same result type, so cached data has one shape whether it
        /// came from the live entity or a stored snapshot.
        /// </summary>
        protected override AirbusQfuCacheItem MapToCacheItem(AirbusQfu entity)
        {
            return ObjectMapper.Map<AirbusQfu, AirbusQfuCacheItem>(entity);
        }

        protected override AirbusQfuCacheItem MapToCacheItem(AirbusQfuSnapshot snapshot)
        {
            return ObjectMapper.Map<AirbusQfuSnapshot, AirbusQfuCacheItem>(snapshot);
        }

        /// <summary>
        /// GuidGenerator gives the snapshot its own new id, and entity.Id fills the airbusQfuId
        /// slot so the copy points back to its source. Arguments follow the constructor's
        /// positional order, with gaSpeedOptimizationFlag ahead of goAroundMethod. QfuCode has no
        /// constructor parameter, so the initializer sets it. TenantId, AnchorTime, UnAnchorTime
        /// and ModifierId are not set here.
        /// </summary>
        protected override AirbusQfuSnapshot MapToSnapshot(AirbusQfu entity)
        {
            return new AirbusQfuSnapshot(
                GuidGenerator.Create(),
                entity.QfuId,
                entity.RunwayId,
                entity.AirportId,
                entity.Id,
                entity.V2MinType,
                entity.V2MaxType,
                entity.EnableAecgComputation,
                entity.GaSpeedOptimizationFlag,
                entity.GoAroundMethod,
                entity.V2MinValue,
                entity.V2MaxValue,
                entity.MinEoAccHeightInFeet,
                entity.TransitionAltitudeInFeet,
                entity.ThrustReductionHeightInFeet,
                entity.AccHeightInFeet,
                entity.InitialClimbSpeedInKt,
                entity.SpeedLimitAltitudeInFeet,
                entity.FinalClimbSpeedInKt,
                entity.IlsGlideSlopeInDegrees,
                entity.GaGradientInPercent,
                entity.DeltaHeightInFeet,
                entity.TargetAltitudeInFeet,
                entity.DecisionAltitudeInFeet,
                entity.MinGaAccHeightInFeet,
                entity.MaxGaKvSpeedRatio,
                entity.MaxGaDistanceInMeters) { QfuCode = entity.QfuCode };
        }
    }
}
