/*
 * Defines a multi-tenant, fully audited runway that belongs to one airport through AirportId. The
 * full constructor checks the identification for null and the limits in RunwayConst for every text
 * and number field before it assigns any field, so a failed check leaves nothing half set. Each
 * property has a public setter, so later assignments skip these checks. RunwayManager works around
 * this by building a throwaway Runway from the new values before it changes a stored one.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class Runway : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string RunwayIdentification { get; set; }

    public virtual int WidthInMeters { get; set; }

    public virtual int LengthInMeters { get; set; }

    public virtual string Strength { get; set; }

    public virtual double? StabilizedShoulderInMeters { get; set; }

    public virtual short MagneticBearing { get; set; }

    public virtual RunwayPavement RunwayPavement { get; set; }

    /// <summary>
    /// A sequence number across all runways, not per airport. RunwayManager sets it to the current
    /// maximum plus one and keeps it unchanged on update.
    /// </summary>
    public virtual int RunwayCode { get; set; }

    /// <summary>
    /// Copied from the owning airport when the runway is created and not refreshed later.
    /// </summary>
    public virtual int AirportCode { get; set; }

    public Guid AirportId { get; set; }

    /// <summary>
    /// Creates an instance with no validation. None of the range rules hold for objects built this
    /// way.
    /// </summary>
    public Runway()
    {
    }

    public Runway(Guid id, Guid airportId, string runwayIdentification, int widthInMeters, int lengthInMeters, string strength, short magneticBearing, RunwayPavement runwayPavement, int runwayCode, int airportCode, double? stabilizedShoulderInMeters = null) : base(id)
    {
        Check.NotNull(runwayIdentification, nameof(runwayIdentification));
        // The identification must be non-null and no longer than RunwayIdentificationMaxLength.
        // The checks run in parameter order, so the first bad value is the one reported.
        Check.Length(runwayIdentification, nameof(runwayIdentification), RunwayConst.RunwayIdentificationMaxLength);

        // Width must lie within WidthInMetersMin..WidthInMetersMax inclusive. A value one below
        // the minimum throws ArgumentOutOfRangeException carrying the parameter name and the
        // rejected value.
        if (widthInMeters < RunwayConst.WidthInMetersMin)
        {
            throw new ArgumentOutOfRangeException(nameof(widthInMeters), widthInMeters, "The value of 'widthInMeters' cannot be lower than " + RunwayConst.WidthInMetersMin);
        }

        if (widthInMeters > RunwayConst.WidthInMetersMax)
        {
            throw new ArgumentOutOfRangeException(nameof(widthInMeters), widthInMeters, "The value of 'widthInMeters' cannot be greater than " + RunwayConst.WidthInMetersMax);
        }

        if (lengthInMeters < RunwayConst.LengthInMetersMin)
        {
            throw new ArgumentOutOfRangeException(nameof(lengthInMeters), lengthInMeters, "The value of 'lengthInMeters' cannot be lower than " + RunwayConst.LengthInMetersMin);
        }

        if (lengthInMeters > RunwayConst.LengthInMetersMax)
        {
            throw new ArgumentOutOfRangeException(nameof(lengthInMeters), lengthInMeters, "The value of 'lengthInMeters' cannot be greater than " + RunwayConst.LengthInMetersMax);
        }

        // Only the length of strength is capped, so a null strength is accepted.
        Check.Length(strength, nameof(strength), RunwayConst.StrengthMaxLength);

        // The bearing is a short bounded by MagneticBearingMin..MagneticBearingMax; there is no
        // wrap-around, so a value past the maximum is rejected, not reduced.
        if (magneticBearing < RunwayConst.MagneticBearingMin)
        {
            throw new ArgumentOutOfRangeException(nameof(magneticBearing), magneticBearing, "The value of 'magneticBearing' cannot be lower than " + RunwayConst.MagneticBearingMin);
        }

        if (magneticBearing > RunwayConst.MagneticBearingMax)
        {
            throw new ArgumentOutOfRangeException(nameof(magneticBearing), magneticBearing, "The value of 'magneticBearing' cannot be greater than " + RunwayConst.MagneticBearingMax);
        }

        RunwayIdentification = runwayIdentification;
        WidthInMeters = widthInMeters;
        LengthInMeters = lengthInMeters;
        Strength = strength;
        MagneticBearing = magneticBearing;
        RunwayCode = runwayCode;
        AirportCode = airportCode;
        // The shoulder width is optional and not range-checked.
        StabilizedShoulderInMeters = stabilizedShoulderInMeters;
        RunwayPavement = runwayPavement;
        AirportId = airportId;
    }
}
