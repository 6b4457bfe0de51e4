/*
 * Tests the Airbus and Bombardier QFU setting managers against one fixture: an airport with two
 * runways and three QFUs. Each test class wraps its manager's create and update with fixed
 * arguments, so only one value changes (the V2 minimum or the gross level-off height). Every read
 * is turned into sorted "ident code:value" strings, so a whole read is checked in one assertion.
 * Reads take an optional time: null gives the current settings, and a time gives them as of that
 * moment. The tests capture that moment with DateTime.Now between writes, so the order of writes
 * around it decides what each past read must show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.Airbus;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.Bombardier;
using IxbeRio.AirportManagement.Bombardier.Caching;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Xunit;

namespace IxbeRio.AirportManagement.Tests;

/// <summary>
/// Airport ZUUU with runway 02L/20R (QFUs 02L Both, 20R Takeoff) and runway 11/29 (QFU 11
/// Takeoff). Settings are written as "ident code:value" ("-" for none) to compare whole reads.
/// </summary>
public abstract class ManufacturerQfuTestBase : AirportManagementTestBase
{
    /// <summary>
    /// These fields hold null until SetUpAsync runs, so each test must call it first.
    /// </summary>
    protected Airport Airport = null!;
    protected Runway Runway = null!, OtherRunway = null!;
    protected Qfu Q02 = null!, Q20 = null!, Q11 = null!;

    /// <summary>
    /// QFUs made here default to type Both. Only 02L keeps that type; 20R and 11 are Takeoff, which
    /// the filter tests depend on.
    /// </summary>
    protected async Task SetUpAsync()
    {
        Airport = await CreateAirportAsync();
        Runway = await CreateRunwayAsync(Airport.Id);
        OtherRunway = await CreateRunwayAsync(Airport.Id, "11/29", 110);
        Q02 = await CreateQfuAsync(Runway.Id, "02L", 20);
        Q20 = await CreateQfuAsync(Runway.Id, "20R", 200, QfuType.Takeoff);
        Q11 = await CreateQfuAsync(OtherRunway.Id, "11", 110, QfuType.Takeoff);
    }

    /// <summary>
    /// A missing setting prints "-" in place of the code and value. For example, "20R" with a null
    /// code gives "20R -", and with code 5 and value 120 it gives "20R 5:120", because a whole
    /// double prints without decimals.
    /// </summary>
    protected static string Line(QfuCacheItem qfu, int? code, double? value) => $"{qfu.Ident} {(code == null ? "-" : $"{code}:{value}")}";

    /// <summary>
    /// Builds the expected line from the QFU entity's own code, which matches only because create
    /// copies that code into the setting.
    /// </summary>
    protected static string Line(Qfu qfu, double value) => $"{qfu.Ident} {qfu.QfuCode}:{value}";

    /// <summary>
    /// Sorting removes any dependence on the order the manager returns. The expected arrays in the
    /// tests are written already sorted, for example "02L -" before "20R -".
    /// </summary>
    protected static string[] Sorted(IEnumerable<string> lines) => lines.OrderBy(x => x).ToArray();

    /// <summary>
    /// Requires exactly UserFriendlyException, because ThrowsAsync rejects derived types, and
    /// returns its message for an exact text check.
    /// </summary>
    protected static async Task<string> ErrorTextAsync(Func<Task> create) =>
        (await Assert.ThrowsAsync<UserFriendlyException>(create)).Message;
}

public class AirbusQfuManagerTests : ManufacturerQfuTestBase
{
    /// <summary>
    /// Resolved again from the provider on each access. This works because the application lives as
    /// long as the test instance.
    /// </summary>
    private IAirbusQfuManager Manager => Get<IAirbusQfuManager>();

    /// <summary>
    /// The airport and runway ids come from the QFU itself. The V2 types, flags and go-around
    /// method are fixed, so v2MinValue is the only data that changes between calls.
    /// </summary>
    private Task<AirbusQfu> CreateAsync(Qfu qfu, double v2Min) =>
        Manager.CreateAsync(Airport.Id, qfu.RunwayId, qfu.Id, V2Type.Speed, V2Type.SpeedRatio, true, GoAroundMethod.Gradient, false, v2MinValue: v2Min);

    private Task<AirbusQfu> UpdateAsync(Guid id, double v2Min) =>
        Manager.UpdateAsync(id, V2Type.Speed, V2Type.SpeedRatio, true, GoAroundMethod.Gradient, false, v2MinValue: v2Min);

    /// <summary>
    /// A QFU with no Airbus setting carries a null AirbusQfu, which Line renders as "ident -".
    /// </summary>
    private static string[] Lines(IEnumerable<AirbusQfuWithQfuCacheItem> items) =>
        Sorted(items.Select(x => Line(x.Qfu, x.AirbusQfu?.QfuCode, x.AirbusQfu?.V2MinValue)));

    /// <summary>
    /// Adds the runway identification in front so that airport-wide reads can be told apart, for
    /// example "02L/20R 02L -" or "11/29 11 5:110".
    /// </summary>
    private static string[] Lines(IEnumerable<AirbusQfuWithRunwayCacheItem> items) =>
        Sorted(items.Select(x => $"{x.Runway.RunwayIdentification} " + Line(x.Qfu, x.AirbusQfu?.QfuCode, x.AirbusQfu?.V2MinValue)));

    /// <summary>
    /// A null time asks the manager for the current settings rather than a past state.
    /// </summary>
    private async Task<string[]> ReadAsync(Guid runwayId, DateTime? time = null) => Lines(await Manager.GetQfusAsync(runwayId, time));

    [Fact]
    public async Task Create_copies_the_qfu_code_and_refuses_a_second_setting_or_an_unknown_qfu()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q20, 120);
        // The setting takes its QfuCode from the QFU and its RunwayId from the QFU's runway.
        Assert.Equal((Q20.QfuCode, Runway.Id, Q20.Id), (setting.QfuCode, setting.RunwayId, setting.QfuId));

        // A second setting for the same QFU is refused, even though its value differs.
        Assert.Equal("The Airbus QFU setting already exists.", await ErrorTextAsync(() => CreateAsync(Q20, 130)));
        // An unknown QFU id fails lookup with EntityNotFoundException, even with a null airport id
        // and default values.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Manager.CreateAsync(null, Runway.Id, Guid.NewGuid(), V2Type.Default, V2Type.Default, false, null, false));
    }

    [Fact]
    public async Task Update_without_change_keeps_the_snapshot_open_and_a_change_leaves_the_old_values_as_of_before()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q02, 120);

        // Writing the same value is no change: no modification time is set.
        Assert.Null((await UpdateAsync(setting.Id, 120)).LastModificationTime);
        // One setting with no change still has exactly one open snapshot, meaning one with a null
        // UnAnchorTime.
        Assert.Single((await Get<IRepository<AirbusQfuSnapshot, Guid>>().GetQueryableAsync()).Where(x => x.UnAnchorTime == null));

        await UpdateAsync(setting.Id, 140);
        // Read as of CreationTime, the setting still shows 120; the 140 written later appears only
        // in the current read. 20R never had a setting.
        Assert.Equal(new[] { Line(Q02, 120), "20R -" }, await ReadAsync(Runway.Id, setting.CreationTime));
        Assert.Equal(new[] { Line(Q02, 140), "20R -" }, await ReadAsync(Runway.Id));
    }

    [Fact]
    public async Task Delete_by_id_and_by_qfu_id_close_the_settings_and_an_unknown_qfu_does_nothing()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q02, 120);
        await CreateAsync(Q20, 130);
        // Taken after both creates, so a read at this time still shows both settings.
        var before = DateTime.Now;

        await Manager.DeleteAsync(setting.Id);
        // Deleting by a QFU id that has no setting neither throws nor touches the existing
        // settings, as the next read shows.
        await Manager.DeleteByQfuIdAsync(Guid.NewGuid());
        Assert.Equal(new[] { "02L -", Line(Q20, 130) }, await ReadAsync(Runway.Id));
        await Manager.DeleteByQfuIdAsync(Q20.Id);

        Assert.Equal(new[] { "02L -", "20R -" }, await ReadAsync(Runway.Id));
        // Reading at the present moment agrees with the null-time read once both settings are
        // closed.
        Assert.Equal(new[] { "02L -", "20R -" }, await ReadAsync(Runway.Id, DateTime.Now));
        // The closed settings are still visible as of a time before the deletes.
        Assert.Equal(new[] { Line(Q02, 120), Line(Q20, 130) }, await ReadAsync(Runway.Id, before));
    }

    [Fact]
    public async Task Delete_all_except_given_qfu_ids_stays_on_the_runway_and_an_empty_list_removes_all_of_it()
    {
        await SetUpAsync();
        await CreateAsync(Q02, 120);
        await CreateAsync(Q20, 130);
        await CreateAsync(Q11, 110);

        // Only QFUs on the given runway are affected. 02L loses its setting, 20R keeps 130, and
        // Q11 on the other runway is untouched.
        await Manager.DeleteAllExceptGivenQfuIdsAsync(Runway.Id, new List<Guid> { Q20.Id });
        Assert.Equal(new[] { "02L -", Line(Q20, 130) }, await ReadAsync(Runway.Id, DateTime.Now));

        // An empty keep list closes every remaining setting on the runway. The last assertion
        // shows OtherRunway still keeps 11 at 110.
        await Manager.DeleteAllExceptGivenQfuIdsAsync(Runway.Id, new List<Guid>());
        Assert.Equal(new[] { "02L -", "20R -" }, await ReadAsync(Runway.Id, DateTime.Now));
        Assert.Equal(new[] { Line(Q11, 110) }, await ReadAsync(OtherRunway.Id));
    }

    [Fact]
    public async Task Qfus_of_a_runway_and_of_an_airport_now_and_as_of_a_past_time_carry_their_setting_or_null()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q20, 130);
        await CreateAsync(Q11, 110);
        // The past moment falls after 20R=130 and 11=110 were created but before 02L=120 and the
        // update of 20R to 150. So a read at that moment shows 02L without a setting and 20R at
        // 130.
        var past = DateTime.Now;
        await CreateAsync(Q02, 120);
        await UpdateAsync(setting.Id, 150);

        Assert.Equal(new[] { Line(Q02, 120), Line(Q20, 150) }, await ReadAsync(Runway.Id));
        Assert.Equal(new[] { "02L -", Line(Q20, 130) }, await ReadAsync(Runway.Id, past));
        // Airport-wide reads by ICAO span both runways. Q11 shows 110 both now and at past, since
        // it was created before that moment.
        Assert.Equal(new[] { "02L/20R " + Line(Q02, 120), "02L/20R " + Line(Q20, 150), "11/29 " + Line(Q11, 110) },
            Lines(await Manager.GetQfuWithRunwaysAsync("ZUUU", null)));
        Assert.Equal(new[] { "02L/20R 02L -", "02L/20R " + Line(Q20, 130), "11/29 " + Line(Q11, 110) },
            Lines(await Manager.GetQfuWithRunwaysAsync("ZUUU", past)));
    }

    [Fact]
    public async Task Available_departure_and_arrival_qfus_are_those_the_filters_keep_each_with_its_setting()
    {
        await SetUpAsync();
        // These two extra QFUs give Runway four QFUs: 02L Both, 20R Takeoff, 02R Landing and 20L
        // DisplacedThreshold. Each of the five QFUs gets a setting.
        var landing = await CreateQfuAsync(Runway.Id, "02R", 20, QfuType.Landing);
        var displaced = await CreateQfuAsync(Runway.Id, "20L", 200, QfuType.DisplacedThreshold);
        foreach (var (qfu, value) in new[] { (Q02, 120d), (Q20, 130d), (landing, 140d), (displaced, 150d), (Q11, 110d) })
            await CreateAsync(qfu, value);
        // A new aircraft type id that no EOSID setting refers to.
        var aircraftType = Guid.NewGuid();

        // The plain available read returns all four QFUs of the runway, the displaced threshold
        // included.
        Assert.Equal(4, (await Manager.GetAvailableQfusAsync(Runway.Id)).Count);
        // The departure read keeps only 02L and 20R, dropping the Landing and DisplacedThreshold
        // QFUs.
        Assert.Equal(new[] { Line(Q02, 120), Line(Q20, 130) },
            Lines(await Manager.GetAvailableDepartureQfusAsync(Runway.Id, aircraftType, RunwayEosidType.Both)));
        // The arrival read keeps only 20R on this runway.
        Assert.Equal(new[] { Line(Q20, 130) }, Lines(await Manager.GetAvailableArrivalQfusAsync(Runway.Id, aircraftType)));
        // Across the airport, the departure read adds 11 on runway 11/29 to the two QFUs kept on
        // 02L/20R.
        Assert.Equal(new[] { "02L/20R " + Line(Q02, 120), "02L/20R " + Line(Q20, 130), "11/29 " + Line(Q11, 110) },
            Lines(await Manager.GetAvailableDepartureQfuWithRunwaysAsync("ZUUU", aircraftType, RunwayEosidType.Both)));
        // Across the airport, the arrival read keeps 20R and 11, both of them Takeoff QFUs.
        Assert.Equal(new[] { "02L/20R " + Line(Q20, 130), "11/29 " + Line(Q11, 110) },
            Lines(await Manager.GetAvailableArrivalQfuWithRunwaysAsync("ZUUU", aircraftType)));
    }
}

/// <summary>
/// Repeats the Airbus cases for the Bombardier manager. The value carried in each line is
/// GrossLevelOffHeightInFeet.
/// </summary>
public class BombardierQfuManagerTests : ManufacturerQfuTestBase
{
    private IBombardierQfuManager Manager => Get<IBombardierQfuManager>();

    /// <summary>
    /// The flag Hga and the values 2.4 and 3.2 are fixed, so the height is the only value that
    /// changes.
    /// </summary>
    private Task<BombardierQfu> CreateAsync(Qfu qfu, double height) =>
        Manager.CreateAsync(Airport.Id, qfu.RunwayId, qfu.Id, BombardierFixedGrossLevelOffHeightFlag.Hga, height, 2.4, 3.2);

    private Task<BombardierQfu> UpdateAsync(Guid id, double height) =>
        Manager.UpdateAsync(id, BombardierFixedGrossLevelOffHeightFlag.Hga, height, 2.4, 3.2);

    /// <summary>
    /// A QFU with no Bombardier setting has a null BombardierQfu, which renders as "ident -".
    /// </summary>
    private static string[] Lines(IEnumerable<BombardierQfuWithQfuCacheItem> items) =>
        Sorted(items.Select(x => Line(x.Qfu, x.BombardierQfu?.QfuCode, x.BombardierQfu?.GrossLevelOffHeightInFeet)));

    private static string[] Lines(IEnumerable<BombardierQfuWithRunwayCacheItem> items) =>
        Sorted(items.Select(x => $"{x.Runway.RunwayIdentification} " + Line(x.Qfu, x.BombardierQfu?.QfuCode, x.BombardierQfu?.GrossLevelOffHeightInFeet)));

    private async Task<string[]> ReadAsync(Guid runwayId, DateTime? time = null) => Lines(await Manager.GetQfusAsync(runwayId, time));

    [Fact]
    public async Task Create_copies_the_qfu_code_and_refuses_a_second_setting_or_an_unknown_qfu()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q20, 1200);
        Assert.Equal((Q20.QfuCode, Runway.Id, Q20.Id), (setting.QfuCode, setting.RunwayId, setting.QfuId));

        // A second create on the same QFU is refused with the Bombardier wording of the message.
        Assert.Equal("The Bombardier QFU setting already exists.", await ErrorTextAsync(() => CreateAsync(Q20, 1300)));
        // Calls with only the three ids and leaves the remaining arguments at their defaults. It
        // still fails on the unknown QFU.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Manager.CreateAsync(null, Runway.Id, Guid.NewGuid()));
    }

    [Fact]
    public async Task Update_without_change_keeps_the_snapshot_open_and_a_change_leaves_the_old_values_as_of_before()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q02, 1200);

        // Writing the same height again records no modification and keeps a single open snapshot.
        Assert.Null((await UpdateAsync(setting.Id, 1200)).LastModificationTime);
        Assert.Single((await Get<IRepository<BombardierQfuSnapshot, Guid>>().GetQueryableAsync()).Where(x => x.UnAnchorTime == null));

        await UpdateAsync(setting.Id, 1400);
        // The old height of 1200 stays readable as of CreationTime after the change to 1400.
        Assert.Equal(new[] { Line(Q02, 1200), "20R -" }, await ReadAsync(Runway.Id, setting.CreationTime));
        Assert.Equal(new[] { Line(Q02, 1400), "20R -" }, await ReadAsync(Runway.Id));
    }

    [Fact]
    public async Task Delete_by_id_and_by_qfu_id_close_the_settings_and_an_unknown_qfu_does_nothing()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q02, 1200);
        await CreateAsync(Q20, 1300);
        // Taken after both creates, so both heights remain readable as of this moment after the
        // deletes.
        var before = DateTime.Now;

        await Manager.DeleteAsync(setting.Id);
        // An unknown QFU id is a no-op here too.
        await Manager.DeleteByQfuIdAsync(Guid.NewGuid());
        Assert.Equal(new[] { "02L -", Line(Q20, 1300) }, await ReadAsync(Runway.Id));
        await Manager.DeleteByQfuIdAsync(Q20.Id);

        Assert.Equal(new[] { "02L -", "20R -" }, await ReadAsync(Runway.Id));
        Assert.Equal(new[] { "02L -", "20R -" }, await ReadAsync(Runway.Id, DateTime.Now));
        Assert.Equal(new[] { Line(Q02, 1200), Line(Q20, 1300) }, await ReadAsync(Runway.Id, before));
    }

    [Fact]
    public async Task Delete_all_except_given_qfu_ids_stays_on_the_runway_and_an_empty_list_removes_all_of_it()
    {
        await SetUpAsync();
        await CreateAsync(Q02, 1200);
        await CreateAsync(Q20, 1300);
        await CreateAsync(Q11, 1100);

        // The keep list applies only within Runway, so the 11/29 setting of 1100 survives both
        // calls.
        await Manager.DeleteAllExceptGivenQfuIdsAsync(Runway.Id, new List<Guid> { Q20.Id });
        Assert.Equal(new[] { "02L -", Line(Q20, 1300) }, await ReadAsync(Runway.Id, DateTime.Now));

        await Manager.DeleteAllExceptGivenQfuIdsAsync(Runway.Id, new List<Guid>());
        Assert.Equal(new[] { "02L -", "20R -" }, await ReadAsync(Runway.Id, DateTime.Now));
        Assert.Equal(new[] { Line(Q11, 1100) }, await ReadAsync(OtherRunway.Id));
    }

    [Fact]
    public async Task Qfus_of_a_runway_and_of_an_airport_now_and_as_of_a_past_time_carry_their_setting_or_null()
    {
        await SetUpAsync();
        var setting = await CreateAsync(Q20, 1300);
        await CreateAsync(Q11, 1100);
        // This moment falls between 20R=1300 plus 11=1100 and the later 02L=1200 plus the update
        // of 20R to 1500.
        var past = DateTime.Now;
        await CreateAsync(Q02, 1200);
        await UpdateAsync(setting.Id, 1500);

        Assert.Equal(new[] { Line(Q02, 1200), Line(Q20, 1500) }, await ReadAsync(Runway.Id));
        Assert.Equal(new[] { "02L -", Line(Q20, 1300) }, await ReadAsync(Runway.Id, past));
        Assert.Equal(new[] { "02L/20R " + Line(Q02, 1200), "02L/20R " + Line(Q20, 1500), "11/29 " + Line(Q11, 1100) },
            Lines(await Manager.GetQfuWithRunwaysAsync("ZUUU", null)));
        Assert.Equal(new[] { "02L/20R 02L -", "02L/20R " + Line(Q20, 1300), "11/29 " + Line(Q11, 1100) },
            Lines(await Manager.GetQfuWithRunwaysAsync("ZUUU", past)));
    }

    [Fact]
    public async Task Available_departure_and_arrival_qfus_are_those_the_filters_keep_each_with_its_setting()
    {
        await SetUpAsync();
        var landing = await CreateQfuAsync(Runway.Id, "02R", 20, QfuType.Landing);
        var displaced = await CreateQfuAsync(Runway.Id, "20L", 200, QfuType.DisplacedThreshold);
        foreach (var (qfu, value) in new[] { (Q02, 1200d), (Q20, 1300d), (landing, 1400d), (displaced, 1500d), (Q11, 1100d) })
            await CreateAsync(qfu, value);
        var aircraftType = Guid.NewGuid();

        // The filter expectations match the Airbus case, since they depend only on the QFU types
        // and not on the manufacturer.
        Assert.Equal(4, (await Manager.GetAvailableQfusAsync(Runway.Id)).Count);
        Assert.Equal(new[] { Line(Q02, 1200), Line(Q20, 1300) },
            Lines(await Manager.GetAvailableDepartureQfusAsync(Runway.Id, aircraftType, RunwayEosidType.Both)));
        Assert.Equal(new[] { Line(Q20, 1300) }, Lines(await Manager.GetAvailableArrivalQfusAsync(Runway.Id, aircraftType)));
        Assert.Equal(new[] { "02L/20R " + Line(Q02, 1200), "02L/20R " + Line(Q20, 1300), "11/29 " + Line(Q11, 1100) },
            Lines(await Manager.GetAvailableDepartureQfuWithRunwaysAsync("ZUUU", aircraftType, RunwayEosidType.Both)));
        Assert.Equal(new[] { "02L/20R " + Line(Q20, 1300), "11/29 " + Line(Q11, 1100) },
            Lines(await Manager.GetAvailableArrivalQfuWithRunwaysAsync("ZUUU", aircraftType)));
    }
}
