/*
 * Defines how two AirbusQfu records are compared member by member. Audit members, extra
 * properties, identity and the keys to the parent QFU, runway and airport are ignored, so only the
 * operational values decide whether two records differ. Each listed value is compared through
 * ObjectUtility.IsEqual instead of the comparer's default member comparison.
 */
using ObjectsComparer;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.ObjectsComparer;
using IxbeRio.ObjectsComparer.Extensions;
using IxbeRio.ObjectsComparer.Utilities;

namespace IxbeRio.AirportManagement.ObjectsComparers
{
    public class AirbusQfuObjectsComparer : ObjectsComparerBase<AirbusQfu>
    {
        protected override Comparer<AirbusQfu> InitializeComparer()
        {
            return new Comparer<AirbusQfu>()
                .IgnoreFullAuditedObjectProperties()
                .IgnoreExtraProperties()
                .Ignore(x => x.Id)
                .Ignore(x => x.TenantId)
                .Ignore(x => x.ConcurrencyStamp)
                .Ignore(x => x.QfuId)
                .Ignore(x => x.RunwayId)
                .Ignore(x => x.AirportId)
                .AddComparerOverride(x => x.V2MaxValue, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.V2MinValue, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.MinEoAccHeightInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.TransitionAltitudeInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.ThrustReductionHeightInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.AccHeightInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.InitialClimbSpeedInKt, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.SpeedLimitAltitudeInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.FinalClimbSpeedInKt, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.IlsGlideSlopeInDegrees, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.GaGradientInPercent, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.DeltaHeightInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.TargetAltitudeInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.DecisionAltitudeInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.MinGaAccHeightInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.MaxGaKvSpeedRatio, (x, y, _) => ObjectUtility.IsEqual(x, y))
                .AddComparerOverride(x => x.MaxGaDistanceInMeters, (x, y, _) => ObjectUtility.IsEqual(x, y))
                ;
        }
    }
}
