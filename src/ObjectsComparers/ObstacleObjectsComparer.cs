/*
 * Configures a comparer for Obstacle that ignores the identity, tenant and concurrency-stamp
 * fields, the audit and extra properties, and its airport, runway and QFU keys.
 */
using ObjectsComparer;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.ObjectsComparer;
using IxbeRio.ObjectsComparer.Extensions;
using IxbeRio.ObjectsComparer.Utilities;

namespace IxbeRio.AirportManagement.ObjectsComparers;

public class ObstacleObjectsComparer : ObjectsComparerBase<Obstacle>
{
    protected override Comparer<Obstacle> InitializeComparer()
    {
        return new Comparer<Obstacle>()
            .IgnoreFullAuditedObjectProperties()
            .IgnoreExtraProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.AirportId)
            .Ignore(x => x.RunwayId)
            .Ignore(x => x.QfuId)
            .AddComparerOverride(x => x.DistanceInMetersToEoT, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.LatDistanceInMeters, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.HeightInFeetToEoT, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321));
    }
}
