// Stand-in for the ABP packages Volo.Abp.ObjectMapping and Volo.Abp.AutoMapper, which NuGet does not
// serve here. Own code written from the module's callers, on AutoMapper 14.0.0.
using System;
using System.Collections.Generic;
using System.Reflection;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.ObjectMapping
{
    /// <summary>
    /// Only Map is declared here, a subset of the ABP interface.
    /// </summary>
    public interface IObjectMapper<TContext>
    {
        TDestination Map<TSource, TDestination>(TSource source);
    }
}

namespace Volo.Abp.AutoMapper
{
    public class AbpAutoMapperOptions
    {
        public List<Assembly> Assemblies { get; } = new();

        public List<Type> ValidatingProfiles { get; } = new();

        /// <summary>
        /// Takes every AutoMapper profile of the module's assembly; validate checks them when the
        /// mapper is first built.
        /// </summary>
        public void AddMaps<TModule>(bool validate = false)
        {
            var assembly = typeof(TModule).Assembly;
            if (!Assemblies.Contains(assembly))
            {
                Assemblies.Add(assembly);
            }

            if (validate)
            {
                // Records the module type, where ABP records each profile type of the assembly and
                // later validates only those profiles.
                ValidatingProfiles.Add(typeof(TModule));
            }
        }
    }

    public class AutoMapperObjectMapper<TContext> : IObjectMapper<TContext>
    {
        private readonly IMapper _mapper;

        public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options)
        {
            var configuration = new MapperConfiguration(expression => expression.AddMaps(options.Value.Assemblies));
            // Validates the whole configuration once any module asked for validation.
            if (options.Value.ValidatingProfiles.Count > 0)
            {
                configuration.AssertConfigurationIsValid();
            }

            _mapper = configuration.CreateMapper();
        }

        public TDestination Map<TSource, TDestination>(TSource source)
        {
            return _mapper.Map<TSource, TDestination>(source);
        }
    }

    public class AbpAutoMapperModule : AbpModule
    {
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    using Volo.Abp.AutoMapper;

    public static class AbpAutoMapperServiceCollectionExtensions
    {
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
        {
            return services.AddSingleton<IObjectMapper<TContext>, AutoMapperObjectMapper<TContext>>();
        }
    }
}
