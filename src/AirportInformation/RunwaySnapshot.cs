/*
 * Holds a point-in-time copy of a runway's fields together with RunwayId, which links it to the
 * live runway, and with AnchorTime and UnAnchorTime, which bound the period the copy covers. The
 * constructor checks only that the identification is not null and the text lengths; it does not
 * enforce the width, length or bearing ranges that Runway does. AnchorTime, UnAnchorTime,
 * ModifierId and TenantId are left at their defaults for the caller to set.
 */
using System;
using IxbeRio.EntitySnapshot.Anchoring;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class RunwaySnapshot : Entity<Guid>, IMultiTenant, IEntitySnapshot
{
    public virtual Guid? TenantId { get; set; }

    public virtual string RunwayIdentification { get; set; }

    public virtual int WidthInMeters { get; set; }

    public virtual int LengthInMeters { get; set; }

    public virtual string Strength { get; set; }

    public virtual double? StabilizedShoulderInMeters { get; set; }

    public virtual short MagneticBearing { get; set; }

    public virtual RunwayPavement RunwayPavement { get; set; }

    public virtual int RunwayCode { get; set; }

    public virtual int AirportCode { get; set; }

    public virtual DateTime AnchorTime { get; set; }

    public virtual DateTime? UnAnchorTime { get; set; }

    public virtual Guid? ModifierId { get; set; }

    public virtual Guid AirportId { get; set; }

    /// <summary>
    /// Non-nullable, unlike the QFU snapshot's key, so every runway snapshot must point to a
    /// runway.
    /// </summary>
    [AnchorEntityForeignKey]
    public virtual Guid RunwayId { get; set; }

    /// <summary>
    /// Builds an empty instance with no checks.
    /// </summary>
    public RunwaySnapshot()
    {
    }

    public RunwaySnapshot(Guid id, Guid runwayId, Guid airportId, string runwayIdentification, int widthInMeters, int lengthInMeters, string strength, short magneticBearing, RunwayPavement runwayPavement, int runwayCode, int airportCode, double? stabilizedShoulderInMeters = null) : base(id)
    {
        Check.NotNull(runwayIdentification, nameof(runwayIdentification));
        Check.Length(runwayIdentification, nameof(runwayIdentification), RunwayConst.RunwayIdentificationMaxLength);
        // Strength may be null; only its length is capped.
        Check.Length(strength, nameof(strength), RunwayConst.StrengthMaxLength);

        RunwayIdentification = runwayIdentification;
        WidthInMeters = widthInMeters;
        LengthInMeters = lengthInMeters;
        Strength = strength;
        MagneticBearing = magneticBearing;
        RunwayPavement = runwayPavement;
        RunwayCode = runwayCode;
        AirportCode = airportCode;
        StabilizedShoulderInMeters = stabilizedShoulderInMeters;
        AirportId = airportId;
        RunwayId = runwayId;
    }
}
