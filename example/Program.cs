// The host of the module: an ABP application on a fresh SQLite file (embedded, no server).
using System;
using System.IO;
using IxbeRio.AirportManagement;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Modularity;

// The database file sits in the temp directory and is deleted first, so each run starts from an
// empty database; File.Delete does nothing when the file does not exist.
var databaseFile = Path.Combine(Path.GetTempPath(), "airport-management-example.db");
File.Delete(databaseFile);
// This must be set before CreateAsync below, because ExampleModule.ConfigureServices reads it
// while the application is being created.
ExampleModule.ConnectionString = $"Data Source={databaseFile};Pooling=false";

using var application = await AbpApplicationFactory.CreateAsync<ExampleModule>(options => options.UseAutofac());
await application.InitializeAsync();
var services = application.ServiceProvider;

// EnsureCreated builds the schema straight from the model, and it has to run before seeding so
// that the tables exist.
services.GetRequiredService<AirportManagementDbContext>().Database.EnsureCreated();
await services.GetRequiredService<IDataSeeder>().SeedAsync();

var airportManager = services.GetRequiredService<IAirportManager>();
var airport = await airportManager.CreateAsync(null, "Chengdu Shuangliu", "ZUUU", "CTU", 1625,
    TrafficPermittedTypes.Domestic | TrafficPermittedTypes.International, AerodromeMilitaryOrCivilTypes.Civil,
    AerodromeReferenceNumericCode.Code4, AerodromeReferenceLetterCode.F, AerodromeFireFightingCategory.Category10);
var runway = await services.GetRequiredService<IRunwayManager>()
    .CreateAsync(airport.Id, "02L/20R", 60, 3600, "PCN 87", 20, RunwayPavement.Concrete);
var qfuManager = services.GetRequiredService<IQfuManager>();
await qfuManager.CreateAsync(runway.Id, "02L", 20, "02L", QfuType.Both, 3600, 3600, 3600, 1625, 1625, 0.1);
await qfuManager.CreateAsync(runway.Id, "20R", 200, "20R", QfuType.Both, 3600, 3600, 3600, 1625, 1625, -0.1);

// Raising the elevation from 1625 to 1630 after creation lets the two reads below compare the
// airport as of its creation time with its current state.
await airportManager.UpdateAsync(airport.Id, null, airport.Name, 1630, airport.TrafficPermittedTypes,
    airport.MilitaryOrCivilTypes, airport.AerodromeReferenceNumericCode, airport.AerodromeReferenceLetterCode,
    airport.FireFightingCategory);

// A read with a time asks for the airport as it was at that moment; the read without one returns
// the current airport.
var asCreated = await airportManager.GetAirportAsync("ZUUU", airport.CreationTime);
var now = await airportManager.GetAirportAsync("ZUUU");
Console.WriteLine($"{now.IcaoIdentifier} elevation as of {airport.CreationTime:O}: {asCreated.ElevationInFeet} ft");
Console.WriteLine($"{now.IcaoIdentifier} elevation now: {now.ElevationInFeet} ft");
foreach (var qfu in await qfuManager.GetQfusAsync(runway.Id))
{
    Console.WriteLine($"QFU {qfu.Ident}: bearing {qfu.MagneticBearing}, TORA {qfu.ToraInMeters} m, {qfu.QfuType}");
}

[DependsOn(typeof(AirportManagementEntityFrameworkCoreModule))]
public class ExampleModule : AbpModule
{
    /// <summary>
    /// The value is static because it has to be set before the application, and so the module
    /// instance, is created.
    /// </summary>
    public static string ConnectionString { get; set; } = "";

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Every AbpDbContext in this application is pointed at SQLite with the connection string
        // above.
        Configure<AbpDbContextOptions>(options => options.Configure(builder => builder.UseSqlite(ConnectionString)));
    }
}
