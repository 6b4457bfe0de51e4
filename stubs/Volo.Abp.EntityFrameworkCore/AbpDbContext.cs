// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code written from the module's callers: the ABP concepts a DbContext applies (soft-delete
// filter, concurrency stamp, extra properties, audit times) on plain EF Core, working on SQLite.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EntityFrameworkCore.ValueConverters;

namespace Volo.Abp.EntityFrameworkCore;

public abstract class AbpDbContext<TDbContext> : DbContext
    where TDbContext : DbContext
{
    protected AbpDbContext(DbContextOptions<TDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Maps every ExtraPropertyDictionary property as one JSON text column.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        base.ConfigureConventions(configurationBuilder);
        configurationBuilder.Properties<ExtraPropertyDictionary>()
            .HaveConversion<ExtraPropertiesValueConverter, ExtraPropertiesValueComparer>();
    }

    /// <summary>
    /// Call base.OnModelCreating first in a derived context: the DbSet entity types exist by then.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        foreach (var entityType in modelBuilder.Model.GetEntityTypes().ToList())
        {
            var clrType = entityType.ClrType;
            if (entityType.IsOwned() || entityType.BaseType != null)
            {
                continue;
            }

            var builder = modelBuilder.Entity(clrType);

            if (typeof(IHasConcurrencyStamp).IsAssignableFrom(clrType))
            {
                builder.Property(typeof(string), AbpEntityAuditing.ConcurrencyStampPropertyName)
                    .IsConcurrencyToken()
                    .HasMaxLength(AbpEntityAuditing.ConcurrencyStampMaxLength)
                    .HasColumnName(AbpEntityAuditing.ConcurrencyStampPropertyName);
            }

            if (AbpEntityAuditing.IsSoftDelete(clrType))
            {
                // e => !e.IsDeleted
                var parameter = Expression.Parameter(clrType, "e");
                var filter = Expression.Lambda(
                    Expression.Not(Expression.Property(parameter, AbpEntityAuditing.IsDeletedPropertyName)),
                    parameter);
                builder.HasQueryFilter(filter);
            }
        }
    }

    public override int SaveChanges(bool acceptAllChangesOnSuccess)
    {
        try
        {
            ApplyAbpConcepts();
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }
        catch (DbUpdateConcurrencyException ex)
        {
            throw new AbpDbConcurrencyException(ex.Message, ex);
        }
    }

    public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        try
        {
            ApplyAbpConcepts();
            return await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken).ConfigureAwait(false);
        }
        catch (DbUpdateConcurrencyException ex)
        {
            throw new AbpDbConcurrencyException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Creation time and stamp of added entities; modification time (unless already set in this
    /// change) and a checked, renewed stamp for modified ones. The repository has already turned
    /// the removal of an ISoftDelete entity into such an update.
    /// </summary>
    protected virtual void ApplyAbpConcepts()
    {
        ChangeTracker.DetectChanges();
        foreach (var entry in ChangeTracker.Entries().ToList())
        {
            switch (entry.State)
            {
                case EntityState.Added:
                    AbpEntityAuditing.SetCreationProperties(entry.Entity);
                    break;
                case EntityState.Modified:
                    if (entry.Entity is IHasModificationTime && !IsPropertyModified(entry, nameof(IHasModificationTime.LastModificationTime)))
                    {
                        AbpEntityAuditing.SetModificationTime(entry.Entity);
                    }

                    // The stamp the entity carries (the one read, or the one a caller put back with
                    // SetConcurrencyStampIfNotNull) must still be the row's.
                    AbpEntityAuditing.RenewConcurrencyStamp(entry);

                    break;
            }
        }
    }

    private static bool IsPropertyModified(EntityEntry entry, string propertyName)
    {
        var property = entry.Metadata.FindProperty(propertyName);
        return property != null && entry.Property(propertyName).IsModified;
    }
}
