/*
 * Configures a comparer for Airport that leaves out the identity, tenant and concurrency-stamp
 * fields and whatever the audit and extra-property helpers exclude. Two airports therefore compare
 * only by their descriptive data.
 */
using ObjectsComparer;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.ObjectsComparer;
using IxbeRio.ObjectsComparer.Extensions;
using IxbeRio.ObjectsComparer.Utilities;

namespace IxbeRio.AirportManagement.ObjectsComparers;

public class AirportObjectsComparer : ObjectsComparerBase<Airport>
{
    protected override Comparer<Airport> InitializeComparer()
    {
        return new Comparer<Airport>()
            .IgnoreFullAuditedObjectProperties()
            .IgnoreExtraProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.ConcurrencyStamp)
            .AddComparerOverride(x => x.Latitude, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.Longitude, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.ElevationInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.MagneticVariation, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321));
    }
}
