/*
 * Configures a comparer for Runway that ignores the identity, tenant, concurrency-stamp and
 * airport key fields plus the audit and extra properties. Every remaining property uses the
 * comparer's default equality, with no overrides.
 */
using ObjectsComparer;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.ObjectsComparer;
using IxbeRio.ObjectsComparer.Extensions;

namespace IxbeRio.AirportManagement.ObjectsComparers;

public class RunwayObjectsComparer : ObjectsComparerBase<Runway>
{
    protected override Comparer<Runway> InitializeComparer()
    {
        return new Comparer<Runway>()
            .IgnoreFullAuditedObjectProperties()
            .IgnoreExtraProperties()
            .Ignore(x => x.Id)
            .Ignore(x => x.TenantId)
            .Ignore(x => x.ConcurrencyStamp)
            .Ignore(x => x.AirportId);
    }
}
