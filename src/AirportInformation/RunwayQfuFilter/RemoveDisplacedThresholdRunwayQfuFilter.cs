/*
 * A QFU filter that removes every QFU of type DisplacedThreshold from the list it is given. If
 * nothing remains, it throws a BusinessException with code "AirportManagement:010004", the airport
 * ICAO identifier read from the ambient filter context and a localized reason. The airportId
 * argument is not used.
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

/// <summary>
/// TryRegister registers this filter only when no other registration for the service already
/// exists.
/// </summary>
[Dependency(TryRegister = true)]
public class RemoveDisplacedThresholdRunwayQfuFilter : RunwayQfuFilterBase
{
    protected IStringLocalizer<AirportManagementResource> L =>
        LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();

    public override async Task<List<QfuCacheItem>> FilterAsync(Guid airportId, List<QfuCacheItem> qfus)
    {
        qfus = qfus.Where(x => x.QfuType != QfuType.DisplacedThreshold).ToList();

        if (!qfus.Any())
        {
            // The ICAO identifier comes from the ambient filter context and may be null if the
            // context lacks it.
            var airportIcaoIdentifier = QfuFilterContextInfo.GetContext()
                .GetValueOrDefault<string?>(QfuFilterContextConcerns.AirportIcaoIdentifier);
            throw new BusinessException("AirportManagement:010004")
                .WithData("airportIcaoIdentifier", airportIcaoIdentifier)
                .WithData("reason", L["NoFullLengthRunways"]);
        }

        // The work is synchronous; Task.FromResult only wraps the filtered list to fit the async
        // signature.
        return await Task.FromResult(qfus).ConfigureAwait(false);
    }
}
