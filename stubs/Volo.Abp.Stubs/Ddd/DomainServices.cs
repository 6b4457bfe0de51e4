// Stand-in for the ABP package Volo.Abp.Ddd.Domain (domain services and its module), which NuGet
// does not serve here. Own code written from the module's callers.
using Volo.Abp.Caching;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;
using Volo.Abp.Linq;
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain.Services
{
    public interface IDomainService : ITransientDependency
    {
    }

    /// <summary>
    /// LazyServiceProvider is set by property injection when the service is resolved.
    /// </summary>
    public abstract class DomainService : IDomainService
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

        protected IGuidGenerator GuidGenerator => LazyServiceProvider.LazyGetService<IGuidGenerator>(SimpleGuidGenerator.Instance);

        protected IAsyncQueryableExecuter AsyncExecuter => LazyServiceProvider.LazyGetRequiredService<IAsyncQueryableExecuter>();
    }
}

namespace Volo.Abp.Domain
{
    [DependsOn(typeof(AbpDataModule), typeof(AbpGuidsModule), typeof(AbpCachingModule))]
    public class AbpDddDomainModule : AbpModule
    {
    }
}
