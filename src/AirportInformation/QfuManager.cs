/*
 * Creates, updates and deletes QFU rows, and reads them back from QfuSnapshotManager by runway or
 * airport, optionally narrowed by a chain of filters. Every write pairs with snapshot calls:
 * GetOrAddAsync is called before the row changes, and UnAnchorLatestSnapshotAsync is called with
 * the save's timestamp afterwards. Reads accept an optional retrieveTime that is passed to the
 * snapshot managers. The departure and arrival variants build a QfuFilterInput and install it
 * through QfuFilterContextInfoHelper.Use. GetAvailableQfusAsync reads that context back and skips
 * all filters when none is set. The airport-level reads gather results runway by runway and throw
 * when the airport yields no QFU at all.
 */
using JetBrains.Annotations;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.Localization;
using IxbeRio.AirportManagement.AirportInformation.Managers;
using System.Collections.Generic;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;
using Volo.Abp.Domain.Entities;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using IxbeRio.ObjectsComparer;
using Volo.Abp.Domain.Repositories;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuManager : DomainService, IQfuManager
    {
        protected IStringLocalizer<AirportManagementResource> L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();
        protected IQfuRepository QfuRepository => LazyServiceProvider.LazyGetRequiredService<IQfuRepository>();
        protected IObjectsComparerFactory ComparerFactory => LazyServiceProvider.LazyGetRequiredService<IObjectsComparerFactory>();
        protected IRepository<Runway, Guid> RunwayRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<Runway, Guid>>();
        protected IQfuSnapshotManager QfuSnapshotManager => LazyServiceProvider.LazyGetRequiredService<IQfuSnapshotManager>();
        protected IRunwaySnapshotManager RunwaySnapshotManager => LazyServiceProvider.LazyGetRequiredService<IRunwaySnapshotManager>();
        protected IAirportSnapshotManager AirportSnapshotManager => LazyServiceProvider.LazyGetRequiredService<IAirportSnapshotManager>();
        /// <summary>
        /// Filters resolved from the container; GetAvailableQfusAsync runs them in list order, and
        /// each one receives the previous filter's output.
        /// </summary>
        protected IList<IRunwayQfuFilter> QfuFilters => LazyServiceProvider.LazyGetRequiredService<IList<IRunwayQfuFilter>>();

        /// <summary>
        /// Rejects a duplicate, copies AirportId and RunwayCode from the parent runway, assigns the
        /// next QfuCode, saves the row and then records its first snapshot.
        /// </summary>
        public async Task<Qfu> CreateAsync(
            Guid runwayId,
            [NotNull] string runwayIdentifier,
            short magneticBearing,
            [NotNull] string ident,
            QfuType qfuType,
            int toraInMeters,
            int asdaInMeters,
            int todaInMeters,
            double runwayEndElevationInFeet,
            double thresholdElevationInFeet,
            double slopeInPercent,
            int? ldaInMeters = null,
            double? thresholdLatitude = null,
            double? thresholdLongitude = null,
            int? takeoffShiftInMeters = null,
            EntryAngle? entryAngle = null,
            RunwaySurface? takeoffRunwaySurface = null,
            RunwaySurface? stopwayRunwaySurface = null,
            RunwaySurface? landingRunwaySurface = null
            )
        {
            // A duplicate is the same runwayId, runwayIdentifier and ident together; the same
            // ident on another runway or runway identifier is allowed.
            if (await QfuRepository.AnyAsync(x => x.RunwayId == runwayId && x.RunwayIdentifier == runwayIdentifier && x.Ident == ident).ConfigureAwait(false))
            {
                throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["Runway"]]);
            }

            // GetAsync throws when no runway has this id, so no QFU can be created for a missing
            // runway.
            var runway = await RunwayRepository.GetAsync(runwayId).ConfigureAwait(false);
            // The code is one above the highest existing QfuCode across all QFUs, not per runway.
            // For example, if the codes go up to 7, the new code is 8; with no rows,
            // GetMaxQfuCodeAsync returns 0 and the first code is 1.
            var qfuCode = await GetMaxQfuCodeAsync().ConfigureAwait(false) + 1;

            var qfu = new Qfu(
                GuidGenerator.Create(),
                runwayId,
                runway.AirportId,
                qfuCode,
                runway.RunwayCode,
                runwayIdentifier,
                magneticBearing,
                ident,
                qfuType,
                toraInMeters,
                asdaInMeters,
                todaInMeters,
                runwayEndElevationInFeet,
                thresholdElevationInFeet,
                slopeInPercent,
                ldaInMeters,
                thresholdLatitude,
                thresholdLongitude,
                takeoffShiftInMeters,
                entryAngle,
                takeoffRunwaySurface,
                stopwayRunwaySurface,
                landingRunwaySurface);
            // autoSave writes the row immediately, so the snapshot below is taken from a stored
            // QFU with its CreationTime.
            await QfuRepository.InsertAsync(qfu, autoSave: true).ConfigureAwait(false);

            await QfuSnapshotManager.GetOrAddAsync(qfu.Id, qfu.CreationTime).ConfigureAwait(false);

            return qfu;
        }

        /// <summary>
        /// Only the measured and surface fields can change; runway, airport, codes, runway
        /// identifier, ident and QFU type are always kept from the stored row.
        /// </summary>
        public async Task<Qfu> UpdateAsync(
            [NotNull] Guid id,
            short magneticBearing,
            int toraInMeters,
            int asdaInMeters,
            int todaInMeters,
            double runwayEndElevationInFeet,
            double thresholdElevationInFeet,
            double slopeInPercent,
            int? ldaInMeters = null,
            double? thresholdLatitude = null,
            double? thresholdLongitude = null,
            int? takeoffShiftInMeters = null,
            EntryAngle? entryAngle = null,
            RunwaySurface? takeoffRunwaySurface = null,
            RunwaySurface? stopwayRunwaySurface = null,
            RunwaySurface? landingRunwaySurface = null
            )
        {
            var qfuInDb = await QfuRepository.GetAsync(id).ConfigureAwait(false);

            // A throwaway candidate made from the stored identity fields plus the new values, used
            // only for the comparison below and never saved.
            var qfu = new Qfu(
                GuidGenerator.Create(),
                qfuInDb.RunwayId,
                qfuInDb.AirportId,
                qfuInDb.QfuCode,
                qfuInDb.RunwayCode,
                qfuInDb.RunwayIdentifier,
                magneticBearing,
                qfuInDb.Ident,
                qfuInDb.QfuType,
                toraInMeters,
                asdaInMeters,
                todaInMeters,
                runwayEndElevationInFeet,
                thresholdElevationInFeet,
                slopeInPercent,
                ldaInMeters,
                thresholdLatitude,
                thresholdLongitude,
                takeoffShiftInMeters,
                entryAngle,
                takeoffRunwaySurface,
                stopwayRunwaySurface,
                landingRunwaySurface);

            // When the comparer finds the candidate equal to the stored row, the method returns
            // before any snapshot call or database write.
            if (ComparerFactory.IsEqual(qfu, qfuInDb))
            {
                return qfuInDb;
            }

            // The snapshot is taken before the fields are overwritten, so it holds the state prior
            // to this update.
            await QfuSnapshotManager.GetOrAddAsync(id).ConfigureAwait(false);

            qfuInDb.MagneticBearing = magneticBearing;
            qfuInDb.ToraInMeters = toraInMeters;
            qfuInDb.AsdaInMeters = asdaInMeters;
            qfuInDb.TodaInMeters = todaInMeters;
            qfuInDb.LdaInMeters = ldaInMeters;
            qfuInDb.RunwayEndElevationInFeet = runwayEndElevationInFeet;
            qfuInDb.ThresholdElevationInFeet = thresholdElevationInFeet;
            qfuInDb.SlopeInPercent = slopeInPercent;
            qfuInDb.ThresholdLatitude = thresholdLatitude;
            qfuInDb.ThresholdLongitude = thresholdLongitude;
            qfuInDb.TakeoffShiftInMeters = takeoffShiftInMeters;
            qfuInDb.EntryAngle = entryAngle;
            qfuInDb.TakeoffRunwaySurface = takeoffRunwaySurface;
            qfuInDb.StopwayRunwaySurface = stopwayRunwaySurface;
            qfuInDb.LandingRunwaySurface = landingRunwaySurface;

            // The save must complete before the next call, because it reads LastModificationTime
            // and dereferences it with the null-forgiving operator.
            qfuInDb = await QfuRepository.UpdateAsync(qfuInDb, autoSave: true).ConfigureAwait(false);

            // The latest snapshot is un-anchored at the moment the update was saved.
            await QfuSnapshotManager.UnAnchorLatestSnapshotAsync(id, qfuInDb.LastModificationTime!.Value).ConfigureAwait(false);

            return qfuInDb;
        }

        /// <summary>
        /// Follows the same snapshot, change, un-anchor order as UpdateAsync. GetAsync throws when
        /// the id does not exist.
        /// </summary>
        public async Task DeleteAsync(
            [NotNull] Guid id)
        {
            var qfu = await QfuRepository.GetAsync(id).ConfigureAwait(false);
            await QfuSnapshotManager.GetOrAddAsync(id).ConfigureAwait(false);
            await QfuRepository.DeleteAsync(qfu, autoSave: true).ConfigureAwait(false);
            // The deletion timestamp is read from the in-memory entity after the delete. This
            // requires the delete to set DeletionTime, or the .Value access throws.
            await QfuSnapshotManager.UnAnchorLatestSnapshotAsync(id, qfu.DeletionTime!.Value).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes every QFU of the runway whose id is not in qfuIds. For example, if a runway has
        /// QFUs A, B and C and qfuIds is {A}, then B and C are deleted; an empty qfuIds deletes all
        /// of the runway's QFUs.
        /// </summary>
        public async Task DeleteAllExceptGivenIdsAsync([NotNull] Guid runwayId, [NotNull] IEnumerable<Guid> qfuIds)
        {
            // qfuIds is used inside the query expression, so the query provider enumerates it when
            // the query runs.
            var query = (await QfuRepository.GetQueryableAsync().ConfigureAwait(false)).Where(e => e.RunwayId == runwayId && !qfuIds.Contains(e.Id));

            var qfus = await AsyncExecuter.ToListAsync(query).ConfigureAwait(false);

            // All snapshots are taken before the single batch delete, and all un-anchors happen
            // after it, so each QFU's pre-delete state is recorded before any row is removed.
            if (qfus.Any())
            {
                foreach (var qfu in qfus)
                {
                    await QfuSnapshotManager.GetOrAddAsync(qfu.Id).ConfigureAwait(false);
                }

                await QfuRepository.DeleteManyAsync(qfus, autoSave: true)
                    .ConfigureAwait(false);

                foreach (var qfu in qfus)
                {
                    await QfuSnapshotManager.UnAnchorLatestSnapshotAsync(qfu.Id, qfu.DeletionTime!.Value).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Unfiltered read: every snapshot QFU of the runway, whether or not a filter context is
        /// active.
        /// </summary>
        public Task<List<QfuCacheItem>> GetQfusAsync([NotNull] Guid runwayId, DateTime? retrieveTime = null)
        {
            return QfuSnapshotManager.GetListAsync(x => x.RunwayId == runwayId, retrieveTime);
        }

        /// <summary>
        /// Reads the runway's QFUs and then narrows them with every filter, but only when a filter
        /// context is set by one of the departure or arrival methods.
        /// </summary>
        public async Task<List<QfuCacheItem>> GetAvailableQfusAsync([NotNull] Guid runwayId, DateTime? retrieveTime = null)
        {
            var qfus = await QfuSnapshotManager.GetListAsync(x => x.RunwayId == runwayId, retrieveTime).ConfigureAwait(false);

            var context = QfuFilterContextInfo.GetContextOrNull();
            if (context == null)
            {
                return qfus;
            }

            // The runway snapshot is loaded only to supply AirportId to the filters, and only on
            // the filtered path.
            var runway = await RunwaySnapshotManager.GetOrAddAsync(runwayId, retrieveTime).ConfigureAwait(false);

            foreach (var qfuFilter in QfuFilters)
            {
                qfus = await qfuFilter.FilterAsync(runway.AirportId, qfus).ConfigureAwait(false);
            }
            return qfus;
        }

        /// <summary>
        /// Departure variant: the input carries the stage, the aircraft type and the EOSID type for
        /// the filters.
        /// </summary>
        public Task<List<QfuCacheItem>> GetAvailableDepartureQfusAsync(
            [NotNull] Guid runwayId,
            [NotNull] Guid aircraftTypeId,
            RunwayEosidType runwayEosidType,
            ExtraPropertyDictionary? extraConcerns = null,
            DateTime? retrieveTime = null)
        {
            var input = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Departure,
                AircraftTypeId = aircraftTypeId,
                RunwayEosidType = runwayEosidType,
            };
            // A missing extraConcerns becomes an empty dictionary, so filters always receive a
            // non-null ExtraConcerns.
            input.ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary();

            using (QfuFilterContextInfoHelper.Use(input))
            {
                return GetAvailableQfusAsync(runwayId, retrieveTime);
            }
        }

        /// <summary>
        /// Arrival variant: unlike departure, it sets no RunwayEosidType.
        /// </summary>
        public Task<List<QfuCacheItem>> GetAvailableArrivalQfusAsync(
            Guid runwayId,
            Guid aircraftTypeId,
            ExtraPropertyDictionary? extraConcerns = null,
            DateTime? retrieveTime = null)
        {
            var input = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Arrival,
                AircraftTypeId = aircraftTypeId,
            };
            input.ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary();

            using (QfuFilterContextInfoHelper.Use(input))
            {
                return GetAvailableQfusAsync(runwayId, retrieveTime);
            }
        }

        /// <summary>
        /// Looks up the airport by ICAO identifier, lists its runways, and pairs each unfiltered
        /// QFU with its runway.
        /// </summary>
        public async Task<List<QfuWithRunwayCacheItem>> GetQfuWithRunwaysAsync([NotNull] string airportIcaoIdentifier, DateTime? retrieveTime = null)
        {
            var airport = await AirportSnapshotManager.GetOrAddAsync(x => x.IcaoIdentifier == airportIcaoIdentifier, retrieveTime).ConfigureAwait(false);
            var qfuWithRunways = new List<QfuWithRunwayCacheItem>();

            var runways = await RunwaySnapshotManager.GetListAsync(x => x.AirportId == airport.Id, retrieveTime).ConfigureAwait(false);

            foreach (var runway in runways)
            {
                var qfus = await GetQfusAsync(runway.Id, retrieveTime).ConfigureAwait(false);
                qfuWithRunways.AddRange(qfus.Select(qfu =>
                {
                    return new QfuWithRunwayCacheItem
                    {
                        Qfu = qfu,
                        Runway = runway
                    };
                }));
            }

            // The exception is thrown both when the airport has no runways and when its runways
            // have no QFUs.
            if (!qfuWithRunways.Any())
            {
                throw new BusinessException("AirportManagement:010002").WithData("airportIcaoIdentifier", airportIcaoIdentifier);
            }

            return qfuWithRunways;
        }

        /// <summary>
        /// Same as GetQfuWithRunwaysAsync, but each runway goes through GetAvailableQfusAsync, so
        /// any active filter context applies.
        /// </summary>
        public async Task<List<QfuWithRunwayCacheItem>> GetAvailableQfuWithRunwaysAsync([NotNull] string airportIcaoIdentifier, DateTime? retrieveTime = null)
        {
            var airport = await AirportSnapshotManager.GetOrAddAsync(x => x.IcaoIdentifier == airportIcaoIdentifier, retrieveTime).ConfigureAwait(false);
            var qfuWithRunways = new List<QfuWithRunwayCacheItem>();

            var runways = await RunwaySnapshotManager.GetListAsync(x => x.AirportId == airport.Id, retrieveTime).ConfigureAwait(false);

            foreach (var runway in runways)
            {
                var qfus = await GetAvailableQfusAsync(runway.Id, retrieveTime).ConfigureAwait(false);
                qfuWithRunways.AddRange(qfus.Select(qfu =>
                {
                    return new QfuWithRunwayCacheItem
                    {
                        Qfu = qfu,
                        Runway = runway
                    };
                }));
            }

            // Here an empty result can also mean the filters removed every QFU, and that raises
            // the same error code.
            if (!qfuWithRunways.Any())
            {
                throw new BusinessException("AirportManagement:010002").WithData("airportIcaoIdentifier", airportIcaoIdentifier);
            }

            return qfuWithRunways;
        }

        /// <summary>
        /// Airport-wide departure read: installs the departure filter input around the
        /// airport-level filtered read.
        /// </summary>
        public Task<List<QfuWithRunwayCacheItem>> GetAvailableDepartureQfuWithRunwaysAsync(
            [NotNull] string airportIcaoIdentifier,
            [NotNull] Guid aircraftTypeId,
            RunwayEosidType runwayEosidType,
            ExtraPropertyDictionary? extraConcerns = null,
            DateTime? retrieveTime = null)
        {
            var input = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Departure,
                AircraftTypeId = aircraftTypeId,
                RunwayEosidType = runwayEosidType,
            };
            input.ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary();

            using (QfuFilterContextInfoHelper.Use(input))
            {
                return GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);
            }
        }

        /// <summary>
        /// Airport-wide arrival read, with the arrival stage and no EOSID type.
        /// </summary>
        public Task<List<QfuWithRunwayCacheItem>> GetAvailableArrivalQfuWithRunwaysAsync(
            [NotNull] string airportIcaoIdentifier,
            [NotNull] Guid aircraftTypeId,
            ExtraPropertyDictionary? extraConcerns = null,
            DateTime? retrieveTime = null)
        {
            var input = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Arrival,
                AircraftTypeId = aircraftTypeId,
            };
            input.ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary();

            using (QfuFilterContextInfoHelper.Use(input))
            {
                return GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);
            }
        }
        /// <summary>
        /// Checks for any row first, so an empty table yields 0 instead of calling MaxAsync over no
        /// rows.
        /// </summary>
        private async Task<int> GetMaxQfuCodeAsync()
        {
            if (!await QfuRepository.AnyAsync().ConfigureAwait(false))
            {
                return 0;
            }
            return await QfuRepository.MaxAsync(x => x.QfuCode).ConfigureAwait(false);
        }
    }
}
