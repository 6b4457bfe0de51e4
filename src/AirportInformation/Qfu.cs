/*
 * Holds one QFU record of a runway as an audited, tenant-scoped aggregate: codes and identifiers,
 * bearing, declared distances, elevations, slope, threshold position and surfaces, linked to a
 * runway and optionally an airport. The full constructor checks identifier lengths and the bearing
 * range, then copies every argument into the matching property, while the parameterless one sets
 * nothing. All properties have public setters, so these checks cover only values passed through
 * the constructor.
 */
using JetBrains.Annotations;
using System;
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class Qfu : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        /// <summary>
        /// Neither constructor sets this; it keeps whatever value is assigned later.
        /// </summary>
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
        /// <summary>
        /// LDA, takeoff shift, threshold coordinates, entry angle and the three surfaces are
        /// nullable, and the constructor leaves them null when they are omitted.
        /// </summary>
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
        public Guid RunwayId { get; set; }
        public Guid? AirportId { get; set; }

        /// <summary>
        /// Leaves every property at its default, including a null RunwayIdentifier, because none of
        /// the constructor checks run here.
        /// </summary>
        public Qfu()
        {
        }

        public Qfu(
            Guid id,
            Guid runwayId,
            Guid? airportId,
            int qfuCode,
            int runwayCode,
            [NotNull] string runwayIdentifier,
            short magneticBearing,
            string ident,
            QfuType qfuType,
            int toraInMeters,
            int asdaInMeters,
            int todaInMeters,
            double runwayEndElevationInFeet,
            double thresholdElevationInFeet,
            double slopeInPercent,
            int? ldaInMeters = default,
            double? thresholdLatitude = default,
            double? thresholdLongitude = default,
            int? takeoffShiftInMeters = default,
            EntryAngle? entryAngle = default,
            RunwaySurface? takeoffRunwaySurface = default,
            RunwaySurface? stopwayRunwaySurface = default,
            RunwaySurface? landingRunwaySurface = default
        ) : base(id)
        {
            Check.NotNull(runwayIdentifier, nameof(runwayIdentifier));
            // Limits the runway identifier to at most 3 characters after the previous line rejects
            // null; ident may be null and is only capped at 10 characters.
            Check.Length(runwayIdentifier, nameof(runwayIdentifier), 3);
            Check.Length(ident, nameof(ident), 10);
            // Both bounds are inclusive, so 0 and 360 are accepted, while -1 or 361 throws
            // ArgumentOutOfRangeException carrying the rejected value.
            if (magneticBearing < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(magneticBearing), magneticBearing, "The value of 'magneticBearing' cannot be lower than 0");
            }
            if (magneticBearing > 360)
            {
                throw new ArgumentOutOfRangeException(nameof(magneticBearing), magneticBearing, "The value of 'magneticBearing' cannot be greater than 360");
            }

            QfuCode = qfuCode;
            RunwayCode = runwayCode;
            RunwayIdentifier = runwayIdentifier;
            MagneticBearing = magneticBearing;
            Ident = ident;
            QfuType = qfuType;
            ToraInMeters = toraInMeters;
            AsdaInMeters = asdaInMeters;
            TodaInMeters = todaInMeters;
            LdaInMeters = ldaInMeters;
            RunwayEndElevationInFeet = runwayEndElevationInFeet;
            ThresholdElevationInFeet = thresholdElevationInFeet;
            SlopeInPercent = slopeInPercent;
            ThresholdLatitude = thresholdLatitude;
            ThresholdLongitude = thresholdLongitude;
            TakeoffShiftInMeters = takeoffShiftInMeters;
            EntryAngle = entryAngle;
            TakeoffRunwaySurface = takeoffRunwaySurface;
            StopwayRunwaySurface = stopwayRunwaySurface;
            LandingRunwaySurface = landingRunwaySurface;
            // RunwayId is required, but AirportId may stay null.
            RunwayId = runwayId;
            AirportId = airportId;
        }
    }
}
