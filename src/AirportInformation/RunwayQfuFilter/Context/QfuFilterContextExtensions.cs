/*
 * Returns the ICAO identifier of an airport from the active QFU filter context. The airport is
 * loaded through the repository only when the context has no value stored under that concern. The
 * result is cached there for later calls in the same scope.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

public static class QfuFilterContextExtensions
{
    public static async Task<string> GetFilterContextAirportIcaoIdentifierAsync(this IRepository<Airport, Guid> airportRepository, Guid airportId)
    {
        // Throws when no context is active.
        var context = QfuFilterContextInfo.GetContext();

        var existed = context.GetValueOrDefault<string>(QfuFilterContextConcerns.AirportIcaoIdentifier);
        if (!existed.IsNullOrWhiteSpace())
        {
            return existed;
        }
         
        return await context.GetOrAddValueAsync(QfuFilterContextConcerns.AirportIcaoIdentifier, async () =>
        {
            var airport = await airportRepository.GetAsync(airportId).ConfigureAwait(false);
            return airport.IcaoIdentifier;
        }).ConfigureAwait(false);
    }
}
