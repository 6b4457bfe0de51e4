// The maker's IxbeRio.EntitySnapshot library, written here from its callers in src/.
using Volo.Abp.Caching;
using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace IxbeRio.EntitySnapshot;

/// <summary>
/// Time-travel reads through entity snapshots; the managers themselves are registered by the
/// modules that derive them from AnchorEntitySnapshotManagerBase.
/// </summary>
[DependsOn(typeof(AbpDddDomainModule), typeof(AbpCachingModule))]
public class EntitySnapshotModule : AbpModule
{
}
