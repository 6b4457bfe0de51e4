/*
 * Manages the Bombardier performance settings stored per runway QFU and joins them onto QFU
 * lookups. Create inserts a record and then calls the snapshot manager's GetOrAddAsync. Update and
 * delete call GetOrAddAsync before saving, then UnAnchorLatestSnapshotAsync with the saved
 * LastModificationTime or DeletionTime. Reads get QFUs from the QFU manager, optionally as of a
 * retrieveTime, then attach the matching Bombardier records from snapshot lists fetched per
 * runway. The departure and arrival variants wrap those reads in a QfuFilterContextInfoHelper
 * scope that carries the stage, aircraft type and any extra concerns.
 */
using JetBrains.Annotations;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using System;
using System.Collections.Generic;
using IxbeRio.AirportManagement.Bombardier.Caching;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Volo.Abp;
using Microsoft.Extensions.Localization;
using static System.String;
using System.Linq.Expressions;
using IxbeRio.ObjectsComparer;
using IxbeRio.AirportManagement.Bombardier.Managers;
using IxbeRio.AirportManagement.Localization;
using Volo.Abp.Data;

namespace IxbeRio.AirportManagement.Bombardier
{
    public class BombardierQfuManager : DomainService, IBombardierQfuManager
    {
        /// <summary>
        /// Every dependency is resolved through LazyServiceProvider on first access, so the class
        /// needs no constructor injection.
        /// </summary>
        protected IObjectsComparerFactory ComparerFactory => LazyServiceProvider.LazyGetRequiredService<IObjectsComparerFactory>();
        protected IStringLocalizer<AirportManagementResource> L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();
        protected IRepository<Qfu, Guid> QfuRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<Qfu, Guid>>();
        protected IRepository<BombardierQfu, Guid> BombardierQfuRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<BombardierQfu, Guid>>();
        protected IQfuManager QfuManager => LazyServiceProvider.LazyGetRequiredService<IQfuManager>();
        protected IBombardierQfuSnapshotManager BombardierQfuSnapshotManager => LazyServiceProvider.LazyGetRequiredService<IBombardierQfuSnapshotManager>();


        /// <summary>
        /// Allows only one Bombardier record per QfuId; a second create for the same QFU throws a
        /// UserFriendlyException logged at Warning level. The QFU must exist, because the
        /// repository GetAsync throws when the id is not found. airportId may be null.
        /// </summary>
        public async Task<BombardierQfu> CreateAsync([CanBeNull] Guid? airportId, Guid runwayId, Guid qfuId, BombardierFixedGrossLevelOffHeightFlag? fixedGrossLevelOffHeightFlag = null, double? grossLevelOffHeightInFeet = null, double? approachClimbGrossGradientInPercent = null, double? landingClimbGrossGradientInPercent = null)
        {
            var exist = await BombardierQfuRepository.AnyAsync(e => e.QfuId == qfuId);

            if (exist)
            {
                throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["BombardierQfu"]],
                    logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);
            }

            // The QFU code is copied onto the new record here; UpdateAsync copies it from the
            // stored record and never reads the QFU again.
            var qfu = await QfuRepository.GetAsync(qfuId);

            var bombardierQfu = new BombardierQfu(GuidGenerator.Create(), airportId, runwayId, qfuId, qfu.QfuCode, fixedGrossLevelOffHeightFlag, grossLevelOffHeightInFeet, approachClimbGrossGradientInPercent, landingClimbGrossGradientInPercent);
            // autoSave: true writes the insert to the database before the snapshot manager is
            // called with the new Id.
            await BombardierQfuRepository.InsertAsync(bombardierQfu, autoSave: true);

            await BombardierQfuSnapshotManager.GetOrAddAsync(bombardierQfu.Id);

            return bombardierQfu;
        }


        /// <summary>
        /// All four settings are replaced, so an omitted argument clears the stored value instead
        /// of keeping it. For example, passing only grossLevelOffHeightInFeet = 1500 stores 1500
        /// and sets the flag and both gradients to null.
        /// </summary>
        public async Task<BombardierQfu> UpdateAsync(Guid id, BombardierFixedGrossLevelOffHeightFlag? fixedGrossLevelOffHeightFlag = null, double? grossLevelOffHeightInFeet = null, double? approachClimbGrossGradientInPercent = null, double? landingClimbGrossGradientInPercent = null)
        {
            // The identity fields (airport, runway, QFU and code) come from the stored record and
            // are never changed by an update.
            var bombardierQfuInDb = await BombardierQfuRepository.GetAsync(id);

            // Map
            var targetBombardierQfu = new BombardierQfu(GuidGenerator.Create(), bombardierQfuInDb.AirportId, bombardierQfuInDb.RunwayId, bombardierQfuInDb.QfuId, bombardierQfuInDb.QfuCode, fixedGrossLevelOffHeightFlag, grossLevelOffHeightInFeet, approachClimbGrossGradientInPercent, landingClimbGrossGradientInPercent);

            // The target copy is built only for this comparison, with a fresh Guid. When the
            // comparer reports no difference, nothing is saved and no snapshot call is made.
            if (ComparerFactory.IsEqual(targetBombardierQfu, bombardierQfuInDb))
            {
                return bombardierQfuInDb;
            }

            // This runs before the fields are overwritten below.
            await BombardierQfuSnapshotManager.GetOrAddAsync(id);

            bombardierQfuInDb.FixedGrossLevelOffHeightFlag = fixedGrossLevelOffHeightFlag;
            bombardierQfuInDb.GrossLevelOffHeightInFeet = grossLevelOffHeightInFeet;
            bombardierQfuInDb.ApproachClimbGrossGradientInPercent = approachClimbGrossGradientInPercent;
            bombardierQfuInDb.LandingClimbGrossGradientInPercent = landingClimbGrossGradientInPercent;


            // Saving immediately lets ABP auditing stamp LastModificationTime, which the next line
            // reads with the null-forgiving operator.
            await BombardierQfuRepository.UpdateAsync(bombardierQfuInDb, autoSave: true);

            // The modification time just written is passed so the snapshot manager can close its
            // latest snapshot at that moment.
            await BombardierQfuSnapshotManager.UnAnchorLatestSnapshotAsync(id, bombardierQfuInDb.LastModificationTime!.Value);

            return bombardierQfuInDb;
        }


        /// <summary>
        /// Throws if the id is not found. The snapshot call comes before the delete. Reading
        /// DeletionTime afterwards relies on the delete being a soft delete that stamps that time
        /// on save.
        /// </summary>
        public async Task DeleteAsync(Guid id)
        {
            var bombardierQfu = await BombardierQfuRepository.GetAsync(id);
            await BombardierQfuSnapshotManager.GetOrAddAsync(id);
            await BombardierQfuRepository.DeleteAsync(bombardierQfu, autoSave: true);
            await BombardierQfuSnapshotManager.UnAnchorLatestSnapshotAsync(id, bombardierQfu.DeletionTime!.Value);
        }


        /// <summary>
        /// Unlike DeleteAsync, a QFU with no Bombardier record is not an error; the method simply
        /// returns.
        /// </summary>
        public async Task DeleteByQfuIdAsync(Guid qfuId)
        {
            var bombardierQfu = await BombardierQfuRepository.FindAsync(e => e.QfuId == qfuId);
            if (bombardierQfu == null)
            {
                return;
            }

            await BombardierQfuSnapshotManager.GetOrAddAsync(bombardierQfu.Id);

            await BombardierQfuRepository.DeleteAsync(bombardierQfu, autoSave: true);

            await BombardierQfuSnapshotManager.UnAnchorLatestSnapshotAsync(bombardierQfu.Id, bombardierQfu.DeletionTime!.Value);
        }


        /// <summary>
        /// Removes every record on the runway whose QfuId is absent from qfuIds. For example, with
        /// records for QFUs A, B and C and qfuIds = {A}, B and C are deleted; with an empty qfuIds,
        /// every record on the runway goes.
        /// </summary>
        public async Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds)
        {
            var query = (await BombardierQfuRepository.GetQueryableAsync())
                .Where(e => e.RunwayId == runwayId && !qfuIds.Contains(e.QfuId));

            // When nothing matches, no snapshot calls and no delete are made.
            var bombardierQfus = await AsyncExecuter.ToListAsync(query);
            if (bombardierQfus.Any())
            {
                foreach (var bombardierQfu in bombardierQfus)
                {
                    await BombardierQfuSnapshotManager.GetOrAddAsync(bombardierQfu.Id);
                }

                // DeleteManyAsync saves at once, so DeletionTime can be read right after; every
                // snapshot is taken before any delete so none of them is missed.
                await BombardierQfuRepository.DeleteManyAsync(bombardierQfus, autoSave: true);

                foreach (var bombardierQfu in bombardierQfus)
                {
                    await BombardierQfuSnapshotManager.UnAnchorLatestSnapshotAsync(bombardierQfu.Id, bombardierQfu.DeletionTime!.Value);
                }
            }
        }

        /// <summary>
        /// The same retrieveTime goes to the QFU lookup and to the snapshot lookup, so QFUs and
        /// Bombardier settings are read for the same moment.
        /// </summary>
        public async Task<List<BombardierQfuWithQfuCacheItem>> GetQfusAsync(Guid runwayId, DateTime? retrieveTime = null)
        {
            var qfus = await QfuManager.GetQfusAsync(runwayId, retrieveTime);

            return await MapToBombardierQfuWithQfusAsync(qfus, retrieveTime);
        }


        public async Task<List<BombardierQfuWithQfuCacheItem>> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime = null)
        {
            var qfus = await QfuManager.GetAvailableQfusAsync(runwayId, retrieveTime);

            return await MapToBombardierQfuWithQfusAsync(qfus, retrieveTime);
        }


        /// <summary>
        /// A null extraConcerns becomes an empty dictionary. The filter carries the departure
        /// stage, aircraft type and EOSID type, and is set through QfuFilterContextInfoHelper
        /// around the call. The filtered and unfiltered paths therefore share
        /// GetAvailableQfusAsync, and no filter is passed as a parameter.
        /// </summary>
        public Task<List<BombardierQfuWithQfuCacheItem>> GetAvailableDepartureQfusAsync(Guid runwayId, Guid aircraftTypeId, RunwayEosidType runwayEosidType, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null)
        {
            var filter = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Departure,
                AircraftTypeId = aircraftTypeId,
                RunwayEosidType = runwayEosidType,
                ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary()
            };

            using (QfuFilterContextInfoHelper.Use(filter))
            {
                return GetAvailableQfusAsync(runwayId, retrieveTime);
            }
        }


        /// <summary>
        /// Same as the departure variant, but with the arrival stage and no EOSID type on the
        /// filter.
        /// </summary>
        public Task<List<BombardierQfuWithQfuCacheItem>> GetAvailableArrivalQfusAsync(Guid runwayId, Guid aircraftTypeId, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null)
        {
            var filter = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Arrival,
                AircraftTypeId = aircraftTypeId,
                ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary()
            };

            using (QfuFilterContextInfoHelper.Use(filter))
            {
                return GetAvailableQfusAsync(runwayId, retrieveTime);
            }
        }


        /// <summary>
        /// Looks up QFUs by airport ICAO identifier rather than by runway, then attaches the
        /// Bombardier records.
        /// </summary>
        public async Task<List<BombardierQfuWithRunwayCacheItem>> GetQfuWithRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime)
        {
            var qfuWithRunways = await QfuManager.GetQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);

            return await MapToBombardierQfuWithRunwaysAsync(qfuWithRunways, retrieveTime);
        }


        /// <summary>
        /// Uses the QFU manager's available-QFU lookup, which the departure and arrival variants
        /// below call inside their filter scopes.
        /// </summary>
        public async Task<List<BombardierQfuWithRunwayCacheItem>> GetAvailableQfuWithRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime)
        {
            var qfuWithRunways = await QfuManager.GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);

            return await MapToBombardierQfuWithRunwaysAsync(qfuWithRunways, retrieveTime);
        }


        /// <summary>
        /// Departure filter as in GetAvailableDepartureQfusAsync, applied to the airport-wide
        /// lookup.
        /// </summary>
        public Task<List<BombardierQfuWithRunwayCacheItem>> GetAvailableDepartureQfuWithRunwaysAsync(string airportIcaoIdentifier, Guid aircraftTypeId, RunwayEosidType runwayEosidType, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null)
        {
            var filter = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Departure,
                AircraftTypeId = aircraftTypeId,
                RunwayEosidType = runwayEosidType,
                ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary()
            };

            using (QfuFilterContextInfoHelper.Use(filter))
            {
                return GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);
            }
        }


        /// <summary>
        /// Arrival filter without an EOSID type, applied to the airport-wide lookup.
        /// </summary>
        public Task<List<BombardierQfuWithRunwayCacheItem>> GetAvailableArrivalQfuWithRunwaysAsync(string airportIcaoIdentifier, Guid aircraftTypeId, ExtraPropertyDictionary? extraConcerns = null, DateTime? retrieveTime = null)
        {
            var filter = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Arrival,
                AircraftTypeId = aircraftTypeId,
                ExtraConcerns = extraConcerns ?? new ExtraPropertyDictionary()
            };

            using (QfuFilterContextInfoHelper.Use(filter))
            {
                return GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);
            }
        }


        /// <summary>
        /// Makes one snapshot query per distinct runway, not one per QFU, and indexes the results
        /// by QfuId. For example, four QFUs spread over two runways cost two GetListAsync calls.
        /// The output keeps the input order and count, and QFUs without a record get a null
        /// BombardierQfu.
        /// </summary>
        private async Task<List<BombardierQfuWithRunwayCacheItem>> MapToBombardierQfuWithRunwaysAsync(List<QfuWithRunwayCacheItem> qfuWithRunways, DateTime? retrieveTime)
        {
            var runwayIds = qfuWithRunways.Select(x => x.Runway.Id)
                .Distinct()
                .ToList();

            var bombardierQfuMap = new Dictionary<Guid, BombardierQfuCacheItem>();
            foreach (var runwayId in runwayIds)
            {
                var bombardierQfus = await BombardierQfuSnapshotManager.GetListAsync(x => x.RunwayId == runwayId, retrieveTime);
                foreach (var bombardierQfu in bombardierQfus)
                {
                    // Indexing by QfuId means that if two snapshot items share a QfuId, the later
                    // one replaces the earlier one.
                    bombardierQfuMap[bombardierQfu.QfuId] = bombardierQfu;
                }
            }


            return qfuWithRunways.Select(x => new BombardierQfuWithRunwayCacheItem
            {
                Runway = x.Runway,
                Qfu = x.Qfu,
                BombardierQfu = bombardierQfuMap.GetValueOrDefault(x.Qfu.Id),
            }).ToList();
        }


        /// <summary>
        /// Works like MapToBombardierQfuWithRunwaysAsync, but takes runway ids from
        /// QfuCacheItem.RunwayId and returns the QFU without its runway.
        /// </summary>
        private async Task<List<BombardierQfuWithQfuCacheItem>> MapToBombardierQfuWithQfusAsync(List<QfuCacheItem> qfus, DateTime? retrieveTime)
        {
            var runwayIds = qfus.Select(x => x.RunwayId)
                .Distinct()
                .ToList();

            var bombardierQfuMap = new Dictionary<Guid, BombardierQfuCacheItem>();
            foreach (var runwayId in runwayIds)
            {
                var bombardierQfus = await BombardierQfuSnapshotManager.GetListAsync(x => x.RunwayId == runwayId, retrieveTime);
                foreach (var bombardierQfu in bombardierQfus)
                {
                    bombardierQfuMap[bombardierQfu.QfuId] = bombardierQfu;
                }
            }


            return qfus.Select(qfu => new BombardierQfuWithQfuCacheItem
            {
                Qfu = qfu,
                BombardierQfu = bombardierQfuMap.GetValueOrDefault(qfu.Id),
            }).ToList();
        }
    }
}
