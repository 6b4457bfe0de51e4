/*
 * Narrows a QFU list to those the available-limit manager allows for the aircraft type and takeoff
 * or landing stage held in the ambient filter context. When no aircraft type is set, the list
 * passes through untouched. When a type is set but nothing survives, a business exception reports
 * the airport ICAO identifier and a localized reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using IxbeRio.AirportManagement.Localization;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;

[Dependency(TryRegister = true)]
public class RunwayQfuAvailableLimitFilter : RunwayQfuFilterBase
{
    protected IStringLocalizer<AirportManagementResource> L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();

    protected QfuAvailableLimitManager QfuAvailableLimitManager => LazyServiceProvider.LazyGetRequiredService<QfuAvailableLimitManager>();

    public override async Task<List<QfuCacheItem>> FilterAsync(Guid airportId, List<QfuCacheItem> qfus)
    {
        var context = QfuFilterContextInfo.GetContext();
        var filteredQfus = new List<QfuCacheItem>();
        // The stage is mapped before the aircraft type check, so a stage other than takeoff or
        // landing throws even when the filter would otherwise pass the list through.
        var runwayAvailableStage = context.TakeoffLandingStage switch
        {
            TakeoffLandingStage.Takeoff => RunwayAvailableStage.Takeoff,
            TakeoffLandingStage.Landing => RunwayAvailableStage.Landing,
            _ => throw new ArgumentOutOfRangeException(nameof(TakeoffLandingStage))
        };

        if (context.GetValueOrDefault<Guid?>(QfuFilterContextConcerns.AircraftTypeId) is not { } aircraftTypeId || aircraftTypeId == Guid.Empty)
        {
            return qfus;
        }

        foreach (var qfu in qfus)
        {
            // Each QFU is checked in turn, one awaited call at a time, so the input order is kept
            // in the result.
            if (await QfuAvailableLimitManager.IsAvailableAsync(qfu.Id, aircraftTypeId, runwayAvailableStage).ConfigureAwait(false))
            {
                filteredQfus.Add(qfu);
            }
        }

        // An empty input list with an aircraft type set also ends here and throws.
        if (!filteredQfus.Any())
        {
            var airportIcaoIdentifier = context.GetValueOrDefault<string>(QfuFilterContextConcerns.AirportIcaoIdentifier);
            throw new BusinessException("AirportManagement:010004", logLevel: Microsoft.Extensions.Logging.LogLevel.Warning)
                .WithData("airportIcaoIdentifier", airportIcaoIdentifier)
                .WithData("reason", L["QfuAvailableLimit"]);
        }

        return filteredQfus;
    }
}
