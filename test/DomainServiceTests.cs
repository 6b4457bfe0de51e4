/*
 * Drives the obstacle, obstacle type, QFU available limit, EOSID setting, flight information
 * region and authorized airport managers through their create and update calls, then checks what
 * the database holds. Tests that need them build an airport, runway and QFUs through the base
 * class helpers before calling a manager. Results are read back with ReadAsync, so the assertions
 * see persisted rows and join rows rather than the instance the manager returned. Refusals are
 * checked by exception type and, for duplicates, by the user-facing message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.Airspace;
using IxbeRio.AirportManagement.OperatingNorms;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Xunit;

namespace IxbeRio.AirportManagement.Tests;

public class DomainServiceTests : AirportManagementTestBase
{
    /// <summary>
    /// Random ids used only as aircraft type ids in the join lists; being static, they are drawn
    /// once when the class is first used and shared by every test in it.
    /// </summary>
    private static readonly Guid A320 = Guid.NewGuid(), B737 = Guid.NewGuid(), E190 = Guid.NewGuid();

    /// <summary>The stored row with its join rows, read through a fresh DbContext.</summary>
    private async Task<T> ReadAsync<T>(Guid id) where T : class, IEntity<Guid>
    {
        // A new scope gets its own repository and DbContext, so GetAsync loads the row from the
        // database instead of handing back the entity the manager's unit of work already tracks.
        using var scope = Get<IServiceScopeFactory>().CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IRepository<T, Guid>>().GetAsync(id);
    }

    private async Task<(Guid AirportId, Qfu Q02, Qfu Q20)> CreateQfusAsync()
    {
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        // 02L and 20R share one runway with opposite bearings 20 and 200, so a test can limit one
        // QFU and check that the other is untouched.
        return (airport.Id, await CreateQfuAsync(runway.Id, "02L", 20), await CreateQfuAsync(runway.Id, "20R", 200));
    }

    [Fact]
    public async Task AerodromeObstacle_create_refuses_a_bearing_outside_0_to_360_and_update_stores_the_values()
    {
        var manager = Get<AerodromeObstacleManager>();
        var airportId = (await CreateAirportAsync()).Id;
        // The bearing range is inclusive: -1 and 361 throw, while 360 is accepted.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => manager.CreateAsync(null, airportId, 1, -1, 1000, 1700, false));
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => manager.CreateAsync(null, airportId, 1, 361, 1000, 1700, false));
        var created = await manager.CreateAsync(null, airportId, 1, 360, 1000, 1700, true);

        var typeId = Guid.NewGuid();
        // Every field is replaced, including the obstacle type that was null and Lighted going
        // from true to false.
        await manager.UpdateAsync(created.Id, typeId, 2, 45, 1200, 1750, false);

        var stored = await ReadAsync<AerodromeObstacle>(created.Id);
        Assert.Equal((typeId, 2, (short)45, 1200, 1750d, false),
            (stored.ObstacleTypeId!.Value, stored.SerialNumber, stored.MagneticBearing, stored.DistanceInMeters, stored.ElevationInFeet, stored.Lighted));
    }

    [Fact]
    public async Task ObstacleType_create_numbers_codes_and_refuses_a_used_name_or_abbreviation_in_any_case()
    {
        var manager = Get<ObstacleTypeManager>();
        var tower = await manager.CreateAsync("Tower", "TWR");
        var antenna = await manager.CreateAsync("Antenna", "ANT");
        // Codes are handed out in creation order starting at 1.
        Assert.Equal((1, 2), (tower.ObstacleTypeCode, antenna.ObstacleTypeCode));

        // Each pair collides on one field only: "tOWER" on Tower's name and "twr" on TWR's
        // abbreviation, so both checks ignore case.
        foreach (var (name, abbreviation) in new[] { ("tOWER", "X"), ("Mast", "twr") })
        {
            var error = await Assert.ThrowsAsync<UserFriendlyException>(() => manager.CreateAsync(name, abbreviation));
            Assert.Equal("The obstacle type already exists.", error.Message);
        }
    }

    [Fact]
    public async Task ObstacleType_update_allows_its_own_name_and_refuses_another_ones()
    {
        var manager = Get<ObstacleTypeManager>();
        var tower = await manager.CreateAsync("Tower", "TWR");
        await manager.CreateAsync("Antenna", "ANT");

        // Changing only the case of its own name and abbreviation passes, so the uniqueness check
        // leaves out the entity being updated.
        await manager.UpdateAsync(tower.Id, "TOWER", "Twr");
        var stored = await ReadAsync<ObstacleType>(tower.Id);
        Assert.Equal(("TOWER", "Twr"), (stored.Name, stored.Abbreviation));

        // "TWR" now differs only in case from the row's own abbreviation, so the refusal comes
        // from "antenna" matching the other type's name.
        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => manager.UpdateAsync(tower.Id, "antenna", "TWR"));
        Assert.Equal("The obstacle type already exists.", error.Message);
    }

    [Fact]
    public async Task QfuAvailableLimit_create_refuses_a_second_for_the_airport_and_qfu()
    {
        var (airportId, q02, _) = await CreateQfusAsync();
        var manager = Get<QfuAvailableLimitManager>();
        var limit = await manager.CreateAsync([A320, B737], airportId, q02.Id, RunwayAvailableStage.Takeoff, true, true);
        // Join rows come back in no set order, so both sides are sorted before comparing.
        Assert.Equal(new[] { A320, B737 }.Order(), (await ReadAsync<QfuAvailableLimit>(limit.Id)).AircraftTypes.Select(x => x.AircraftTypeId).Order());

        // A different stage, no aircraft types and different flags still count as a duplicate,
        // because the airport and QFU are the same.
        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => manager.CreateAsync(null, airportId, q02.Id, RunwayAvailableStage.Landing, true, false));
        Assert.Equal("The QFU available limit already exists.", error.Message);
    }

    [Fact]
    public async Task QfuAvailableLimit_update_follows_the_aircraft_types_and_checks_the_stamp()
    {
        var (airportId, q02, _) = await CreateQfusAsync();
        var manager = Get<QfuAvailableLimitManager>();
        var limit = await manager.CreateAsync([A320, B737], airportId, q02.Id, RunwayAvailableStage.Takeoff, true, true);
        // Kept from creation; it is still current at the first update, which passes the check and
        // issues a new stamp.
        var staleStamp = limit.ConcurrencyStamp;

        // The stored list is replaced rather than merged: A320 drops out and E190 is added.
        await manager.UpdateAsync(limit.Id, [B737, E190], RunwayAvailableStage.Landing, true, true, staleStamp);
        var stored = await ReadAsync<QfuAvailableLimit>(limit.Id);
        Assert.Equal(RunwayAvailableStage.Landing, stored.RunwayAvailableStage);
        Assert.Equal(new[] { B737, E190 }.Order(), stored.AircraftTypes.Select(x => x.AircraftTypeId).Order());

        // Passing no stamp skips the concurrency check. With both flags false, the list given is
        // not kept and the join rows end up empty.
        await manager.UpdateAsync(limit.Id, [A320], RunwayAvailableStage.Landing, false, false);
        Assert.Empty((await ReadAsync<QfuAvailableLimit>(limit.Id)).AircraftTypes);

        // The creation stamp has been replaced by the updates above, so reusing it throws.
        await Assert.ThrowsAsync<AbpDbConcurrencyException>(() => manager.UpdateAsync(limit.Id, null, RunwayAvailableStage.Takeoff, true, false, staleStamp));
    }

    [Fact]
    public async Task QfuAvailableLimit_is_available_without_limit_for_other_aircraft_types_and_inside_the_limit_stages()
    {
        var (airportId, q02, q20) = await CreateQfusAsync();
        var manager = Get<QfuAvailableLimitManager>();
        // The only limit: A320 on 02L is held to the Takeoff stage.
        await manager.CreateAsync([A320], airportId, q02.Id, RunwayAvailableStage.Takeoff, true, true);

        // A QFU without a limit, an aircraft type outside the limit's list and the allowed stage
        // are each available. Only the listed type at another stage is refused.
        Assert.True(await manager.IsAvailableAsync(q20.Id, A320, RunwayAvailableStage.Landing));
        Assert.True(await manager.IsAvailableAsync(q02.Id, B737, RunwayAvailableStage.Landing));
        Assert.True(await manager.IsAvailableAsync(q02.Id, A320, RunwayAvailableStage.Takeoff));
        Assert.False(await manager.IsAvailableAsync(q02.Id, A320, RunwayAvailableStage.Landing));
    }

    [Fact]
    public async Task QfuEosidSetting_create_and_update_keep_aircraft_types_and_known_qfus()
    {
        var (airportId, q02, q20) = await CreateQfusAsync();
        var manager = Get<QfuEosidSettingManager>();
        // The random second QFU id matches no QFU and is dropped, leaving only 02L.
        var setting = await manager.CreateAsync([A320], [q02.Id, Guid.NewGuid()], airportId, true, true);
        var stored = await ReadAsync<QfuEosidSetting>(setting.Id);
        Assert.Equal((A320, q02.Id), (Assert.Single(stored.AircraftTypes).AircraftTypeId, Assert.Single(stored.Qfus).QfuId));

        // The fourth argument sets IsEnabled. Both lists are replaced, and again the unknown QFU
        // id is dropped.
        await manager.UpdateAsync(setting.Id, [B737, E190], [q20.Id, Guid.NewGuid()], false, true);

        stored = await ReadAsync<QfuEosidSetting>(setting.Id);
        Assert.False(stored.IsEnabled);
        Assert.Equal(new[] { B737, E190 }.Order(), stored.AircraftTypes.Select(x => x.AircraftTypeId).Order());
        Assert.Equal(q20.Id, Assert.Single(stored.Qfus).QfuId);
    }

    [Fact]
    public async Task FlightInformationRegion_create_and_update_and_update_of_an_unknown_id_is_not_found()
    {
        var manager = Get<FlightInformationRegionManager>();
        var region = await manager.CreateAsync("ZPKM", FirType.Fir, "Kunming");

        // The creation stamp is accepted because no other update came in between.
        await manager.UpdateAsync(region.Id, "ZPPP", FirType.Uir, "Kunming UIR", region.ConcurrencyStamp);

        var stored = await ReadAsync<FlightInformationRegion>(region.Id);
        Assert.Equal(("ZPPP", FirType.Uir, "Kunming UIR"), (stored.IcaoIdentifier, stored.Type, stored.Name));
        // An update without a stamp still needs the row to exist.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => manager.UpdateAsync(Guid.NewGuid(), "ZPPP", FirType.Fir, "Kunming"));
    }

    [Fact]
    public async Task AuthorizedAirport_create_refuses_a_second_for_the_airport_and_update_stores_the_values()
    {
        var airportId = (await CreateAirportAsync()).Id;
        var manager = Get<AuthorizedAirportManager>();
        var authorized = await manager.CreateAsync([A320], airportId, AuthorizedAirportType.Regular, true);
        // Even an empty type list and a different type are refused, since an authorized airport
        // already exists for this airport.
        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => manager.CreateAsync([], airportId, AuthorizedAirportType.Alternate, false));
        Assert.Equal("The authorized airport already exists.", error.Message);

        // The type list is replaced: A320 goes, and B737 and E190 arrive.
        await manager.UpdateAsync(authorized.Id, [B737, E190], AuthorizedAirportType.Emergency, true);

        var stored = await ReadAsync<AuthorizedAirport>(authorized.Id);
        Assert.Equal(AuthorizedAirportType.Emergency, stored.AuthorizedAirportType);
        Assert.Equal(new[] { B737, E190 }.Order(), stored.AircraftTypes.Select(x => x.AircraftTypeId).Order());
    }
}
