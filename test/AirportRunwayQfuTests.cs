/*
 * Tests the airport, runway and QFU managers and repositories against the in-memory database. It
 * covers seeding of QFU references, create, update and delete with reads as of a past time,
 * refusal of duplicates, and repository queries for navigation, paging, EOSID and manufacturer
 * data. Past reads use either an entity's CreationTime or a DateTime.Now taken between writes, so
 * their results depend on what was written before that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Xunit;

namespace IxbeRio.AirportManagement.Tests;

public class AirportRunwayQfuTests : AirportManagementTestBase
{
    [Fact]
    public async Task Seeding_fills_the_144_qfu_references_once()
    {
        var references = Get<IRepository<QfuReference, Guid>>();
        await Get<IDataSeeder>().SeedAsync();
        // Seeding twice must not double the rows.
        await Get<IDataSeeder>().SeedAsync();

        var seeded = (await references.GetQueryableAsync()).OrderBy(x => x.QfuRefCode).ToList();
        Assert.Equal(144, seeded.Count);
        // References are checked ordered by QfuRefCode; the designations follow the order of the
        // codes, not alphabetical order.
        Assert.Equal(new[] { "01", "19", "01L", "19R", "01R", "19L", "01C", "19C" }, seeded.Take(8).Select(x => x.Designation));
        // The codes run without gaps from 1 to 144.
        Assert.Equal(Enumerable.Range(1, 144), seeded.Select(x => x.QfuRefCode));
        Assert.Equal(new[] { "18", "36", "18L", "36R", "18R", "36L", "18C", "36C" }, seeded.TakeLast(8).Select(x => x.Designation));

        // A seed with a tenant id set in the context adds no further references.
        await Get<IDataSeeder>().SeedAsync(new DataSeedContext(Guid.NewGuid()));
        Assert.Equal(144, (await references.GetQueryableAsync()).Count());
    }

    [Fact]
    public async Task Airport_create_update_delete_and_reads_as_of_a_time()
    {
        var manager = Get<IAirportManager>();
        var first = await CreateAirportAsync();
        var airport = await CreateAirportAsync("ZBAA", "PEK", "Beijing", 115);
        // Airport codes are handed out in sequence, so the second airport gets the first code plus
        // one.
        Assert.Equal(first.AirportCode + 1, airport.AirportCode);

        await manager.UpdateAsync(airport.Id, null, "Beijing Capital", 120, airport.TrafficPermittedTypes, airport.MilitaryOrCivilTypes,
            airport.AerodromeReferenceNumericCode, airport.AerodromeReferenceLetterCode, airport.FireFightingCategory);

        // Read as of CreationTime, the airport still shows its name and elevation from before the
        // update. The current read returns the same entity id with the new values.
        var before = await manager.GetAirportAsync("ZBAA", airport.CreationTime);
        Assert.Equal(("Beijing", 115d), (before.Name, before.ElevationInFeet));
        var now = await manager.GetAirportAsync("ZBAA");
        Assert.Equal(("Beijing Capital", 120d), (now.Name, now.ElevationInFeet));
        Assert.Equal(airport.Id, now.Id);

        var beforeDelete = DateTime.Now;
        await manager.DeleteAsync(airport.Id);
        // After the delete, the current read fails, while a read as of just before the delete
        // still finds the airport.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => manager.GetAirportAsync("ZBAA"));
        Assert.Equal("Beijing Capital", (await manager.GetAirportAsync("ZBAA", beforeDelete)).Name);
    }

    [Theory]
    [InlineData("ZUUU", "PEK", "Other")]
    [InlineData("ZBAA", "CTU", "Other")]
    [InlineData("ZBAA", "PEK", "Chengdu")]
    public async Task Airport_duplicate_icao_iata_or_name_is_refused(string icao, string iata, string name)
    {
        await CreateAirportAsync();

        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => CreateAirportAsync(icao, iata, name));
        Assert.Equal("The airport already exists.", error.Message);
    }

    [Fact]
    public async Task Airport_update_without_change_takes_no_snapshot()
    {
        var airport = await CreateAirportAsync();
        var snapshots = Get<IRepository<AirportSnapshot, Guid>>();
        var count = (await snapshots.GetQueryableAsync()).Count();

        var updated = await Get<IAirportManager>().UpdateAsync(airport.Id, null, airport.Name, airport.ElevationInFeet, airport.TrafficPermittedTypes,
            airport.MilitaryOrCivilTypes, airport.AerodromeReferenceNumericCode, airport.AerodromeReferenceLetterCode, airport.FireFightingCategory);

        // An update that changes nothing sets no modification time and adds no snapshot.
        Assert.Null(updated.LastModificationTime);
        Assert.Equal(count, (await snapshots.GetQueryableAsync()).Count());
    }

    [Fact]
    public async Task Runway_create_update_delete_and_reads_as_of_a_time()
    {
        var manager = Get<IRunwayManager>();
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        var other = await CreateRunwayAsync(airport.Id, "11/29", 110);
        // Runway codes are sequential, and repeating "02L/20R" on the same airport is refused.
        Assert.Equal(runway.RunwayCode + 1, other.RunwayCode);
        var duplicate = await Assert.ThrowsAsync<UserFriendlyException>(() => CreateRunwayAsync(airport.Id));
        Assert.Equal("The runway already exists.", duplicate.Message);

        await manager.UpdateAsync(runway.Id, 60, 3800, "PCN 90", 20, RunwayPavement.Concrete);

        // At the first runway's creation time the second runway did not exist yet. So only one
        // runway is returned, with its original length of 3600.
        var past = await manager.GetRunwaysAsync("ZUUU", runway.CreationTime);
        Assert.Equal(3600, Assert.Single(past).LengthInMeters);
        // GetRunwaysAsync accepts either the ICAO code or the airport id. Here the current read
        // shows the updated 3800 next to the other runway's 3600.
        var nowById = await manager.GetRunwaysAsync(airport.Id);
        Assert.Equal(new[] { 3600, 3800 }, nowById.Select(x => x.LengthInMeters).OrderBy(x => x));

        var beforeDelete = DateTime.Now;
        await manager.DeleteAsync(other.Id);
        Assert.Equal(3800, Assert.Single(await manager.GetRunwaysAsync(airport.Id)).LengthInMeters);
        // As of just before the delete, both runways are still returned.
        Assert.Equal(2, (await manager.GetRunwaysAsync(airport.Id, beforeDelete)).Count);
    }

    [Fact]
    public async Task Runway_delete_all_except_given_ids()
    {
        var airport = await CreateAirportAsync();
        var kept = await CreateRunwayAsync(airport.Id);
        await CreateRunwayAsync(airport.Id, "11/29", 110);
        await CreateRunwayAsync(airport.Id, "05/23", 50);

        // The third runway, "05/23", is also removed, so only the kept id remains in the read by
        // ICAO.
        await Get<IRunwayManager>().DeleteAllExceptGivenIdsAsync(airport.Id, new List<Guid> { kept.Id });

        Assert.Equal(kept.Id, Assert.Single(await Get<IRunwayManager>().GetRunwaysAsync("ZUUU")).Id);
    }

    [Fact]
    public async Task Qfu_create_update_delete_and_reads_as_of_a_time()
    {
        var manager = Get<IQfuManager>();
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        var qfu02 = await CreateQfuAsync(runway.Id, "02L", 20);
        var qfu20 = await CreateQfuAsync(runway.Id, "20R", 200);
        // The second QFU's code is one more than the first. Each QFU copies its runway's code and
        // the runway's airport id.
        Assert.Equal((qfu02.QfuCode + 1, runway.RunwayCode, airport.Id), (qfu20.QfuCode, qfu20.RunwayCode, qfu20.AirportId!.Value));
        // Repeating the ident 02L on the same runway is refused.
        await Assert.ThrowsAsync<UserFriendlyException>(() => CreateQfuAsync(runway.Id, "02L", 20));

        var updated = await manager.UpdateAsync(qfu02.Id, 20, 3400, 3400, 3400, 1625, 1625, 0.1);
        // Changing the distances from 3600 to 3400 counts as a change, so a modification time is
        // set.
        Assert.NotNull(updated.LastModificationTime);

        Assert.Equal(3600, (await manager.GetQfusAsync(runway.Id, qfu02.CreationTime)).Single(x => x.Ident == "02L").ToraInMeters);
        Assert.Equal(3400, (await manager.GetQfusAsync(runway.Id)).Single(x => x.Ident == "02L").ToraInMeters);

        var beforeDelete = DateTime.Now;
        await manager.DeleteAsync(qfu20.Id);
        Assert.Equal("02L", Assert.Single(await manager.GetQfusAsync(runway.Id)).Ident);
        Assert.Equal(2, (await manager.GetQfusAsync(runway.Id, beforeDelete)).Count);

        // An empty keep list removes every QFU of the runway.
        await manager.DeleteAllExceptGivenIdsAsync(runway.Id, new List<Guid>());
        Assert.Empty(await manager.GetQfusAsync(runway.Id));
    }

    [Fact]
    public async Task Qfu_with_runways_of_an_airport_and_the_error_without_qfus()
    {
        var manager = Get<IQfuManager>();
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        await CreateQfuAsync(runway.Id, "02L", 20);
        await CreateQfuAsync(runway.Id, "20R", 200);

        // Each pair carries the QFU with its runway. Both QFUs here point to the one runway.
        var pairs = await manager.GetQfuWithRunwaysAsync("ZUUU");
        Assert.Equal(new[] { "02L", "20R" }, pairs.Select(x => x.Qfu.Ident).OrderBy(x => x));
        Assert.All(pairs, x => Assert.Equal(runway.Id, x.Runway.Id));

        await CreateAirportAsync("ZBAA", "PEK", "Beijing");
        // An airport with no QFUs raises BusinessException with this error code, not an empty
        // result.
        var error = await Assert.ThrowsAsync<BusinessException>(() => manager.GetQfuWithRunwaysAsync("ZBAA"));
        Assert.Equal("AirportManagement:010002", error.Code);
    }

    [Fact]
    public async Task Repository_navigation_query_filters_pages_and_counts()
    {
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        var otherRunway = await CreateRunwayAsync(airport.Id, "11/29", 110);
        await CreateQfuAsync(runway.Id, "02L", 20);
        await CreateQfuAsync(runway.Id, "20R", 200, QfuType.Takeoff);
        await CreateQfuAsync(otherRunway.Id, "11", 110);
        var repository = Get<IQfuRepository>();

        // Sorting by "Ident desc" with a page size of one returns only 20R. It comes with its
        // runway and airport.
        var page = await repository.GetListWithNavigationPropertiesAsync(runwayId: runway.Id, sorting: "Ident desc", maxResultCount: 1);
        var item = Assert.Single(page);
        Assert.Equal(("20R", "02L/20R", "ZUUU"), (item.Qfu.Ident, item.Runway.RunwayIdentification, item.Airport.IcaoIdentifier));
        Assert.Equal(2, await repository.GetCountAsync(runwayId: runway.Id));
        // Of the three QFUs, only 20R passes both the text "20" and the Takeoff type.
        Assert.Equal(1, await repository.GetCountAsync(filterText: "20", qfuType: QfuType.Takeoff));
        // Counting by airport covers the QFUs of both runways.
        Assert.Equal(3, await repository.GetCountAsync(airportId: airport.Id));
    }

    [Fact]
    public async Task Repository_eosid_qfus_of_enabled_settings_for_the_aircraft_type()
    {
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        var qfu02 = await CreateQfuAsync(runway.Id, "02L", 20);
        var qfu20 = await CreateQfuAsync(runway.Id, "20R", 200);
        var qfu11 = await CreateQfuAsync(runway.Id, "11", 110);
        var aircraftType = Guid.NewGuid();
        var settings = Get<QfuEosidSettingManager>();
        // Four settings cover three cases: 02L is listed for this aircraft type, 20R has an empty
        // type list with the flags true and false, and 11 has an empty list with both flags false
        // plus another type's setting.
        await settings.CreateAsync(new List<Guid> { aircraftType }, new List<Guid> { qfu02.Id }, airport.Id, true, true);
        await settings.CreateAsync(new List<Guid>(), new List<Guid> { qfu20.Id }, airport.Id, true, false);
        await settings.CreateAsync(new List<Guid>(), new List<Guid> { qfu11.Id }, airport.Id, false, false);
        await settings.CreateAsync(new List<Guid> { Guid.NewGuid() }, new List<Guid> { qfu11.Id }, airport.Id, true, true);

        var qfus = await Get<IQfuEosidSettingRepository>().GetEosidQfusAsync(airport.Id, aircraftType);

        // The expected result keeps 02L and 20R and drops 11. Its only setting without a type list
        // has both flags false, and its other setting names another aircraft type.
        Assert.Equal(new[] { "02L", "20R" }, qfus.Select(x => x.Ident).OrderBy(x => x));
    }

    [Fact]
    public async Task Repository_manufacturer_qfus_pair_each_qfu_with_its_settings_or_null()
    {
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id);
        await CreateQfuAsync(runway.Id, "02L", 20);

        // A QFU with no manufacturer settings still appears once, paired with nulls.
        var item = Assert.Single(await Get<IQfuRepository>().GetManufacturerQfuListAsync(runway.Id));

        Assert.Equal("02L", item.Qfu.Ident);
        Assert.Null(item.AirbusQfu);
        Assert.Null(item.BombardierQfu);
    }
}
