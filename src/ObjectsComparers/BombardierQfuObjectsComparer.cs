/*
 * Configures a comparer for BombardierQfu that excludes the identity, tenant and concurrency-stamp
 * fields, the audit and extra properties, and the keys linking it to other records.
 */
using ObjectsComparer;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.ObjectsComparer;
using IxbeRio.ObjectsComparer.Extensions;
using IxbeRio.ObjectsComparer.Utilities;

namespace IxbeRio.AirportManagement.ObjectsComparers;

public class BombardierQfuObjectsComparer : ObjectsComparerBase<BombardierQfu>
{
    protected override Comparer<BombardierQfu> InitializeComparer()
    {
        return new Comparer<BombardierQfu>()
            .IgnoreFullAuditedObjectProperties()
            .IgnoreExtraProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.QfuId)
            .Ignore(x => x.RunwayId)
            .Ignore(x => x.AirportId)
            .AddComparerOverride(x => x.GrossLevelOffHeightInFeet, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.ApproachClimbGrossGradientInPercent, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321))
            .AddComparerOverride(x => x.LandingClimbGrossGradientInPercent, (x, y, _) => ObjectUtility.IsEqual(x, y, 4.94e-321));
    }
}
