/*
 * ABP module that wires the EF Core layer. It registers the DbContext with a default repository
 * for every entity type. It then maps the aggregates that have custom query needs to their EfCore
 * repositories. It also sets which child collections are loaded by default for the aggregates that
 * own join rows.
 */
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.EntityFrameworkCore.AirportInformation;
using IxbeRio.AirportManagement.EntityFrameworkCore.Airspace;
using IxbeRio.AirportManagement.EntityFrameworkCore.OperatingNorms;
using IxbeRio.AirportManagement.OperatingNorms;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement.EntityFrameworkCore;

/// <summary>
/// Registers AirportManagementDbContext with a default repository for every entity and snapshot
/// and the module's custom repositories. The host gives the DbContext its provider:
/// Configure&lt;AbpDbContextOptions&gt;(o =&gt; o.Configure(b =&gt; b.UseSqlite(connection))).
/// </summary>
[DependsOn(typeof(AirportManagementDomainModule), typeof(AbpEntityFrameworkCoreModule))]
public class AirportManagementEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAbpDbContext<AirportManagementDbContext>(options =>
        {
            // includeAllEntities also creates repositories for entities that are not aggregate
            // roots, such as snapshots and join rows. The AddRepository calls that follow register
            // the custom class for each listed entity in place of its default repository.
            options.AddDefaultRepositories(includeAllEntities: true);
            options.AddRepository<Airport, EfCoreAirportRepository>();
            options.AddRepository<Runway, EfCoreRunwayRepository>();
            options.AddRepository<Qfu, EfCoreQfuRepository>();
            options.AddRepository<Obstacle, EfCoreObstacleRepository>();
            options.AddRepository<ObstacleType, EfCoreObstacleTypeRepository>();
            options.AddRepository<AerodromeObstacle, EfCoreAerodromeObstacleRepository>();
            options.AddRepository<QfuAvailableLimit, EfCoreQfuAvailableLimitRepository>();
            options.AddRepository<QfuEosidSetting, EfCoreQfuEosidSettingRepository>();
            options.AddRepository<QfuReference, EfCoreQfuReferenceRepository>();
            options.AddRepository<FlightInformationRegion, EfCoreFlightInformationRegionRepository>();
            options.AddRepository<AuthorizedAirport, EfCoreAuthorizedAirportRepository>();
        });

        // The join rows that WithDetailsAsync() and GetAsync(id) and FindAsync(predicate) load.
        Configure<AbpEntityOptions>(options =>
        {
            // Both child collections are included. A new child collection on these aggregates
            // needs its own Include here, or those calls leave it unloaded.
            options.Entity<QfuEosidSetting>(o => o.DefaultWithDetailsFunc = q => q.Include(x => x.AircraftTypes).Include(x => x.Qfus));
            options.Entity<QfuAvailableLimit>(o => o.DefaultWithDetailsFunc = q => q.Include(x => x.AircraftTypes));
            options.Entity<AuthorizedAirport>(o => o.DefaultWithDetailsFunc = q => q.Include(x => x.AircraftTypes));
            options.Entity<FlightInformationRegion>(o => o.DefaultWithDetailsFunc = q => q.Include(x => x.Countries));
        });
    }
}
