/*
 * Starts only the domain module, without EF Core, to check what it registers in the container. It
 * checks that the QFU manager resolves to QfuManager, that exactly three runway QFU filters are
 * listed, and that the objects comparer treats two entities as equal when only identity and audit
 * fields differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;
using IxbeRio.ObjectsComparer;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Xunit;

namespace IxbeRio.AirportManagement.Tests;

/// <summary>
/// The domain module alone, started by the ABP host under the Autofac stand-in.
/// </summary>
public class DomainModuleTests : IDisposable
{
    /// <summary>
    /// Created once per test instance and initialized in the constructor. Each test therefore gets
    /// its own container, and Dispose shuts it down.
    /// </summary>
    private readonly IAbpApplicationWithInternalServiceProvider _application =
        AbpApplicationFactory.Create<AirportManagementDomainModule>(options => options.UseAutofac());

    public DomainModuleTests()
    {
        _application.Initialize();
    }

    public void Dispose() => _application.Dispose();

    [Fact]
    public void Qfu_manager_resolves_with_the_three_filters()
    {
        Assert.IsType<QfuManager>(_application.ServiceProvider.GetRequiredService<IQfuManager>());

        var filters = _application.ServiceProvider.GetRequiredService<IList<IRunwayQfuFilter>>();

        // Both sides are ordered by type name, so the order of registration does not affect the
        // check, but an extra or missing filter does.
        Assert.Equal(
            new[] { typeof(RemoveDisplacedThresholdRunwayQfuFilter), typeof(RunwayQfuAvailableLimitFilter), typeof(RunwayQfuEosidFilter) }.OrderBy(t => t.Name),
            filters.Select(f => f.GetType()).OrderBy(t => t.Name));
    }

    [Fact]
    public void Comparers_ignore_identity_audit_and_stamp_but_see_data()
    {
        var comparer = _application.ServiceProvider.GetRequiredService<IObjectsComparerFactory>();
        var airport = NewAirport("Alpha");
        var sameData = NewAirport("Alpha");
        sameData.CreationTime = DateTime.Now.AddDays(-1);
        sameData.LastModificationTime = DateTime.Now;
        sameData.ConcurrencyStamp = "other";

        // The id (new in each NewAirport), creation and modification times and concurrency stamp
        // all differ, yet the comparer reports equal. A different name alone makes the airports
        // unequal.
        Assert.True(comparer.IsEqual(airport, sameData));
        Assert.False(comparer.IsEqual(airport, NewAirport("Beta")));

        var qfu = NewQfu(Guid.NewGuid());
        // These QFUs differ in their own id and their runway id, and the comparer still reports
        // them equal.
        Assert.True(comparer.IsEqual(qfu, NewQfu(Guid.NewGuid())));
    }

    private static Airport NewAirport(string name) => new(Guid.NewGuid(), name, "ZZZZ", "ZZZ", 100,
        TrafficPermittedTypes.Domestic, AerodromeMilitaryOrCivilTypes.Civil, AerodromeReferenceNumericCode.Code4,
        AerodromeReferenceLetterCode.E, AerodromeFireFightingCategory.Category9, 1, 30.5, 104.2);

    private static Qfu NewQfu(Guid runwayId) => new(Guid.NewGuid(), runwayId, null, 1, 1, "01", 10, "01",
        QfuType.Both, 3000, 3000, 3000, 100, 100, 0.1);
}
