/*
 * Checks how the QFU manager picks the QFUs a runway offers for departure and arrival.
 * Availability depends on each QFU's type, on EOSID settings, on QFU available limits for the
 * aircraft type and on the RunwayEosidType asked for. When nothing is left, a business error
 * carries the airport's ICAO code. The probe service at the end shows how a method marked with the
 * QfuFilterContext attribute runs inside an ambient filter context built from its parameters and
 * constant concerns. The tests read that context from inside the call and check that it is gone
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Attributes;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Xunit;

namespace IxbeRio.AirportManagement.Tests;

public class QfuFilterTests : AirportManagementTestBase
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own random aircraft
    /// type id.
    /// </summary>
    private readonly Guid _aircraftType = Guid.NewGuid();

    /// <summary>One runway of ZUUU with a QFU of each type: 02L Takeoff, 20R Both, 02R Landing, 20L displaced.</summary>
    private async Task<(Airport Airport, Runway Runway, Qfu[] Qfus)> SeedAsync()
    {
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        var qfus = new[]
        {
            await CreateQfuAsync(runway.Id, "02L", 20, QfuType.Takeoff), await CreateQfuAsync(runway.Id, "20R", 200, QfuType.Both),
            await CreateQfuAsync(runway.Id, "02R", 20, QfuType.Landing), await CreateQfuAsync(runway.Id, "20L", 200, QfuType.DisplacedThreshold),
        };
        return (airport, runway, qfus);
    }

    /// <summary>
    /// Falls back to the class's aircraft type when none is given.
    /// </summary>
    private async Task<string[]> DepartureAsync(Guid runwayId, RunwayEosidType type = RunwayEosidType.Both, Guid? aircraftType = null) =>
        Idents(await Get<IQfuManager>().GetAvailableDepartureQfusAsync(runwayId, aircraftType ?? _aircraftType, type));

    /// <summary>
    /// Sorting lets the assertions ignore the order the manager returns.
    /// </summary>
    private static string[] Idents(IEnumerable<QfuCacheItem> qfus) => qfus.Select(x => x.Ident).OrderBy(x => x).ToArray();

    [Fact]
    public async Task Departure_gives_the_eosid_setting_qfus_or_else_takeoff_and_both()
    {
        var (airport, runway, qfus) = await SeedAsync();
        // Without an EOSID setting, the Takeoff and Both QFUs are offered; the Landing and
        // displaced-threshold ones are not.
        Assert.Equal(new[] { "02L", "20R" }, await DepartureAsync(runway.Id));

        // The setting lists 02L and the Landing-typed 02R for this aircraft type. From then on it
        // decides the list, and 20R drops out.
        await Get<QfuEosidSettingManager>().CreateAsync(new List<Guid> { _aircraftType }, new List<Guid> { qfus[0].Id, qfus[2].Id }, airport.Id, true, true);

        Assert.Equal(new[] { "02L", "02R" }, await DepartureAsync(runway.Id));
        // The ICAO lookup finds the seeded airport and pairs each QFU with its runway.
        var pairs = await Get<IQfuManager>().GetAvailableDepartureQfuWithRunwaysAsync("ZUUU", _aircraftType, RunwayEosidType.Both);
        Assert.Equal(new[] { "02L", "02R" }, Idents(pairs.Select(x => x.Qfu)));
        Assert.All(pairs, x => Assert.Equal(runway.Id, x.Runway.Id));
    }

    [Theory]
    [InlineData(RunwayEosidType.AirportRunwayStandardEosid, true, "02L,20R")]
    [InlineData(RunwayEosidType.LimitRunwayEosidSetting, true, "02L")]
    [InlineData(RunwayEosidType.LimitRunwayEosidSetting, false, "02R")]
    [InlineData(RunwayEosidType.AirportRunwayStandardEosid | RunwayEosidType.LimitRunwayEosidSetting, true, "02L,20R")]
    [InlineData(RunwayEosidType.LimitRunwayEosidSettingFirst, true, "02L")]
    [InlineData(RunwayEosidType.LimitRunwayEosidSettingFirst, false, "02R")]
    // Keeps every type but the displaced threshold, which its own filter drops.
    [InlineData(RunwayEosidType.AirportManagementSetting, true, "02L,02R,20R")]
    public async Task Departure_with_an_explicit_eosid_type(RunwayEosidType type, bool withSetting, string expected)
    {
        var (airport, runway, qfus) = await SeedAsync();
        if (withSetting)
        {
            // The setting covers only 02L, has no aircraft types and has its second flag off.
            await Get<QfuEosidSettingManager>().CreateAsync(new List<Guid>(), new List<Guid> { qfus[0].Id }, airport.Id, true, false);
        }

        // Without a setting, both limit modes give 02R, the Landing QFU, and with it they give
        // 02L. The standard mode, alone or combined with the limit mode, gives 02L and 20R even
        // with the setting.
        Assert.Equal(expected.Split(','), await DepartureAsync(runway.Id, type));
    }

    [Fact]
    public async Task Arrival_keeps_takeoff_typed_qfus()
    {
        var (_, runway, _) = await SeedAsync();

        // Of the four seeded QFUs, a single pair comes back, holding 02L.
        var pairs = await Get<IQfuManager>().GetAvailableArrivalQfuWithRunwaysAsync("ZUUU", _aircraftType);

        Assert.Equal(runway.Id, Assert.Single(pairs).Runway.Id);
        Assert.Equal("02L", pairs[0].Qfu.Ident);
    }

    [Fact]
    public async Task Qfu_limit_excluding_the_stage_for_the_aircraft_type_drops_the_qfu()
    {
        var (airport, runway, qfus) = await SeedAsync();
        // Holds 20R, a Both QFU, to the Landing stage for this aircraft type only.
        await Get<QfuAvailableLimitManager>().CreateAsync(new List<Guid> { _aircraftType }, airport.Id, qfus[1].Id, RunwayAvailableStage.Landing, true, true);

        // A departure is outside that stage, so 20R drops out for this type. A random other type
        // is not listed and keeps it.
        Assert.Equal(new[] { "02L" }, await DepartureAsync(runway.Id));
        Assert.Equal(new[] { "02L", "20R" }, await DepartureAsync(runway.Id, aircraftType: Guid.NewGuid()));
    }

    [Fact]
    public async Task Nothing_left_is_a_business_error_with_the_airport_icao()
    {
        var airport = await CreateAirportAsync();
        var landingOnly = await CreateRunwayAsync(airport.Id);
        await CreateQfuAsync(landingOnly.Id, "02R", 20, QfuType.Landing);
        var bothOnly = await CreateRunwayAsync(airport.Id, "11/29", 110);
        await CreateQfuAsync(bothOnly.Id, "11", 110);
        var manager = Get<IQfuManager>();

        // The combined type falls back to Landing QFUs where there is no Takeoff or Both one.
        Assert.Equal(new[] { "02R" }, await DepartureAsync(landingOnly.Id, RunwayEosidType.AirportRunwayStandardEosid | RunwayEosidType.LimitRunwayEosidSetting));

        // Each call runs out of QFUs. Standard departure and arrival on the Landing-only runway
        // give 010004, and the limit mode on the second runway gives 010005.
        foreach (var (code, call) in new (string, Func<Task>)[]
                 {
                     ("AirportManagement:010004", () => DepartureAsync(landingOnly.Id, RunwayEosidType.AirportRunwayStandardEosid)),
                     ("AirportManagement:010004", () => manager.GetAvailableArrivalQfusAsync(landingOnly.Id, _aircraftType)),
                     ("AirportManagement:010005", () => DepartureAsync(bothOnly.Id, RunwayEosidType.LimitRunwayEosidSetting)),
                 })
        {
            var error = await Assert.ThrowsAsync<BusinessException>(call);
            Assert.Equal((code, "ZUUU"), (error.Code, error.Data["airportIcaoIdentifier"]));
        }
    }

    [Fact]
    public async Task Without_a_context_every_qfu_is_available()
    {
        await SeedAsync();

        // No filter context is active here, so even the displaced 20L is included.
        var pairs = await Get<IQfuManager>().GetAvailableQfuWithRunwaysAsync("ZUUU");

        Assert.Equal(new[] { "02L", "02R", "20L", "20R" }, Idents(pairs.Select(x => x.Qfu)));
    }

    [Fact]
    public async Task Marked_method_runs_inside_a_context_built_from_its_input()
    {
        // The input's Departure stage shows up in the context as Takeoff.
        var input = new QfuFilterInput { Stage = TakeoffLandingStage.Departure, AircraftTypeId = _aircraftType, RunwayEosidType = RunwayEosidType.LimitRunwayEosidSetting };
        // Extra concerns are copied into the context under their own keys.
        input.ExtraConcerns["Wind"] = "calm";

        // Resolved through the interface, so the call goes through the proxy that opens the
        // context.
        var context = await Get<IQfuContextProbe>().WithInputAsync(input);

        Assert.NotNull(context);
        Assert.Equal(TakeoffLandingStage.Takeoff, context.GetValueOrDefault<TakeoffLandingStage?>("TakeoffLandingStage"));
        Assert.Equal(_aircraftType, context.GetValueOrDefault<Guid?>("AircraftTypeId"));
        Assert.Equal(RunwayEosidType.LimitRunwayEosidSetting, context.GetValueOrDefault<RunwayEosidType?>("RunwayEosidType"));
        Assert.Equal("calm", context.GetValueOrDefault<string>("Wind"));
        // Once the call returns, the ambient context is gone again.
        Assert.Null(QfuFilterContextInfo.GetContextOrNull());
    }

    [Fact]
    public async Task Concern_attributes_fill_the_context_and_unmarked_or_stageless_methods_get_none()
    {
        // Resolved by its class; the methods are virtual, so the interception still wraps them.
        var probe = Get<QfuContextProbe>();
        var extras = new QfuProbeExtras();
        extras.ExtraConcerns["Wind"] = "calm";

        // The extras argument carries no concern attribute, yet its ExtraConcerns reach the
        // context through IHasExtraConcerns.
        var context = await probe.WithConcernsAsync(_aircraftType, extras);

        Assert.NotNull(context);
        Assert.Equal(TakeoffLandingStage.Landing, context.GetValueOrDefault<TakeoffLandingStage?>("TakeoffLandingStage"));
        Assert.Equal(_aircraftType, context.GetValueOrDefault<Guid?>("AircraftTypeId"));
        Assert.Equal(RunwayEosidType.AirportManagementSetting, context.GetValueOrDefault<RunwayEosidType?>("RunwayEosidType"));
        Assert.Equal("calm", context.GetValueOrDefault<string>("Wind"));
        // A constant concern for the takeoff stage only is left out of a landing call.
        Assert.Null(context.GetValueOrDefault<string>("TakeoffOnly"));
        Assert.Null(QfuFilterContextInfo.GetContextOrNull());

        // A method without the attribute sees no context.
        Assert.Null(probe.Unmarked());
        // A marked call whose concerns supply no stage is refused with this message.
        var error = await Assert.ThrowsAsync<AbpException>(() => probe.WithoutStageAsync(_aircraftType));
        Assert.Equal("The TakeoffLandingStage is not defined!", error.Message);
    }
}

/// <summary>
/// Carries extra concerns into a probe call as an unattributed parameter.
/// </summary>
public class QfuProbeExtras : IHasExtraConcerns
{
    public ExtraPropertyDictionary ExtraConcerns { get; } = new();
}

/// <summary>
/// Lets the first probe test call through an interface-based proxy.
/// </summary>
public interface IQfuContextProbe
{
    Task<QfuFilterContext?> WithInputAsync(QfuFilterInput input);
}

/// <summary>A caller's service: each method hands back the context it ran in.</summary>
public class QfuContextProbe : IQfuContextProbe, ITransientDependency
{
    /// <summary>
    /// Builds the context from the QfuFilterInput argument alone.
    /// </summary>
    [QfuFilterContext]
    public virtual Task<QfuFilterContext?> WithInputAsync(QfuFilterInput input) => Task.FromResult(QfuFilterContextInfo.GetContextOrNull());

    /// <summary>
    /// Constant concerns supply the stage and EOSID type. The TakeoffOnly one is limited to the
    /// Takeoff stage, so it stays out of this Landing call.
    /// </summary>
    [QfuFilterContext]
    [QfuFilterContextConstantConcern("TakeoffLandingStage", TakeoffLandingStage.Landing)]
    [QfuFilterContextConstantConcern("RunwayEosidType", RunwayEosidType.AirportManagementSetting)]
    [QfuFilterContextConstantConcern("TakeoffOnly", "yes", AvailableStages = TakeoffLandingStages.Takeoff)]
    public virtual async Task<QfuFilterContext?> WithConcernsAsync(
        [QfuFilterContextParameterConcern("AircraftTypeId", "aircraftTypeId")] Guid aircraftTypeId, QfuProbeExtras extras)
    {
        // Yielding makes the body resume after an await, so the test sees that the context is
        // still present once the method resumes.
        await Task.Yield();
        return QfuFilterContextInfo.GetContextOrNull();
    }

    /// <summary>
    /// Marked, but given only the aircraft type, so no stage is known and the call throws.
    /// </summary>
    [QfuFilterContext]
    public virtual Task WithoutStageAsync([QfuFilterContextParameterConcern("AircraftTypeId", "aircraftTypeId")] Guid aircraftTypeId) => Task.CompletedTask;

    /// <summary>
    /// Carries no attribute, so nothing sets a context and null comes back.
    /// </summary>
    public virtual QfuFilterContext? Unmarked() => QfuFilterContextInfo.GetContextOrNull();
}
