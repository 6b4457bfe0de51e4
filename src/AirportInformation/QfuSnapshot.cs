/*
 * Holds a point-in-time copy of a QFU's runway-end data: its distances (TORA, ASDA, TODA, LDA),
 * its elevations, slope, threshold position and surfaces, plus the IDs of its QFU, runway and
 * airport. AnchorTime and UnAnchorTime give the period a copy covers, and QfuId links it to the
 * live QFU. The full constructor copies its arguments one for one and checks only the two strings.
 * AnchorTime, UnAnchorTime, ModifierId and TenantId are left at their defaults, so whoever stores
 * the snapshot must set them.
 */
using System;
using IxbeRio.EntitySnapshot.Anchoring;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuSnapshot : Entity<Guid>, IMultiTenant, IEntitySnapshot
{
    public virtual Guid? TenantId { get; set; }

    public virtual int QfuCode { get; set; }

    public virtual int RunwayCode { get; set; }

    public virtual string RunwayIdentifier { get; set; }

    public virtual short MagneticBearing { get; set; }

    public virtual string Ident { get; set; }

    public virtual QfuType QfuType { get; set; }

    public virtual int ToraInMeters { get; set; }

    public virtual int AsdaInMeters { get; set; }

    public virtual int TodaInMeters { get; set; }

    public virtual int? LdaInMeters { get; set; }

    public virtual int? TakeoffShiftInMeters { get; set; }

    public virtual double RunwayEndElevationInFeet { get; set; }

    public virtual double ThresholdElevationInFeet { get; set; }

    public virtual double SlopeInPercent { get; set; }

    public virtual double? ThresholdLatitude { get; set; }

    public virtual double? ThresholdLongitude { get; set; }

    public virtual EntryAngle? EntryAngle { get; set; }

    public virtual RunwaySurface? TakeoffRunwaySurface { get; set; }

    public virtual RunwaySurface? StopwayRunwaySurface { get; set; }

    public virtual RunwaySurface? LandingRunwaySurface { get; set; }

    public virtual Guid? AirportId { get; set; }


    /// <summary>
    /// Marks the key that ties this snapshot to its live QFU. The constructor always fills it, even
    /// though the type allows null.
    /// </summary>
    [AnchorEntityForeignKey]
    public virtual Guid? QfuId { get; set; }

    public virtual Guid RunwayId { get; set; }

    public virtual DateTime AnchorTime { get; set ; }

    public virtual DateTime? UnAnchorTime { get; set ; }

    public virtual Guid? ModifierId { get; set; }
    
    /// <summary>
    /// Builds an empty instance and runs none of the checks below, so the length rules hold only
    /// for objects made through the full constructor.
    /// </summary>
    public QfuSnapshot()
    {
    }

    public QfuSnapshot(Guid id, Guid qfuId, Guid runwayId, Guid? airportId, int qfuCode, int runwayCode, string runwayIdentifier, QfuType qfuType, string ident, short magneticBearing, int toraInMeters, int asdaInMeters, int todaInMeters, double runwayEndElevationInFeet, double thresholdElevationInFeet, double slopeInPercent, int? ldaInMeters = null, double? thresholdLatitude = null, double? thresholdLongitude = null, int? takeoffShiftInMeters = null, EntryAngle? entryAngle = null, RunwaySurface? takeoffRunwaySurface = null, RunwaySurface? stopwayRunwaySurface = null, RunwaySurface? landingRunwaySurface = null) : base(id)
    {
        // Only runwayIdentifier must be non-null. Check.Length with no minimum only caps the
        // length, so a null ident passes, while a four-character runwayIdentifier throws.
        Check.NotNull(runwayIdentifier, nameof(runwayIdentifier));
        Check.Length(runwayIdentifier, nameof(runwayIdentifier), 3);
        Check.Length(ident, nameof(ident), 10);

        QfuCode = qfuCode;
        RunwayCode = runwayCode;
        RunwayIdentifier = runwayIdentifier;
        MagneticBearing = magneticBearing;
        QfuType = qfuType;
        Ident = ident;
        ToraInMeters = toraInMeters;
        AsdaInMeters = asdaInMeters;
        TodaInMeters = todaInMeters;
        LdaInMeters = ldaInMeters;
        RunwayEndElevationInFeet = runwayEndElevationInFeet;
        ThresholdElevationInFeet = thresholdElevationInFeet;
        SlopeInPercent = slopeInPercent;
        ThresholdLatitude = thresholdLatitude;
        ThresholdLongitude = thresholdLongitude;
        EntryAngle = entryAngle;
        TakeoffShiftInMeters = takeoffShiftInMeters;
        TakeoffRunwaySurface = takeoffRunwaySurface;
        StopwayRunwaySurface = stopwayRunwaySurface;
        LandingRunwaySurface = landingRunwaySurface;
        // No value is range-checked here, so a bearing or distance outside the bounds Runway
        // enforces is stored as given.
        RunwayId = runwayId;
        AirportId = airportId;
        QfuId = qfuId;
    }
}
