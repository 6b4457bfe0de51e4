/*
 * Exercises the obstacle manager, which keeps obstacles measured relative to a QFU and links them
 * to aerodrome obstacles measured by bearing, distance and elevation. QFU-relative values are
 * distance to the end of the take-off run available, lateral offset and height above the runway
 * end. LinkAsync turns an aerodrome obstacle into those QFU-relative values, and LinkBackAsync
 * goes the other way, creating or rewriting the aerodrome obstacle. UnlinkAsync clears the link
 * but keeps the obstacle row. Changes are kept as snapshots, so GetObstaclesAsync can return a
 * QFU's obstacles as they stood at an earlier time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Xunit;

namespace IxbeRio.AirportManagement.Tests;

public class ObstacleTests : AirportManagementTestBase
{
    private IObstacleManager Manager => Get<IObstacleManager>();

    /// <summary>Runway 09/27 at ZUUU: QFU 09 (bearing 90) and 27 (bearing 270), TORA 2000 m, runway ends at 1625 ft.</summary>
    private async Task<(Airport Airport, Qfu Q09, Qfu Q27)> CreateQfusAsync()
    {
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id, "09/27", 90);
        return (airport, await CreateQfuAsync(runway.Id, "09", 90, tora: 2000), await CreateQfuAsync(runway.Id, "27", 270, tora: 2000));
    }

    /// <summary>
    /// Defaults give an unlighted obstacle with no type, 1000 m out at the given bearing and 1725
    /// ft high.
    /// </summary>
    private Task<AerodromeObstacle> CreateAerodromeObstacleAsync(Guid airportId, short bearing = 90, int serialNumber = 1) =>
        Get<AerodromeObstacleManager>().CreateAsync(null, airportId, serialNumber, bearing, 1000, 1725, false);

    /// <summary>The stored row, read through a fresh DbContext.</summary>
    private async Task<T> ReadAsync<T>(Guid id) where T : class, IEntity<Guid>
    {
        using var scope = Get<IServiceScopeFactory>().CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IRepository<T, Guid>>().GetAsync(id);
    }

    /// <summary>
    /// Orders the values as distance to the end of TORA, lateral distance and height, matching the
    /// expected tuples below.
    /// </summary>
    private static (double, double, double) Geometry(Obstacle x) => (x.DistanceInMetersToEoT, x.LatDistanceInMeters, x.HeightInFeetToEoT);

    [Fact]
    public async Task Obstacle_create_update_delete_and_reads_as_of_a_time()
    {
        var (airport, q09, q27) = await CreateQfusAsync();
        // The arguments after the two nulls are distance to the end of TORA, height in feet and
        // lateral distance: 100 m, 50 ft and 10 m here.
        var first = await Manager.CreateAsync(q09.Id, null, null, 100, 50, 10);
        var second = await Manager.CreateAsync(q27.Id, null, null, 300, 60, -20);
        // Codes follow on across QFUs. The QFU code, runway and airport are copied from the QFU
        // given.
        Assert.Equal((first.ObstacleCode + 1, q27.QfuCode, q27.RunwayId, airport.Id), (second.ObstacleCode, second.QfuCode, second.RunwayId, second.AirportId!.Value));

        // The creation time serves as a moment before the update for the as-of reads.
        var created = first.CreationTime;
        await Manager.UpdateAsync(first.Id, null, 200, 55, 10);

        // Read as of creation, the old 100 m comes back, so the update kept the earlier state
        // instead of overwriting it.
        Assert.Equal(100, Assert.Single(await Manager.GetObstaclesAsync(q09.Id, created)).DistanceInMetersToEoT);
        var now = Assert.Single(await Manager.GetObstaclesAsync(q09.Id));
        Assert.Equal((200d, 55d), (now.DistanceInMetersToEoT, now.HeightInFeetToEoT));

        // Taken with the local clock before the delete, so the as-of read falls while the obstacle
        // still existed.
        var beforeDelete = DateTime.Now;
        await Manager.DeleteAsync(first.Id);
        // A deleted obstacle leaves the current list but stays readable at an earlier time.
        Assert.Empty(await Manager.GetObstaclesAsync(q09.Id));
        Assert.Equal(200, Assert.Single(await Manager.GetObstaclesAsync(q09.Id, beforeDelete)).DistanceInMetersToEoT);
    }

    [Fact]
    public async Task Link_gives_runway_relative_values_and_a_second_link_of_the_pair_updates_it()
    {
        var (airport, q09, q27) = await CreateQfusAsync();
        // 1000 m at bearing 90, 1725 ft: straight ahead of QFU 09 at the end of its 2000 m TORA
        // (1000 - 2000 / 2 = 0), 2000 m short of the end of QFU 27, both 100 ft above the runway end.
        var aerodromeObstacle = await CreateAerodromeObstacleAsync(airport.Id);

        var linked = await Manager.LinkAsync(q09.Id, aerodromeObstacle.Id);
        // The link opens the obstacle's first snapshot itself, as CreateAsync does.
        Assert.Single(await Get<IRepository<ObstacleSnapshot, Guid>>().GetListAsync(x => x.ObstacleId == linked.Id && x.UnAnchorTime == null));
        Assert.Equal((0d, 0d, 100d), Geometry(linked));
        Assert.Equal((aerodromeObstacle.Id, q09.QfuCode, q09.RunwayId, airport.Id), (linked.AerodromeObstacleId!.Value, linked.QfuCode, linked.RunwayId, linked.AirportId!.Value));
        Assert.Equal((-2000d, 0d, 100d), Geometry(await Manager.LinkAsync(q27.Id, aerodromeObstacle.Id)));
        var created = linked.CreationTime;

        // Moves the aerodrome obstacle from 1000 m to 1500 m out, at the same bearing and
        // elevation.
        await Get<AerodromeObstacleManager>().UpdateAsync(aerodromeObstacle.Id, null, 1, 90, 1500, 1725, false);
        // Linking the same pair again rewrites the existing obstacle rather than adding one, as
        // the id check below shows.
        var relinked = await Manager.LinkAsync(q09.Id, aerodromeObstacle.Id);

        Assert.Equal(linked.Id, relinked.Id);
        // 1500 - 2000 / 2 = 500 m, seen both in the stored row and in the current list.
        Assert.Equal(500d, (await ReadAsync<Obstacle>(linked.Id)).DistanceInMetersToEoT);
        Assert.Equal(500d, Assert.Single(await Manager.GetObstaclesAsync(q09.Id)).DistanceInMetersToEoT);
        // The read as of creation still gives 0, so the relink recorded a new snapshot and kept
        // the old one.
        Assert.Equal(0d, Assert.Single(await Manager.GetObstaclesAsync(q09.Id, created)).DistanceInMetersToEoT);
    }

    [Fact]
    public async Task Unlink_from_given_qfus_or_from_every_qfu_keeps_the_obstacles()
    {
        var (airport, q09, q27) = await CreateQfusAsync();
        var first = await CreateAerodromeObstacleAsync(airport.Id);
        var second = await CreateAerodromeObstacleAsync(airport.Id, 180, 2);
        // Two links for the first aerodrome obstacle, on 09 and 27, and one for the second, on 09.
        var links = new[]
        {
            await Manager.LinkAsync(q09.Id, first.Id), await Manager.LinkAsync(q27.Id, first.Id), await Manager.LinkAsync(q09.Id, second.Id)
        };
        // Each read uses its own scope and DbContext, so the three reads can run side by side
        // through Task.WhenAll. Results keep the order of links.
        async Task<Guid?[]> LinksAsync()
        {
            var stored = links.Select(x => ReadAsync<Obstacle>(x.Id));
            return (await Task.WhenAll(stored)).Select(x => x.AerodromeObstacleId).ToArray();
        }

        // Only the first aerodrome obstacle's link on QFU 09 is cleared; its link on 27 and the
        // second obstacle's link remain.
        await Manager.UnlinkAsync(first.Id, q09.Id);
        Assert.Equal(new Guid?[] { null, first.Id, second.Id }, await LinksAsync());

        // Without QFUs, every link of the given aerodrome obstacles is cleared. The reads still
        // succeed, so the obstacle rows remain.
        await Manager.UnlinkAsync(new[] { first.Id, second.Id });
        Assert.Equal(new Guid?[] { null, null, null }, await LinksAsync());
    }

    [Fact]
    public async Task LinkBack_creates_the_aerodrome_obstacle_of_an_unlinked_obstacle()
    {
        var (airport, q09, _) = await CreateQfusAsync();
        // An existing serial number 5 at the airport makes the next one 6.
        await CreateAerodromeObstacleAsync(airport.Id, serialNumber: 5);
        var typeId = Guid.NewGuid();
        // 0 m from the end of TORA, 100 ft high, on the axis. That end lies 1000 m along bearing
        // 90, which gives bearing 90, 1000 m and 1625 + 100 = 1725 ft.
        var obstacle = await Manager.CreateAsync(q09.Id, null, typeId, 0, 100, 0);

        var created = await Manager.LinkBackAsync(obstacle.Id);

        var stored = await ReadAsync<AerodromeObstacle>(created.Id);
        Assert.Equal((airport.Id, 6, typeId, (short)90, 1000, 1725d),
            (stored.AirportId, stored.SerialNumber, stored.ObstacleTypeId!.Value, stored.MagneticBearing, stored.DistanceInMeters, stored.ElevationInFeet));
        // The formerly unlinked obstacle now points at the aerodrome obstacle it produced.
        Assert.Equal(created.Id, (await ReadAsync<Obstacle>(obstacle.Id)).AerodromeObstacleId);
    }

    [Fact]
    public async Task LinkBack_of_a_linked_obstacle_updates_its_aerodrome_obstacle()
    {
        var (airport, _, q27) = await CreateQfusAsync();
        var aerodromeObstacle = await CreateAerodromeObstacleAsync(airport.Id);
        var obstacle = await Manager.LinkAsync(q27.Id, aerodromeObstacle.Id);
        // 1500 m short of the end of QFU 27's TORA, 1000 m west of the middle: 500 m east, bearing 90.
        await Manager.UpdateAsync(obstacle.Id, null, -1500, 200, 0);

        // The array overload reaches the existing aerodrome obstacle through the link and rewrites
        // it.
        await Manager.LinkBackAsync(new[] { obstacle.Id });

        var stored = await ReadAsync<AerodromeObstacle>(aerodromeObstacle.Id);
        // 200 ft above the 1625 ft runway end gives 1825 ft. A count of one shows that no second
        // aerodrome obstacle was created.
        Assert.Equal(((short)90, 500, 1825d), (stored.MagneticBearing, stored.DistanceInMeters, stored.ElevationInFeet));
        Assert.Equal(1, (await Get<IRepository<AerodromeObstacle, Guid>>().GetQueryableAsync()).Count());
    }

    [Fact]
    public async Task Link_and_LinkBack_on_a_runway_at_360_and_180_with_an_obstacle_east_of_north()
    {
        var airport = await CreateAirportAsync();
        var runway = await CreateRunwayAsync(airport.Id, "36/18", 360);
        var q36 = await CreateQfuAsync(runway.Id, "36", 360, tora: 3200);
        var q18 = await CreateQfuAsync(runway.Id, "18", 180, tora: 3200);
        // 1000 m at bearing 10: 984.8078 m along the axis and 173.6482 m to the right of QFU 36,
        // which is 1600 m, half its TORA, short of its end; behind QFU 18 and to its left.
        var aerodromeObstacle = await CreateAerodromeObstacleAsync(airport.Id, 10);

        var linked = await Manager.LinkAsync(q36.Id, aerodromeObstacle.Id);
        // 984.8078 - 1600 = -615.1922 along the axis, and the right-hand offset is positive. The
        // expected values are written to four decimals and compared exactly, so the link stores
        // them rounded to that precision.
        Assert.Equal((-615.1922, 173.6482, 100d), Geometry(linked));
        // For QFU 18 the axis and side flip: -984.8078 - 1600 = -2584.8078, and the offset to the
        // left is negative.
        Assert.Equal((-2584.8078, -173.6482, 100d), Geometry(await Manager.LinkAsync(q18.Id, aerodromeObstacle.Id)));

        await Manager.LinkBackAsync(linked.Id);

        var stored = await ReadAsync<AerodromeObstacle>(aerodromeObstacle.Id);
        // Turning the rounded QFU 36 values back gives bearing 10, 1000 m and 1725 ft again.
        Assert.Equal(((short)10, 1000, 1725d), (stored.MagneticBearing, stored.DistanceInMeters, stored.ElevationInFeet));
    }
}
