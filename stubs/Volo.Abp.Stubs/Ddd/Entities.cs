// Stand-in for the ABP package Volo.Abp.Ddd.Domain (entities), which NuGet does not serve here.
// Own code written from the module's callers: only the members they use.
using System;
using System.Collections.Generic;
using Volo.Abp.Data;

namespace Volo.Abp.Domain.Entities;

public interface IEntity
{
    object[] GetKeys();
}

public interface IEntity<TKey> : IEntity
{
    TKey Id { get; }
}

public abstract class Entity : IEntity
{
    public abstract object[] GetKeys();

    public override string ToString() => $"[ENTITY: {GetType().Name}] Keys = {string.Join(", ", GetKeys())}";
}

public abstract class Entity<TKey> : Entity, IEntity<TKey>
{
    public virtual TKey Id { get; protected set; } = default!;

    protected Entity()
    {
    }

    protected Entity(TKey id)
    {
        Id = id;
    }

    public override object[] GetKeys() => [Id!];
}

public interface IAggregateRoot : IEntity
{
}

public interface IHasConcurrencyStamp
{
    string ConcurrencyStamp { get; set; }
}

/// <summary>
/// Unlike ABP's AggregateRoot, this class has no local or distributed event list, so there are no
/// domain events to add or publish.
/// </summary>
public abstract class AggregateRoot<TKey> : Entity<TKey>, IAggregateRoot, IHasExtraProperties, IHasConcurrencyStamp
{
    public virtual ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();

    public virtual string ConcurrencyStamp { get; set; } = Guid.NewGuid().ToString("N");

    protected AggregateRoot()
    {
    }

    protected AggregateRoot(TKey id) : base(id)
    {
    }
}

public class EntityNotFoundException : AbpException
{
    public Type? EntityType { get; }

    public object? Id { get; }

    public EntityNotFoundException(Type entityType, object? id = null)
        : base(id == null
            ? $"There is no such an entity given condition. Entity type: {entityType.FullName}"
            : $"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
    {
        EntityType = entityType;
        Id = id;
    }
}
