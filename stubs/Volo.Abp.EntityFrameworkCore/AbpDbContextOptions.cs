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

    /// <summary>
    /// Configures every DbContext (provider, connection, logging...).
    /// </summary>
    public void Configure(Action<DbContextOptionsBuilder> configureAction)
    {
        _defaultConfigureActions.Add(configureAction);
    }

    public DbContextOptions<TDbContext> BuildOptions<TDbContext>()
        where TDbContext : DbContext
    {
        var builder = new DbContextOptionsBuilder<TDbContext>();
        foreach (var action in _defaultConfigureActions)
        {
            action(builder);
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
