// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code: how the host gives the DbContexts their database provider, e.g.
//   Configure<AbpDbContextOptions>(o => o.Configure(b => b.UseSqlite(connection)));
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace Volo.Abp.EntityFrameworkCore;

public class AbpDbContextOptions
{
    private readonly List<Action<DbContextOptionsBuilder>> _defaultConfigureActions = new();
    private readonly Dictionary<Type, List<Action<DbContextOptionsBuilder>>> _configureActions = new();

    /// <summary>
    /// Configures every DbContext (provider, connection, logging...).
    /// </summary>
    public void Configure(Action<DbContextOptionsBuilder> configureAction)
    {
        _defaultConfigureActions.Add(configureAction);
    }

    /// <summary>
    /// Configures one DbContext type, after the actions given for all of them.
    /// </summary>
    public void Configure<TDbContext>(Action<DbContextOptionsBuilder> configureAction)
        where TDbContext : DbContext
    {
        if (!_configureActions.TryGetValue(typeof(TDbContext), out var actions))
        {
            actions = new List<Action<DbContextOptionsBuilder>>();
            _configureActions[typeof(TDbContext)] = actions;
        }

        actions.Add(configureAction);
    }

    public DbContextOptions<TDbContext> BuildOptions<TDbContext>()
        where TDbContext : DbContext
    {
        var builder = new DbContextOptionsBuilder<TDbContext>();
        foreach (var action in _defaultConfigureActions)
        {
            action(builder);
        }

        if (_configureActions.TryGetValue(typeof(TDbContext), out var actions))
        {
            foreach (var action in actions)
            {
                action(builder);
            }
        }

        if (!builder.IsConfigured)
        {
            throw new AbpException(
                $"No database provider is configured for {typeof(TDbContext).FullName}: " +
                "Configure<AbpDbContextOptions>(o => o.Configure(b => b.UseSqlite(...))) in the host module.");
        }

        return builder.Options;
    }
}
