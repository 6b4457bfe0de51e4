/*
 * Configures a comparer for Qfu that drops the identity, tenant and concurrency-stamp fields, the
 * audit and extra properties, and the runway and airport keys. The result compares QFU records by
 * their own data.
 */
using ObjectsComparer;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.ObjectsComparer;
using IxbeRio.ObjectsComparer.Extensions;
using IxbeRio.ObjectsComparer.Utilities;

namespace IxbeRio.AirportManagement.ObjectsComparers;

public class QfuObjectsComparer : ObjectsComparerBase<Qfu>
{
    protected override Comparer<Qfu> InitializeComparer()
    {
        return new Comparer<Qfu>()
            .IgnoreFullAuditedObjectProperties()
            .IgnoreExtraProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.RunwayId)
            .Ignore(x => x.AirportId)
            .AddComparerOverride(x => x.RunwayEndElevationInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.ThresholdElevationInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.SlopeInPercent, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.ThresholdLatitude, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.ThresholdLongitude, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321));
    }
}
