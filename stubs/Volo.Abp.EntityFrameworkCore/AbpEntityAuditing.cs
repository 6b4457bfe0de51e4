// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code: the audit-property and concurrency-stamp rules that ABP applies when an entity is
// inserted, updated or deleted, shared by the repository and the DbContext.
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.EntityFrameworkCore;

public static class AbpEntityAuditing
{
    public const string ConcurrencyStampPropertyName = nameof(IHasConcurrencyStamp.ConcurrencyStamp);

    public const int ConcurrencyStampMaxLength = 40;

    public const string IsDeletedPropertyName = "IsDeleted";

    /// <summary>
    /// Soft-delete entities implement Volo.Abp.Core's ISoftDelete (whose IsDeleted has no setter).
    /// </summary>
    public static bool IsSoftDelete(Type entityType)
    {
        return typeof(ISoftDelete).IsAssignableFrom(entityType);
    }

    /// <summary>
    /// The time written into audit properties (as ABP's default clock: DateTime.Now).
    /// </summary>
    public static Func<DateTime> Now { get; set; } = () => DateTime.Now;

    public static string NewConcurrencyStamp() => Guid.NewGuid().ToString("N");

    public static void SetCreationProperties(object entity)
    {
        if (entity is IHasCreationTime hasCreationTime && hasCreationTime.CreationTime == default)
        {
            hasCreationTime.CreationTime = Now();
        }

        if (entity is IHasConcurrencyStamp hasStamp && string.IsNullOrEmpty(hasStamp.ConcurrencyStamp))
        {
            hasStamp.ConcurrencyStamp = NewConcurrencyStamp();
        }
    }

    public static void SetModificationTime(object entity)
    {
        if (entity is IHasModificationTime hasModificationTime)
        {
            hasModificationTime.LastModificationTime = Now();
        }
    }

    /// <summary>
    /// The stamp the entity carries becomes the one the UPDATE must find in the row; the entity
    /// then gets a new stamp.
    /// </summary>
    public static void RenewConcurrencyStamp(EntityEntry entry)
    {
        if (entry.Entity is not IHasConcurrencyStamp hasStamp)
        {
            return;
        }

        entry.Property(ConcurrencyStampPropertyName).OriginalValue = hasStamp.ConcurrencyStamp;
        hasStamp.ConcurrencyStamp = NewConcurrencyStamp();
    }

    /// <summary>
    /// Turns the removal of an ISoftDelete entity into an update: IsDeleted = true, DeletionTime
    /// = now (if not set); the stamp is checked and renewed when the update is saved.
    /// </summary>
    public static void SoftDelete(EntityEntry entry)
    {
        if (!IsSoftDelete(entry.Entity.GetType()))
        {
            return;
        }

        if (entry.State != EntityState.Modified)
        {
            entry.State = EntityState.Modified;
        }

        entry.Property(IsDeletedPropertyName).CurrentValue = true;
        if (entry.Entity is IHasDeletionTime hasDeletionTime && hasDeletionTime.DeletionTime == null)
        {
            hasDeletionTime.DeletionTime = Now();
        }
    }
}
