/*
 * Hosts each test in its own ABP application that runs the EF Core module on an in-memory SQLite
 * database. xUnit builds a new class instance per test, so the constructor starts a fresh
 * application and Dispose tears it down with its database. Helpers create an airport, runway and
 * QFU through the domain managers, with defaults that the tests rely on, such as ICAO "ZUUU".
 */
using System;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace IxbeRio.AirportManagement.Tests;

/// <summary>
/// The module as its host joins it: an ABP application under Autofac with the EF Core module on
/// SQLite in memory, one database per test.
/// </summary>
[DependsOn(typeof(AirportManagementEntityFrameworkCoreModule))]
public class AirportManagementTestModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // An in-memory SQLite database exists only while its connection stays open. The connection
        // is opened here and shared as a singleton, so every DbContext sees the same database.
        var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        context.Services.AddSingleton(connection);
        Configure<AbpDbContextOptions>(options => options.Configure(builder => builder.UseSqlite(connection)));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        // Builds the schema from the model. Without this, the first query would find no tables.
        context.ServiceProvider.GetRequiredService<AirportManagementDbContext>().Database.EnsureCreated();
    }
}

public abstract class AirportManagementTestBase : IDisposable
{
    private readonly IAbpApplicationWithInternalServiceProvider _application;

    protected AirportManagementTestBase()
    {
        // Initialize runs the modules' ConfigureServices and then OnApplicationInitialization,
        // which creates the schema.
        _application = AbpApplicationFactory.Create<AirportManagementTestModule>(options => options.UseAutofac());
        _application.Initialize();
    }

    protected T Get<T>() where T : notnull => _application.ServiceProvider.GetRequiredService<T>();

    public void Dispose()
    {
        // The connection is fetched before the application is disposed, because its provider can
        // no longer resolve services afterwards. Disposing the connection then discards the
        // database.
        var connection = Get<SqliteConnection>();
        _application.Dispose();
        connection.Dispose();
    }

    /// <summary>
    /// The defaults ZUUU/CTU/Chengdu are the values that the duplicate and ICAO lookup tests refer
    /// to.
    /// </summary>
    protected Task<Airport> CreateAirportAsync(string icao = "ZUUU", string iata = "CTU", string name = "Chengdu", double elevation = 1625) =>
        Get<IAirportManager>().CreateAsync(null, name, icao, iata, elevation, TrafficPermittedTypes.Domestic,
            AerodromeMilitaryOrCivilTypes.Civil, AerodromeReferenceNumericCode.Code4, AerodromeReferenceLetterCode.E,
            AerodromeFireFightingCategory.Category9);

    protected Task<Runway> CreateRunwayAsync(Guid airportId, string identification = "02L/20R", short magneticBearing = 20) =>
        Get<IRunwayManager>().CreateAsync(airportId, identification, 45, 3600, "PCN 80", magneticBearing, RunwayPavement.Asphalt);

    /// <summary>
    /// Passes ident for two parameters and tora for three, so a single tora value sets all three
    /// distances.
    /// </summary>
    protected Task<Qfu> CreateQfuAsync(Guid runwayId, string ident, short magneticBearing, QfuType qfuType = QfuType.Both, int tora = 3600) =>
        Get<IQfuManager>().CreateAsync(runwayId, ident, magneticBearing, ident, qfuType, tora, tora, tora, 1625, 1625, 0.1);
}
