/*
 * Holds one point-in-time copy of an Airbus QFU's speed, height and go-around settings, stored as
 * its own multi-tenant entity with its own id. AirbusQfuSnapshotManager fills it from a live
 * AirbusQfu through the full constructor. It puts the live entity's id into AirbusQfuId, the
 * property marked as the anchor foreign key, and sets QfuCode separately. Neither constructor sets
 * the tenant, anchor, un-anchor or modifier properties, so they keep their defaults.
 */
using System;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using IxbeRio.AirportManagement;
using IxbeRio.EntitySnapshot.Anchoring;

namespace IxbeRio.AirportManagement.Airbus
{
    public class AirbusQfuSnapshot : Entity<Guid>, IMultiTenant, IEntitySnapshot, IHasAnchorTime, IHasUnAnchorTime, IHasModifierId
    {
        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned. ABP uses TenantId on
        /// IMultiTenant entities to scope data to a tenant.
        /// </summary>
        public virtual Guid? TenantId { get; set; }

        /// <summary>
        /// No constructor parameter covers this. MapToSnapshot copies it through an object
        /// initializer after construction, so any new creation path must set it the same way or it
        /// stays 0.
        /// </summary>
        public virtual int QfuCode { get; set; }

        public virtual V2Type V2MinType { get; set; }

        public virtual double? V2MinValue { get; set; }

        public virtual V2Type V2MaxType { get; set; }

        public virtual double? V2MaxValue { get; set; }

        public virtual double? MinEoAccHeightInFeet { get; set; }

        public virtual double? TransitionAltitudeInFeet { get; set; }

        public virtual bool EnableAecgComputation { get; set; }

        public virtual double? ThrustReductionHeightInFeet { get; set; }

        public virtual double? AccHeightInFeet { get; set; }

        public virtual double? InitialClimbSpeedInKt { get; set; }

        public virtual double? SpeedLimitAltitudeInFeet { get; set; }

        public virtual double? FinalClimbSpeedInKt { get; set; }

        public virtual double? IlsGlideSlopeInDegrees { get; set; }

        public virtual GoAroundMethod? GoAroundMethod { get; set; }

        public virtual double? GaGradientInPercent { get; set; }

        public virtual double? DeltaHeightInFeet { get; set; }

        public virtual double? TargetAltitudeInFeet { get; set; }

        public virtual double? DecisionAltitudeInFeet { get; set; }

        public virtual double? MinGaAccHeightInFeet { get; set; }

        public virtual bool GaSpeedOptimizationFlag { get; set; }

        public virtual double? MaxGaKvSpeedRatio { get; set; }

        public virtual double? MaxGaDistanceInMeters { get; set; }

        /// <summary>
        /// Both constructors leave this at default(DateTime), that is DateTime.MinValue. Unlike
        /// UnAnchorTime it can never be null.
        /// </summary>
        public virtual DateTime AnchorTime { get; set; }

        /// <summary>
        /// Stays null unless assigned, because no constructor sets it.
        /// </summary>
        public virtual DateTime? UnAnchorTime { get; set; }

        public virtual Guid? ModifierId { get; set; }

        public virtual Guid? AirportId { get; set; }

        /// <summary>
        /// RunwayId is a non-nullable Guid while AirportId may be null, so a runway id is required
        /// by type but an airport id is not.
        /// </summary>
        public virtual Guid RunwayId { get; set; }

        public virtual Guid QfuId { get; set; }

        /// <summary>
        /// This is the id of the live AirbusQfu the copy was taken from, separate from the
        /// snapshot's own Id. MapToSnapshot passes entity.Id here and a freshly generated Guid as
        /// id.
        /// </summary>
        [AnchorEntityForeignKey]
        public virtual Guid AirbusQfuId { get; set; }

        /// <summary>
        /// Builds an instance with every property at its default, for code that creates the object
        /// first and sets properties afterwards.
        /// </summary>
        public AirbusQfuSnapshot()
        {
        }

        /// <summary>
        /// The positional order here differs from IAirbusQfuManager.CreateAsync, because
        /// gaSpeedOptimizationFlag comes before goAroundMethod. Most optional parameters are
        /// double?, so a positional caller that gets the order wrong still compiles and silently
        /// swaps values. TenantId, QfuCode, AnchorTime, UnAnchorTime and ModifierId are not
        /// parameters.
        /// </summary>
        public AirbusQfuSnapshot(Guid id, Guid qfuId, Guid runwayId, Guid? airportId, Guid airbusQfuId, V2Type v2MinType, V2Type v2MaxType, bool enableAecgComputation, bool gaSpeedOptimizationFlag, GoAroundMethod? goAroundMethod = null, double? v2MinValue = null, double? v2MaxValue = null, double? minEoAccHeightInFeet = null, double? transitionAltitudeInFeet = null, double? thrustReductionHeightInFeet = null, double? accHeightInFeet = null, double? initialClimbSpeedInKt = null, double? speedLimitAltitudeInFeet = null, double? finalClimbSpeedInKt = null, double? ilsGlideSlopeInDegrees = null, double? gaGradientInPercent = null, double? deltaHeightInFeet = null, double? targetAltitudeInFeet = null, double? decisionAltitudeInFeet = null, double? minGaAccHeightInFeet = null, double? maxGaKvSpeedRatio = null, double? maxGaDistanceInMeters = null) : base(id)
        {
            V2MinType = v2MinType;
            V2MaxType = v2MaxType;
            EnableAecgComputation = enableAecgComputation;
            GoAroundMethod = goAroundMethod;
            GaSpeedOptimizationFlag = gaSpeedOptimizationFlag;
            V2MinValue = v2MinValue;
            V2MaxValue = v2MaxValue;
            MinEoAccHeightInFeet = minEoAccHeightInFeet;
            TransitionAltitudeInFeet = transitionAltitudeInFeet;
            ThrustReductionHeightInFeet = thrustReductionHeightInFeet;
            AccHeightInFeet = accHeightInFeet;
            InitialClimbSpeedInKt = initialClimbSpeedInKt;
            SpeedLimitAltitudeInFeet = speedLimitAltitudeInFeet;
            FinalClimbSpeedInKt = finalClimbSpeedInKt;
            IlsGlideSlopeInDegrees = ilsGlideSlopeInDegrees;
            GaGradientInPercent = gaGradientInPercent;
            DeltaHeightInFeet = deltaHeightInFeet;
            TargetAltitudeInFeet = targetAltitudeInFeet;
            DecisionAltitudeInFeet = decisionAltitudeInFeet;
            MinGaAccHeightInFeet = minGaAccHeightInFeet;
            MaxGaKvSpeedRatio = maxGaKvSpeedRatio;
            MaxGaDistanceInMeters = maxGaDistanceInMeters;
            AirportId = airportId;
            RunwayId = runwayId;
            QfuId = qfuId;
            AirbusQfuId = airbusQfuId;
        }
    }
}
