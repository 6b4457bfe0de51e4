/*
 * Stores a point-in-time copy of a Bombardier QFU's values: level-off height flag and height,
 * approach and landing climb gradients, QFU code, and the airport, runway and QFU ids.
 * BombardierQfuId, marked with AnchorEntityForeignKey, holds the id of the live Bombardier QFU the
 * copy belongs to. The constructor leaves TenantId, QfuCode, AnchorTime, UnAnchorTime and
 * ModifierId for the caller to set.
 */
using System;
using IxbeRio.EntitySnapshot.Anchoring;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.Bombardier;

public class BombardierQfuSnapshot : Entity<Guid>, IMultiTenant, IEntitySnapshot, IHasAnchorTime, IHasUnAnchorTime, IHasModifierId
{
    public virtual 
        Guid? TenantId {get; set;}
    public virtual int QfuCode { get; set; }
    public virtual BombardierFixedGrossLevelOffHeightFlag? FixedGrossLevelOffHeightFlag { get; set; }
    public virtual double? GrossLevelOffHeightInFeet { get; set; }
    public virtual double? ApproachClimbGrossGradientInPercent { get; set; }
    public virtual double? LandingClimbGrossGradientInPercent { get; set; }
    public virtual DateTime AnchorTime { get; set; }
    public virtual DateTime? UnAnchorTime { get; set; }
    public virtual Guid? ModifierId { get; set; }
    public Guid? AirportId { get; set; }
    public Guid RunwayId { get; set; }
    public Guid QfuId { get; set; }

    [AnchorEntityForeignKey]
    public Guid BombardierQfuId { get; set; }

    public BombardierQfuSnapshot() { }
    /// <summary>
    /// The id parameters come in the order runway, airport, QFU, Bombardier QFU, which differs from
    /// the property order; positional callers must follow it.
    /// </summary>
    public BombardierQfuSnapshot(
        Guid id,
        Guid runwayId, Guid? airportId, Guid qfuId, Guid bombardierQfuId,
        BombardierFixedGrossLevelOffHeightFlag? fixedGrossLevelOffHeightFlag = null,
        double? grossLevelOffHeightInFeet = null,
        double? approachClimbGrossGradientInPercent = null,
        double? landingClimbGrossGradientInPercent = null
        )
        : base(id)
    {
        FixedGrossLevelOffHeightFlag = fixedGrossLevelOffHeightFlag;
        GrossLevelOffHeightInFeet = grossLevelOffHeightInFeet;
        ApproachClimbGrossGradientInPercent = approachClimbGrossGradientInPercent;
        LandingClimbGrossGradientInPercent = landingClimbGrossGradientInPercent;
        AirportId = airportId;
        RunwayId = runwayId;
        QfuId = qfuId;
        BombardierQfuId = bombardierQfuId;
    }
}
