/*
 * Stores Airbus performance settings for one runway direction as an audited, tenant-scoped
 * aggregate. It links to an airport, a runway and a QFU record, and holds two V2 bounds, each
 * given as a type plus an optional value. It also holds a set of optional heights, speeds, angles
 * and go-around limits. Values are only stored: nothing here checks ranges or consistency between
 * them. Neither constructor sets TenantId, so it stays null unless set afterwards.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.Airbus;

/// <summary>
/// The ABP base class supplies creation, modification and soft-deletion audit fields, and
/// IMultiTenant requires the TenantId property below.
/// </summary>
public class AirbusQfu : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    /// <summary>
    /// Under ABP multi-tenancy, null means the row belongs to the host rather than to a tenant.
    /// </summary>
    public virtual Guid? TenantId { get; set; }

    public virtual int QfuCode { get; set; }
    /// <summary>
    /// Each V2 bound pairs a required type with a nullable value, so a type can be stored with no
    /// number beside it.
    /// </summary>
    public virtual V2Type V2MinType { get; set; }
    public virtual double? V2MinValue { get; set; }
    public virtual V2Type V2MaxType { get; set; }
    public virtual double? V2MaxValue { get; set; }
    public virtual double? MinEoAccHeightInFeet { get; set; }
    public virtual double? TransitionAltitudeInFeet { get; set; }
    /// <summary>
    /// The two flags are non-nullable and must be passed to the constructor, unlike the nullable
    /// settings around them.
    /// </summary>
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
    /// AirportId may be null, while RunwayId and QfuId are non-nullable and always take whatever
    /// Guid the constructor is given.
    /// </summary>
    public Guid? AirportId { get; set; }

    public Guid RunwayId { get; set; }

    public Guid QfuId { get; set; }

    /// <summary>
    /// Leaves every property at its default: Guid.Empty ids, null optional values, false flags and
    /// zero-valued enums.
    /// </summary>
    public AirbusQfu()
    {
    }

    /// <summary>
    /// Ids, the QFU code, both V2 types and both flags are required; every other setting defaults
    /// to null. Each argument is copied straight to its property without validation.
    /// </summary>
    public AirbusQfu(
        Guid id,
        Guid? airportId,
        Guid runwayId,
        Guid qfuId,
        int qfuCode,
        V2Type v2MinType,
        V2Type v2MaxType,
        bool enableAecgComputation,
        bool gaSpeedOptimizationFlag,
        GoAroundMethod? goAroundMethod = null, 
        double? v2MinValue = null, 
        double? v2MaxValue = null, 
        double? minEoAccHeightInFeet = null, 
        double? transitionAltitudeInFeet = null, 
        double? thrustReductionHeightInFeet = null, 
        double? accHeightInFeet = null, 
        double? initialClimbSpeedInKt = null, 
        double? speedLimitAltitudeInFeet = null, 
        double? finalClimbSpeedInKt = null, 
        double? ilsGlideSlopeInDegrees = null, 
        double? gaGradientInPercent = null, 
        double? deltaHeightInFeet = null, 
        double? targetAltitudeInFeet = null, 
        double? decisionAltitudeInFeet = null, 
        double? minGaAccHeightInFeet = null,
        double? maxGaKvSpeedRatio = null, 
        double? maxGaDistanceInMeters = null)
    {
        Id = id;
        QfuCode = qfuCode;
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
    }
}
