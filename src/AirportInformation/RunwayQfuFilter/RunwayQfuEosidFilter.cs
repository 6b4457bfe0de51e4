/*
 * Narrows a QFU list using the EOSID settings for the airport and for the aircraft type held in
 * the ambient filter context, and returns the list as is when no aircraft type is set. For
 * landing, only QFUs typed exactly as Takeoff are kept. Otherwise the EOSID type from the context,
 * or a default derived from the settings and the list, picks a branch of the switch. Every branch
 * then jumps to the shared AirportManagementSetting case, which throws if nothing is left and
 * otherwise returns the list.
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
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;

[Dependency(TryRegister = true)]
public class RunwayQfuEosidFilter : RunwayQfuFilterBase
{
    protected IStringLocalizer<AirportManagementResource> L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();

    protected IObjectMapper<AirportManagementDomainModule> ObjectMapper => LazyServiceProvider.LazyGetRequiredService<IObjectMapper<AirportManagementDomainModule>>();

    protected IQfuEosidSettingRepository QfuEosidSettingRepository => LazyServiceProvider.LazyGetRequiredService<IQfuEosidSettingRepository>();

    protected IRepository<Airport, Guid> AirportRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<Airport, Guid>>();

    protected IAirportManager AirportManager => LazyServiceProvider.LazyGetRequiredService<IAirportManager>();

    public override async Task<List<QfuCacheItem>> FilterAsync(Guid airportId, List<QfuCacheItem> qfus)
    {
        var context = QfuFilterContextInfo.GetContext();

        if (context.GetValueOrDefault<Guid?>(QfuFilterContextConcerns.AircraftTypeId) is not { } aircraftTypeId || aircraftTypeId == Guid.Empty)
        {
            return qfus;
        }

        // The ICAO identifier is fetched up front because every error path below reports it.
        var airportIcaoIdentifier = await AirportRepository.GetFilterContextAirportIcaoIdentifierAsync(airportId).ConfigureAwait(false);

        if (context.TakeoffLandingStage == TakeoffLandingStage.Landing)
        {
            // For landing the filter keeps only QFUs whose type is exactly Takeoff, dropping Both,
            // and never consults the EOSID settings.
            qfus = qfus.Where(x => x.QfuType == QfuType.Takeoff).ToList();
            if (!qfus.Any())
            {
                throw new BusinessException("AirportManagement:010004", logLevel: Microsoft.Extensions.Logging.LogLevel.Warning)
                    .WithData("airportIcaoIdentifier", airportIcaoIdentifier)
                    .WithData("reason", L["QfuEosidSetting"]);
            }

            return qfus;
        }

        // The QFUs that the EOSID settings name for this airport and aircraft type
        var eosidQfus = await QfuEosidSettingRepository.GetEosidQfusAsync(airportId, aircraftTypeId).ConfigureAwait(false);

        // Settings present give LimitRunwayEosidSetting; with no settings, any Takeoff or Both QFU
        // gives AirportRunwayStandardEosid, otherwise LimitRunwayEosidSetting; e.g. no settings
        // and only Landing QFUs choose the limit branch, which then keeps those Landing QFUs.
        var defaultRunwayEosidType = eosidQfus.Any()
            ? RunwayEosidType.LimitRunwayEosidSetting
            : qfus.Any(x => x.QfuType is QfuType.Takeoff or QfuType.Both)
                ? RunwayEosidType.AirportRunwayStandardEosid
                : RunwayEosidType.LimitRunwayEosidSetting;

        // A missing context value reads as Both, and Both is the only value that the derived
        // default replaces.
        var runwayEosidType = context.GetValueOrDefault(QfuFilterContextConcerns.RunwayEosidType, RunwayEosidType.Both);

        if (runwayEosidType == RunwayEosidType.Both)
        {
            runwayEosidType = defaultRunwayEosidType;
        }

        switch (runwayEosidType)
        {
            case RunwayEosidType.AirportRunwayStandardEosid:
                {
                    qfus = qfus.Where(x => x.QfuType is QfuType.Takeoff or QfuType.Both).ToList();
                    // The goto sends every branch through the final emptiness check instead of
                    // returning directly.
                    goto case RunwayEosidType.AirportManagementSetting;
                }
            case RunwayEosidType.LimitRunwayEosidSetting:
                {
                    // When settings exist, the result is the mapped setting QFUs themselves, not a
                    // subset of the incoming list.
                    qfus = eosidQfus.Any()
                        ? ObjectMapper.Map<List<Qfu>, List<QfuCacheItem>>(eosidQfus)
                        : qfus.Where(x => x.QfuType == QfuType.Landing).ToList();
                    goto case RunwayEosidType.AirportManagementSetting;
                }
            // The combined flag value prefers Takeoff or Both QFUs and falls back to those typed
            // exactly as Landing.
            case RunwayEosidType.AirportRunwayStandardEosid | RunwayEosidType.LimitRunwayEosidSetting:
                {
                    var standardQfus = qfus.Where(x => x.QfuType is QfuType.Takeoff or QfuType.Both).ToList();
                    if (standardQfus.Any())
                    {
                        qfus = standardQfus;
                        goto case RunwayEosidType.AirportManagementSetting;
                    }

                    qfus = qfus.Where(x => x.QfuType == QfuType.Landing).ToList();
                    goto case RunwayEosidType.AirportManagementSetting;
                }
            case RunwayEosidType.LimitRunwayEosidSettingFirst:
                {
                    // Settings come first, or Landing QFUs when there are no settings; only if
                    // that is empty does it fall back to Takeoff or Both QFUs.
                    var limitSettingQfus = eosidQfus.Any() ? ObjectMapper.Map<List<Qfu>, List<QfuCacheItem>>(eosidQfus) : qfus.Where(x => x.QfuType == QfuType.Landing).ToList();
                    qfus = limitSettingQfus.Any()
                        ? limitSettingQfus
                        : qfus.Where(x => x.QfuType is QfuType.Takeoff or QfuType.Both).ToList();
                    goto case RunwayEosidType.AirportManagementSetting;
                }
            default: throw new ArgumentOutOfRangeException(nameof(RunwayEosidType));
            // Chosen directly, this case returns the list unchanged apart from the emptiness
            // check.
            case RunwayEosidType.AirportManagementSetting:
                {
                    if (!qfus.Any())
                    {
                        // Only the limit branch gets the separate 010005 error; e.g. an empty
                        // input with no settings derives that branch, finds no Landing QFUs and
                        // ends here, while every other empty result uses 010004.
                        if (runwayEosidType == RunwayEosidType.LimitRunwayEosidSetting)
                        {
                            throw new BusinessException("AirportManagement:010005", logLevel: Microsoft.Extensions.Logging.LogLevel.Warning)
                                .WithData("airportIcaoIdentifier", airportIcaoIdentifier);
                        }

                        throw new BusinessException("AirportManagement:010004", logLevel: Microsoft.Extensions.Logging.LogLevel.Warning)
                            .WithData("airportIcaoIdentifier", airportIcaoIdentifier)
                            .WithData("reason", L["QfuEosidSetting"]);
                    }

                    return qfus;
                }
        }
    }
}
