// Stand-in for the ABP package Volo.Abp.MultiTenancy, which NuGet does not serve here. Own code
// written from the module's callers.
using System;

namespace Volo.Abp.MultiTenancy;

public interface IMultiTenant
{
    Guid? TenantId { get; }
}
