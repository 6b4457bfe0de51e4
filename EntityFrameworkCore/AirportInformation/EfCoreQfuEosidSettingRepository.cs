/*
 * Reads QFU EOSID settings through EF Core, each with its aircraft type and QFU link collections
 * loaded and its airport left-joined. The single and list reads run the joined, filtered query
 * first and then call FillQfusAsync, which attaches the QFU entities in one extra query. Qfus is
 * therefore set only after that second step. GetEosidQfusAsync answers a separate question, which
 * QFUs apply to one airport and aircraft type, and returns plain Qfu rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;

namespace IxbeRio.AirportManagement.EntityFrameworkCore.AirportInformation;

public class EfCoreQfuEosidSettingRepository : EfCoreRepository<AirportManagementDbContext, QfuEosidSetting, Guid>, IQfuEosidSettingRepository
{
    /// <summary>
    /// Newest first. The path names the setting inside the wrapper rows.
    /// </summary>
    private const string DefaultSorting = "QfuEosidSetting.CreationTime desc";

    public EfCoreQfuEosidSettingRepository(IDbContextProvider<AirportManagementDbContext> dbContextProvider)
        : base(dbContextProvider)
    {
    }

    /// <summary>
    /// The setting (with its aircraft types and QFU links) with its airport and its QFUs; null
    /// when no setting has this id.
    /// </summary>
    public virtual async Task<QfuEosidSettingWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // Loads the setting first; its QFU entities come from the second query.
        var item = await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(x => x.QfuEosidSetting.Id == id, cancellationToken);
        // A missing setting returns null without running the extra query.
        if (item != null)
        {
            // Wraps the single item in a list so the same batch loader serves both reads.
            await FillQfusAsync([item], cancellationToken);
        }

        return item;
    }

    public virtual async Task<List<QfuEosidSettingWithNavigationProperties>> GetListWithNavigationPropertiesAsync(
        string? filterText = null, bool? isEnabled = null, bool? specifyAircraftTypes = null, Guid? airportId = null,
        Guid? aircraftTypeId = null, Guid? qfuId = null,
        string? sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0, CancellationToken cancellationToken = default)
    {
        // Filtering, sorting and paging happen before the QFUs are loaded, so the extra query
        // covers only the settings on this page.
        var items = await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, isEnabled, specifyAircraftTypes, airportId, aircraftTypeId, qfuId)
            .SortAndPage(sorting, DefaultSorting, maxResultCount, skipCount, nameof(QfuEosidSettingWithNavigationProperties.QfuEosidSetting))
            .ToListAsync(cancellationToken);
        // One query for the whole page instead of one per setting.
        await FillQfusAsync(items, cancellationToken);
        return items;
    }

    public virtual async Task<long> GetCountAsync(
        string? filterText = null, bool? isEnabled = null, bool? specifyAircraftTypes = null, Guid? airportId = null,
        Guid? aircraftTypeId = null, Guid? qfuId = null, CancellationToken cancellationToken = default)
    {
        // Counts without loading QFUs, since only the number of filtered settings is needed.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, isEnabled, specifyAircraftTypes, airportId, aircraftTypeId, qfuId)
            .LongCountAsync(cancellationToken);
    }

    /// <summary>
    /// The QFUs of the airport's enabled settings that name the aircraft type or don't specify
    /// aircraft types, each once.
    /// </summary>
    public virtual async Task<List<Qfu>> GetEosidQfusAsync(Guid airportId, Guid aircraftTypeId)
    {
        var dbContext = await GetDbContextAsync();
        // Left as an IQueryable rather than a list, so the ids become a subquery and the whole
        // lookup is one database round trip. A setting with SpecifyAircraftTypes false applies to
        // every aircraft type.
        var qfuIds = (await GetQueryableAsync())
            .Where(s => s.IsEnabled && s.AirportId == airportId &&
                        (!s.SpecifyAircraftTypes || s.AircraftTypes.Any(a => a.AircraftTypeId == aircraftTypeId)))
            .SelectMany(s => s.Qfus.Select(q => q.QfuId));
        // Selecting from Qfus by id membership returns each QFU once even when several settings
        // link it: two settings that both link the same QFU give one row. No ordering is applied.
        return await dbContext.Qfus.Where(q => qfuIds.Contains(q.Id)).ToListAsync();
    }

    private async Task<IQueryable<QfuEosidSettingWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // Both link collections are loaded into the setting. The airport is a left join, so a
        // setting whose airport is missing keeps Airport null.
        return from setting in (await GetQueryableAsync()).Include(x => x.AircraftTypes).Include(x => x.Qfus)
               join airport in dbContext.Airports on setting.AirportId equals (Guid?)airport.Id into airports
               from airport in airports.DefaultIfEmpty()
               select new QfuEosidSettingWithNavigationProperties { QfuEosidSetting = setting, Airport = airport };
    }

    /// <summary>
    /// Sets each item's Qfus to the QFUs its setting links (one query for all items).
    /// </summary>
    private async Task FillQfusAsync(List<QfuEosidSettingWithNavigationProperties> items, CancellationToken cancellationToken)
    {
        var dbContext = await GetDbContextAsync();
        // With no items the id list is empty and no item is assigned.
        var settingIds = items.Select(x => x.QfuEosidSetting.Id).ToList();
        // Contains on the id list becomes an IN condition. The join to Qfus is inner, so a link
        // whose QFU row is missing is dropped rather than giving a null.
        var links = await (from link in dbContext.QfuEosidSettingQfus.Where(x => settingIds.Contains(x.QfuEosidSettingId))
                           join qfu in dbContext.Qfus on link.QfuId equals qfu.Id
                           select new { link.QfuEosidSettingId, Qfu = qfu })
            .ToListAsync(cancellationToken);
        // Matching is done in memory against the loaded links; an item with no links gets an empty
        // list, not null.
        foreach (var item in items)
        {
            item.Qfus = links.Where(x => x.QfuEosidSettingId == item.QfuEosidSetting.Id).Select(x => x.Qfu).ToList();
        }
    }

    /// <summary>
    /// A setting has no text of its own: filterText matches its airport's name or ICAO
    /// identifier. aircraftTypeId / qfuId: settings that name that aircraft type / QFU.
    /// </summary>
    private static IQueryable<QfuEosidSettingWithNavigationProperties> ApplyFilter(
        IQueryable<QfuEosidSettingWithNavigationProperties> query, string? filterText, bool? isEnabled, bool? specifyAircraftTypes,
        Guid? airportId, Guid? aircraftTypeId, Guid? qfuId)
    {
        // Translated to SQL, so a null airport gives NULL columns and the text condition just
        // doesn't match.
        var text = filterText.ToUpperOrNull();
        // aircraftTypeId and qfuId test the link collections with Any. Unlike GetEosidQfusAsync,
        // aircraftTypeId here does not let through settings with SpecifyAircraftTypes false unless
        // they list the type.
        return query
            .WhereIf(text != null, e => e.Airport.Name.ToUpper().Contains(text!) || e.Airport.IcaoIdentifier.ToUpper().Contains(text!))
            .WhereIf(isEnabled.HasValue, e => e.QfuEosidSetting.IsEnabled == isEnabled)
            .WhereIf(specifyAircraftTypes.HasValue, e => e.QfuEosidSetting.SpecifyAircraftTypes == specifyAircraftTypes)
            .WhereIf(airportId.HasValue, e => e.QfuEosidSetting.AirportId == airportId)
            .WhereIf(aircraftTypeId.HasValue, e => e.QfuEosidSetting.AircraftTypes.Any(a => a.AircraftTypeId == aircraftTypeId))
            .WhereIf(qfuId.HasValue, e => e.QfuEosidSetting.Qfus.Any(q => q.QfuId == qfuId));
    }
}
