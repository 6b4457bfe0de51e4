// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code: the module registers the EF Core async queryable executer; a DbContext module calls
// services.AddAbpDbContext<TDbContext>(...) and the host sets AbpDbContextOptions.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.Domain;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;

namespace Volo.Abp.EntityFrameworkCore;

[DependsOn(typeof(AbpDddDomainModule))]
public class AbpEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.Replace(ServiceDescriptor.Singleton<IAsyncQueryableExecuter, EfCoreAsyncQueryableExecuter>());
        context.Services.AddOptions<AbpDbContextOptions>();
        context.Services.AddOptions<AbpEntityOptions>();
    }
}
