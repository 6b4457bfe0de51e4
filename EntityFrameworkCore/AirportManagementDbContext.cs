/*
 * Entity Framework Core context for the module, with one DbSet per entity, snapshot and join-row
 * type. The repositories query these sets directly when they join across aggregates.
 * OnModelCreating maps the whole model by calling ConfigureAirportManagement after the base
 * configuration.
 */
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.AirportManagement.OperatingNorms;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace IxbeRio.AirportManagement.EntityFrameworkCore;

/// <summary>
/// The module's DbContext: every entity and snapshot table of the domain. The host gives it its
/// provider through AbpDbContextOptions; its connection string is named
/// <see cref="ConnectionStringName"/>.
/// </summary>
public class AirportManagementDbContext : AbpDbContext<AirportManagementDbContext>
{
    public const string ConnectionStringName = AirportManagementDbProperties.ConnectionStringName;

    /// <summary>
    /// The "= null!" initialisers only quiet nullable warnings, because DbContext fills its DbSet
    /// properties itself when the context is built.
    /// </summary>
    public DbSet<Airport> Airports { get; set; } = null!;
    public DbSet<AirportSnapshot> AirportSnapshots { get; set; } = null!;
    public DbSet<Runway> Runways { get; set; } = null!;
    public DbSet<RunwaySnapshot> RunwaySnapshots { get; set; } = null!;
    public DbSet<Qfu> Qfus { get; set; } = null!;
    public DbSet<QfuSnapshot> QfuSnapshots { get; set; } = null!;
    public DbSet<QfuReference> QfuReferences { get; set; } = null!;
    public DbSet<Obstacle> Obstacles { get; set; } = null!;
    public DbSet<ObstacleSnapshot> ObstacleSnapshots { get; set; } = null!;
    public DbSet<ObstacleType> ObstacleTypes { get; set; } = null!;
    public DbSet<AerodromeObstacle> AerodromeObstacles { get; set; } = null!;
    public DbSet<QfuAvailableLimit> QfuAvailableLimits { get; set; } = null!;
    public DbSet<QfuAvailableLimitAircraftType> QfuAvailableLimitAircraftTypes { get; set; } = null!;
    public DbSet<QfuEosidSetting> QfuEosidSettings { get; set; } = null!;
    public DbSet<QfuEosidSettingAircraftType> QfuEosidSettingAircraftTypes { get; set; } = null!;
    public DbSet<QfuEosidSettingQfu> QfuEosidSettingQfus { get; set; } = null!;
    public DbSet<FlightInformationRegion> FlightInformationRegions { get; set; } = null!;
    public DbSet<FlightInformationRegionCountry> FlightInformationRegionCountries { get; set; } = null!;
    public DbSet<AuthorizedAirport> AuthorizedAirports { get; set; } = null!;
    public DbSet<AuthorizedAirportAircraftType> AuthorizedAirportAircraftTypes { get; set; } = null!;
    public DbSet<AirbusQfu> AirbusQfus { get; set; } = null!;
    public DbSet<AirbusQfuSnapshot> AirbusQfuSnapshots { get; set; } = null!;
    public DbSet<BombardierQfu> BombardierQfus { get; set; } = null!;
    public DbSet<BombardierQfuSnapshot> BombardierQfuSnapshots { get; set; } = null!;

    /// <summary>
    /// The options, including the database provider, come from dependency injection through
    /// AbpDbContextOptions.
    /// </summary>
    public AirportManagementDbContext(DbContextOptions<AirportManagementDbContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The base call comes first so ABP's own model configuration is in place before the module
        // maps its tables on top of it.
        base.OnModelCreating(builder);
        builder.ConfigureAirportManagement();
    }
}
