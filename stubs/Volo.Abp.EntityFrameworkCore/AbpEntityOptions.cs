// Stands in for the ABP package Volo.Abp.EntityFrameworkCore (AbpEntityOptions comes from
// Volo.Abp.Ddd.Domain in ABP), which NuGet does not serve here. Own code: the per-entity default
// "details" (includes) that WithDetailsAsync() and includeDetails use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Volo.Abp.Domain.Entities;

public class AbpEntityOptions
{
    private readonly Dictionary<Type, object> _options = new();

    public AbpEntityOptions<TEntity>? GetOrNull<TEntity>()
        where TEntity : IEntity
    {
        return _options.TryGetValue(typeof(TEntity), out var options) ? (AbpEntityOptions<TEntity>)options : null;
    }

    public void Entity<TEntity>(Action<AbpEntityOptions<TEntity>> optionsAction)
        where TEntity : IEntity
    {
        if (!_options.TryGetValue(typeof(TEntity), out var options))
        {
            options = new AbpEntityOptions<TEntity>();
            _options[typeof(TEntity)] = options;
        }

        optionsAction((AbpEntityOptions<TEntity>)options);
    }
}

public class AbpEntityOptions<TEntity>
    where TEntity : IEntity
{
    /// <summary>
    /// Applied to the entity's queryable by WithDetailsAsync() (no selectors) and by the
    /// repository reads with includeDetails = true, e.g. q => q.Include(x => x.AircraftTypes).
    /// </summary>
    public Func<IQueryable<TEntity>, IQueryable<TEntity>>? DefaultWithDetailsFunc { get; set; }
}
