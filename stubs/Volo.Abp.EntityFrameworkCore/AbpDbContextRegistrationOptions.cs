// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code: services.AddAbpDbContext<TDbContext>(o => { o.AddDefaultRepositories(includeAllEntities:
// true); o.AddRepository<TEntity, TRepository>(); }) registers the DbContext (scoped) and the
// repositories (transient) of the entity types of its DbSet properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace Volo.Abp.EntityFrameworkCore
{
    public class AbpDbContextRegistrationOptions
    {
        public Type DbContextType { get; }

        public bool RegisterDefaultRepositories { get; private set; }

        public bool IncludeAllEntitiesForDefaultRepositories { get; private set; }

        /// <summary>
        /// Entity type to custom repository type.
        /// </summary>
        public Dictionary<Type, Type> CustomRepositories { get; } = new();

        public AbpDbContextRegistrationOptions(Type dbContextType)
        {
            DbContextType = dbContextType;
        }

        /// <summary>
        /// Default repositories for the aggregate roots of the DbContext, or for all its entity
        /// types (includeAllEntities: true).
        /// </summary>
        public AbpDbContextRegistrationOptions AddDefaultRepositories(bool includeAllEntities = false)
        {
            RegisterDefaultRepositories = true;
            IncludeAllEntitiesForDefaultRepositories = includeAllEntities;
            return this;
        }

        /// <summary>
        /// TRepository serves its own interfaces and replaces the default IRepository&lt;TEntity&gt;
        /// and IRepository&lt;TEntity, TKey&gt; of TEntity.
        /// </summary>
        public AbpDbContextRegistrationOptions AddRepository<TEntity, TRepository>()
            where TEntity : class, IEntity
            where TRepository : IRepository<TEntity>
        {
            CustomRepositories[typeof(TEntity)] = typeof(TRepository);
            return this;
        }
    }

    public static class AbpDbContextServiceCollectionExtensions
    {
        public static IServiceCollection AddAbpDbContext<TDbContext>(
            this IServiceCollection services,
            Action<AbpDbContextRegistrationOptions>? optionsBuilder = null)
            where TDbContext : DbContext
        {
            var options = new AbpDbContextRegistrationOptions(typeof(TDbContext));
            optionsBuilder?.Invoke(options);

            services.AddOptions();
            services.TryAddTransient(sp => sp.GetRequiredService<IOptions<AbpDbContextOptions>>().Value.BuildOptions<TDbContext>());
            // The DbContext is scoped here, one per DI scope. ABP instead makes its DbContext a
            // transient service and shares one instance through the unit of work.
            services.TryAddScoped<TDbContext>();
            services.TryAddTransient<IDbContextProvider<TDbContext>, DefaultDbContextProvider<TDbContext>>();

            foreach (var entityType in GetEntityTypes(typeof(TDbContext)))
            {
                if (options.CustomRepositories.TryGetValue(entityType, out var customRepositoryType))
                {
                    RegisterCustomRepository(services, entityType, customRepositoryType);
                }
                else if (options.RegisterDefaultRepositories &&
                         (options.IncludeAllEntitiesForDefaultRepositories || typeof(IAggregateRoot).IsAssignableFrom(entityType)))
                {
                    RegisterDefaultRepository(services, typeof(TDbContext), entityType);
                }
            }

            return services;
        }

        /// <summary>
        /// The entity types of the DbContext's DbSet&lt;T&gt; properties.
        /// </summary>
        public static IEnumerable<Type> GetEntityTypes(Type dbContextType)
        {
            return dbContextType
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => p.PropertyType.GenericTypeArguments[0])
                .Where(t => typeof(IEntity).IsAssignableFrom(t))
                .Distinct();
        }

        private static void RegisterDefaultRepository(IServiceCollection services, Type dbContextType, Type entityType)
        {
            var keyType = FindPrimaryKeyType(entityType);
            var implementationType = keyType == null
                ? typeof(EfCoreRepository<,>).MakeGenericType(dbContextType, entityType)
                : typeof(EfCoreRepository<,,>).MakeGenericType(dbContextType, entityType, keyType);

            foreach (var serviceType in GetRepositoryServiceTypes(entityType, keyType))
            {
                services.Replace(ServiceDescriptor.Transient(serviceType, implementationType));
            }
        }

        private static void RegisterCustomRepository(IServiceCollection services, Type entityType, Type repositoryType)
        {
            var keyType = FindPrimaryKeyType(entityType);
            var serviceTypes = GetRepositoryServiceTypes(entityType, keyType)
                .Concat(repositoryType.GetInterfaces().Where(i => typeof(IRepository).IsAssignableFrom(i) && !i.IsGenericType))
                .Append(repositoryType)
                .Distinct();

            foreach (var serviceType in serviceTypes)
            {
                services.Replace(ServiceDescriptor.Transient(serviceType, repositoryType));
            }
        }

        /// <summary>
        /// Only IRepository&lt;TEntity&gt; and IRepository&lt;TEntity, TKey&gt; are yielded. ABP
        /// also registers each repository under its read-only and basic interfaces
        /// (IReadOnlyRepository, IBasicRepository and their keyed forms), which cannot be resolved
        /// here.
        /// </summary>
        private static IEnumerable<Type> GetRepositoryServiceTypes(Type entityType, Type? keyType)
        {
            yield return typeof(IRepository<>).MakeGenericType(entityType);
            if (keyType != null)
            {
                yield return typeof(IRepository<,>).MakeGenericType(entityType, keyType);
            }
        }

        private static Type? FindPrimaryKeyType(Type entityType)
        {
            return entityType.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>))
                ?.GenericTypeArguments[0];
        }
    }
}
