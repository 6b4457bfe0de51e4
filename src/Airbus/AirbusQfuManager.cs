/*
 * Manages the aircraft-specific settings attached to each runway QFU: creating, updating and
 * deleting them while keeping their snapshot history, and joining them to QFU lists for lookup.
 * Every write follows the same order. It ensures a snapshot exists for the record, saves the
 * change immediately, then unanchors the latest snapshot at the audit time the save produced. The
 * read methods ask QfuManager for the QFUs, then load the matching settings per runway from the
 * snapshot manager at an optional point in time. Departure and arrival variants only set a filter
 * context before delegating to the general "available" lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation;
using IxbeRio.AirportManagement.AirportInformation.Caching;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using IxbeRio.AirportManagement.Airbus.Caching;
using IxbeRio.AirportManagement.Airbus.Managers;
using IxbeRio.AirportManagement.Localization;
using IxbeRio.EntitySnapshot.Manager;
using Microsoft.Extensions.Localization;
using IxbeRio.ObjectsComparer;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.Airbus
{
    /// <summary>
    /// Domain service whose collaborators are resolved lazily through LazyServiceProvider, so each
    /// dependency is fetched on first use rather than injected through a constructor.
    /// </summary>
    public class AirbusQfuManager : DomainService, IAirbusQfuManager
    {
        /// <summary>
        /// Used only by UpdateAsync to decide whether the submitted values differ from the stored
        /// record.
        /// </summary>
        protected IObjectsComparerFactory ComparerFactory => LazyServiceProvider.LazyGetRequiredService<IObjectsComparerFactory>();

        protected IStringLocalizer<AirportManagementResource> L => LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();

        protected IRepository<Qfu, Guid> QfuRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<Qfu, Guid>>();

        protected IRepository<AirbusQfu, Guid> AirbusQfuRepository => LazyServiceProvider.LazyGetRequiredService<IRepository<AirbusQfu, Guid>>();

        protected IQfuManager QfuManager => LazyServiceProvider.LazyGetRequiredService<IQfuManager>();

        /// <summary>
        /// Keeps the version history of AirbusQfu records; every create, update and delete below
        /// goes through it, and the read methods query it instead of the repository.
        /// </summary>
        protected IAirbusQfuSnapshotManager AirbusQfuSnapshotManager => LazyServiceProvider.LazyGetRequiredService<IAirbusQfuSnapshotManager>();

        public async Task<AirbusQfu> CreateAsync(
            Guid? airportId,
            Guid runwayId,
            Guid qfuId,
            V2Type v2MinType,
            V2Type v2MaxType,
            bool enableAecgComputation,
            GoAroundMethod? goAroundMethod,
            bool gaSpeedOptimizationFlag,
            double? v2MinValue = default,
            double? v2MaxValue = default,
            double? minEoAccHeightInFeet = default,
            double? transitionAltitudeInFeet = default,
            double? thrustReductionHeightInFeet = default,
            double? accHeightInFeet = default,
            double? initialClimbSpeedInKt = default,
            double? speedLimitAltitudeInFeet = default,
            double? finalClimbSpeedInKt = default,
            double? ilsGlideSlopeInDegrees = default,
            double? gaGradientInPercent = default,
            double? deltaHeightInFeet = default,
            double? targetAltitudeInFeet = default,
            double? decisionAltitudeInFeet = default,
            double? minGaAccHeightInFeet = default,
            double? maxGaKvSpeedRatio = default,
            double? maxGaDistanceInMeters = default)
        {
            // At most one settings record may exist per QFU, so a second create for the same qfuId
            // is refused with a localized message logged only as a warning.
            if (await AirbusQfuRepository.AnyAsync(e => e.QfuId == qfuId).ConfigureAwait(false))
                throw new UserFriendlyException(
                    L["GivenEntityAlreadyExist", L["AirbusQfu"]],
                    logLevel: Microsoft.Extensions.Logging.LogLevel.Warning);

            // GetAsync throws if the QFU does not exist; the QFU is loaded only to copy its code
            // onto the new record.
            var qfu = await QfuRepository.GetAsync(qfuId).ConfigureAwait(false);
            var airbusQfu = new AirbusQfu(
                GuidGenerator.Create(),
                airportId,
                runwayId,
                qfuId,
                qfu.QfuCode,
                v2MinType,
                v2MaxType,
                enableAecgComputation,
                gaSpeedOptimizationFlag,
                goAroundMethod,
                v2MinValue,
                v2MaxValue,
                minEoAccHeightInFeet,
                transitionAltitudeInFeet,
                thrustReductionHeightInFeet,
                accHeightInFeet,
                initialClimbSpeedInKt,
                speedLimitAltitudeInFeet,
                finalClimbSpeedInKt,
                ilsGlideSlopeInDegrees,
                gaGradientInPercent,
                deltaHeightInFeet,
                targetAltitudeInFeet,
                decisionAltitudeInFeet,
                minGaAccHeightInFeet,
                maxGaKvSpeedRatio,
                maxGaDistanceInMeters
            );

            // Saved immediately so the row exists before the snapshot manager is asked to record
            // it.
            await AirbusQfuRepository.InsertAsync(airbusQfu,true).ConfigureAwait(false);
            // Taken after the insert, so the first snapshot holds the values just created.
            await AirbusQfuSnapshotManager.GetOrAddAsync(airbusQfu.Id).ConfigureAwait(false);
            return airbusQfu;
        }

        public async Task<AirbusQfu> UpdateAsync(
            Guid id,
            V2Type v2MinType,
            V2Type v2MaxType,
            bool enableAecgComputation,
            GoAroundMethod? goAroundMethod,
            bool gaSpeedOptimizationFlag,
            double? v2MinValue = default,
            double? v2MaxValue = default,
            double? minEoAccHeightInFeet = default,
            double? transitionAltitudeInFeet = default,
            double? thrustReductionHeightInFeet = default,
            double? accHeightInFeet = default,
            double? initialClimbSpeedInKt = default,
            double? speedLimitAltitudeInFeet = default,
            double? finalClimbSpeedInKt = default,
            double? ilsGlideSlopeInDegrees = default,
            double? gaGradientInPercent = default,
            double? deltaHeightInFeet = default,
            double? targetAltitudeInFeet = default,
            double? decisionAltitudeInFeet = default,
            double? minGaAccHeightInFeet = default,
            double? maxGaKvSpeedRatio = default,
            double? maxGaDistanceInMeters = default)
        {
            // Throws if no record has this id, so an update never creates a record.
            var airbusQfuInDb = await AirbusQfuRepository.GetAsync(id).ConfigureAwait(false);
            // A throwaway candidate built from the stored airport, runway, QFU and code plus the
            // new values; it is never inserted and serves only the comparison below.
            var airbusQfu = new AirbusQfu(
                GuidGenerator.Create(),
                airbusQfuInDb.AirportId,
                airbusQfuInDb.RunwayId,
                airbusQfuInDb.QfuId,
                airbusQfuInDb.QfuCode,
                v2MinType,
                v2MaxType,
                enableAecgComputation,
                gaSpeedOptimizationFlag,
                goAroundMethod,
                v2MinValue,
                v2MaxValue,
                minEoAccHeightInFeet,
                transitionAltitudeInFeet,
                thrustReductionHeightInFeet,
                accHeightInFeet,
                initialClimbSpeedInKt,
                speedLimitAltitudeInFeet,
                finalClimbSpeedInKt,
                ilsGlideSlopeInDegrees,
                gaGradientInPercent,
                deltaHeightInFeet,
                targetAltitudeInFeet,
                decisionAltitudeInFeet,
                minGaAccHeightInFeet,
                maxGaKvSpeedRatio,
                maxGaDistanceInMeters
            );

            // When nothing differs the method returns the stored entity untouched, so no save, no
            // audit time change and no snapshot activity happen.
            if (ComparerFactory.IsEqual(airbusQfu, airbusQfuInDb))
                return airbusQfuInDb;

            // Called while the entity still holds its old values, so a snapshot of the state
            // before the change exists before any field is overwritten.
            await AirbusQfuSnapshotManager.GetOrAddAsync(id)
                .ConfigureAwait(false);

            // Only the editable values are copied; airport, runway, QFU and code stay as stored.
            airbusQfuInDb.V2MinType = v2MinType;
            airbusQfuInDb.V2MaxType = v2MaxType;
            airbusQfuInDb.EnableAecgComputation = enableAecgComputation;
            airbusQfuInDb.GoAroundMethod = goAroundMethod;
            airbusQfuInDb.GaSpeedOptimizationFlag = gaSpeedOptimizationFlag;
            airbusQfuInDb.V2MinValue = v2MinValue;
            airbusQfuInDb.V2MaxValue = v2MaxValue;
            airbusQfuInDb.MinEoAccHeightInFeet = minEoAccHeightInFeet;
            airbusQfuInDb.TransitionAltitudeInFeet = transitionAltitudeInFeet;
            airbusQfuInDb.ThrustReductionHeightInFeet = thrustReductionHeightInFeet;
            airbusQfuInDb.AccHeightInFeet = accHeightInFeet;
            airbusQfuInDb.InitialClimbSpeedInKt = initialClimbSpeedInKt;
            airbusQfuInDb.SpeedLimitAltitudeInFeet = speedLimitAltitudeInFeet;
            airbusQfuInDb.FinalClimbSpeedInKt = finalClimbSpeedInKt;
            airbusQfuInDb.IlsGlideSlopeInDegrees = ilsGlideSlopeInDegrees;
            airbusQfuInDb.GaGradientInPercent = gaGradientInPercent;
            airbusQfuInDb.DeltaHeightInFeet = deltaHeightInFeet;
            airbusQfuInDb.TargetAltitudeInFeet = targetAltitudeInFeet;
            airbusQfuInDb.DecisionAltitudeInFeet = decisionAltitudeInFeet;
            airbusQfuInDb.MinGaAccHeightInFeet = minGaAccHeightInFeet;
            airbusQfuInDb.MaxGaKvSpeedRatio = maxGaKvSpeedRatio;
            airbusQfuInDb.MaxGaDistanceInMeters = maxGaDistanceInMeters;
            // Saved with autoSave so the audit time is filled in before the next line reads
            // LastModificationTime; without the immediate save that value would not be set yet.
            await AirbusQfuRepository.UpdateAsync(airbusQfuInDb, true).ConfigureAwait(false);
            // The modification time just written marks where the latest snapshot stops applying,
            // so queries with a later retrieveTime see the updated state.
            await AirbusQfuSnapshotManager
                .UnAnchorLatestSnapshotAsync(id, airbusQfuInDb.LastModificationTime!.Value)
                .ConfigureAwait(false);

            return airbusQfuInDb;
        }

        /// <summary>
        /// Removes one settings record by id, throwing if it does not exist, and closes its
        /// snapshot history at the deletion time.
        /// </summary>
        public async Task DeleteAsync(Guid id)
        {
            var airbusQfu = await AirbusQfuRepository.GetAsync(id).ConfigureAwait(false);
            // Ensures a snapshot of the record as it is before deletion exists, so history lookups
            // at earlier times still find it.
            await AirbusQfuSnapshotManager.GetOrAddAsync(id).ConfigureAwait(false);
            // Saved immediately so DeletionTime is set on the entity, which the next line reads.
            await AirbusQfuRepository.DeleteAsync(airbusQfu,true).ConfigureAwait(false);
            // The non-null assertion relies on the delete setting DeletionTime on the entity, as a
            // soft delete with deletion auditing does.
            await AirbusQfuSnapshotManager.UnAnchorLatestSnapshotAsync(id,airbusQfu.DeletionTime!.Value).ConfigureAwait(false);
        }

        public async Task DeleteByQfuIdAsync(Guid qfuId)
        {
            // A missing QfuId is a no-op, not an error. As in DeleteAsync, the delete is saved
            // immediately so DeletionTime is set when the snapshot is unanchored.
            var airbusQfu = await AirbusQfuRepository.FindAsync(e => e.QfuId == qfuId).ConfigureAwait(false);
            if (airbusQfu == null)
                return;
            await AirbusQfuSnapshotManager.GetOrAddAsync(airbusQfu.Id).ConfigureAwait(false);
            await AirbusQfuRepository.DeleteAsync(airbusQfu,true).ConfigureAwait(false);
            await AirbusQfuSnapshotManager.UnAnchorLatestSnapshotAsync(airbusQfu.Id,airbusQfu.DeletionTime!.Value).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes every settings record on the runway whose QFU is not in qfuIds; an empty qfuIds
        /// removes all records of that runway, and records on other runways are never touched.
        /// </summary>
        public async Task DeleteAllExceptGivenQfuIdsAsync(Guid runwayId, IEnumerable<Guid> qfuIds)
        {
            // The filter is applied in the query, so only records to delete are loaded.
            var queryable  = (await AirbusQfuRepository.GetQueryableAsync().ConfigureAwait(false))
                .Where(e => e.RunwayId == runwayId && !qfuIds.Contains(e.QfuId));
            var airbusQfus = await AsyncExecuter.ToListAsync(queryable).ConfigureAwait(false);
            if (airbusQfus.Any())
            {
                // All snapshots are ensured before any delete, so each record's pre-deletion state
                // is captured even though the delete below runs as one batch.
                foreach (var airbusQfu in airbusQfus)
                    await AirbusQfuSnapshotManager.GetOrAddAsync(airbusQfu.Id).ConfigureAwait(false);
                // One batch delete saved at once; afterwards each entity carries its DeletionTime
                // for the unanchoring loop.
                await AirbusQfuRepository.DeleteManyAsync(airbusQfus, true).ConfigureAwait(false);
                foreach (var airbusQfu in airbusQfus)
                    await AirbusQfuSnapshotManager.UnAnchorLatestSnapshotAsync(airbusQfu.Id,airbusQfu.DeletionTime!.Value).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns every QFU of the runway as QfuManager sees it at retrieveTime, each paired with
        /// its settings record or null if none exists.
        /// </summary>
        public async Task<List<AirbusQfuWithQfuCacheItem>> GetQfusAsync(Guid runwayId, DateTime? retrieveTime = null)
        {
            var qfus = await QfuManager.GetQfusAsync(runwayId, retrieveTime).ConfigureAwait(false);
            return await MapToAirbusQfuWithQfusAsync(qfus, retrieveTime).ConfigureAwait(false);
        }

        /// <summary>
        /// Same pairing as GetQfusAsync but over the QFUs QfuManager reports as available, which
        /// applies whatever filter context is current.
        /// </summary>
        public async Task<List<AirbusQfuWithQfuCacheItem>> GetAvailableQfusAsync(Guid runwayId, DateTime? retrieveTime = null)
        {
            var qfus = await QfuManager.GetAvailableQfusAsync(runwayId, retrieveTime).ConfigureAwait(false);
            return await MapToAirbusQfuWithQfusAsync(qfus, retrieveTime).ConfigureAwait(false);
        }

        public Task<List<AirbusQfuWithQfuCacheItem>> GetAvailableDepartureQfusAsync(Guid runwayId, Guid aircraftTypeId, RunwayEosidType runwayEosidType, ExtraPropertyDictionary extraConcerns = null, DateTime? retrieveTime = null)
        {
            // Takeoff filter input carrying the aircraft type and EOSID type; a null extraConcerns
            // becomes an empty dictionary so filters never receive null.
            var info = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Takeoff,
                AircraftTypeId = aircraftTypeId,
                RunwayEosidType = runwayEosidType,
                ExtraConcerns = extraConcerns??new ExtraPropertyDictionary()
            };
            // The input becomes the ambient filter context for the lookup started below; the using
            // scope ends when this method returns.
            using var _ = QfuFilterContextInfoHelper.Use(info);
            return GetAvailableQfusAsync(runwayId, retrieveTime);
        }

        public Task<List<AirbusQfuWithQfuCacheItem>> GetAvailableArrivalQfusAsync(Guid runwayId, Guid aircraftTypeId, ExtraPropertyDictionary extraConcerns = null, DateTime? retrieveTime = null)
        {
            // Landing filter input; unlike the departure variant it sets no RunwayEosidType.
            var info = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Landing,
                AircraftTypeId = aircraftTypeId,
                ExtraConcerns = extraConcerns??new ExtraPropertyDictionary(),
            };
            using var _ = QfuFilterContextInfoHelper.Use(info);
            return GetAvailableQfusAsync(runwayId, retrieveTime);
        }

        /// <summary>
        /// Airport-wide version of GetQfusAsync: the QFUs come with their runway and are paired
        /// with settings records the same way.
        /// </summary>
        public async Task<List<AirbusQfuWithRunwayCacheItem>> GetQfuWithRunwaysAsync(string airportIcaoIdentifier,
            DateTime? retrieveTime)
        {
            var qfuWithRunways =
                await QfuManager.GetQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime).ConfigureAwait(false);

            return await MapToAirbusQfuWithRunwaysAsync(qfuWithRunways, retrieveTime).ConfigureAwait(false);
        }

        public async Task<List<AirbusQfuWithRunwayCacheItem>> GetAvailableQfuWithRunwaysAsync(string airportIcaoIdentifier, DateTime? retrieveTime)
        {
            var qfuWithRunways =
                await QfuManager.GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime).ConfigureAwait(false);

            return await MapToAirbusQfuWithRunwaysAsync(qfuWithRunways, retrieveTime).ConfigureAwait(false);
        }

        /// <summary>
        /// Takeoff-filtered variant of GetAvailableQfuWithRunwaysAsync; the context is built as in
        /// GetAvailableDepartureQfusAsync.
        /// </summary>
        public Task<List<AirbusQfuWithRunwayCacheItem>> GetAvailableDepartureQfuWithRunwaysAsync(string airportIcaoIdentifier, Guid aircraftTypeId,
            RunwayEosidType runwayEosidType, ExtraPropertyDictionary extraConcerns = null, DateTime? retrieveTime = null)
        {
            var info = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Takeoff,
                AircraftTypeId = aircraftTypeId,
                RunwayEosidType = runwayEosidType,
                ExtraConcerns = extraConcerns??new ExtraPropertyDictionary()
            };
            using var _ = QfuFilterContextInfoHelper.Use(info);
            return GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);
        }

        /// <summary>
        /// Landing-filtered variant of GetAvailableQfuWithRunwaysAsync, without an EOSID type.
        /// </summary>
        public Task<List<AirbusQfuWithRunwayCacheItem>> GetAvailableArrivalQfuWithRunwaysAsync(string airportIcaoIdentifier,
            Guid aircraftTypeId, ExtraPropertyDictionary extraConcerns = null, DateTime? retrieveTime = null)
        {
            var info = new QfuFilterInput
            {
                Stage = TakeoffLandingStage.Landing,
                AircraftTypeId = aircraftTypeId,
                ExtraConcerns = extraConcerns??new ExtraPropertyDictionary()
            };
            using var _ = QfuFilterContextInfoHelper.Use(info);
            return GetAvailableQfuWithRunwaysAsync(airportIcaoIdentifier, retrieveTime);
        }

        private async Task<List<AirbusQfuWithRunwayCacheItem>> MapToAirbusQfuWithRunwaysAsync(
            List<QfuWithRunwayCacheItem> qfuWithRunways, DateTime? retrieveTime)
        {
            // Settings are fetched per runway rather than per QFU, so for example five QFUs on two
            // runways cost two snapshot queries.
            var runwayIds =
                qfuWithRunways.Select(x => x.Runway.Id).Distinct().ToList();

            // Keyed by QfuId, which CreateAsync keeps unique; if two snapshot entries shared a
            // QfuId, the one read last would win.
            var airbusQfuMap = new Dictionary<Guid, AirbusQfuCacheItem>();

            foreach (var runwayId in runwayIds)
            {
                // Reads the snapshot state as of retrieveTime, so deleted or changed settings
                // appear as they were at that moment.
                var airbusQfus = await AirbusQfuSnapshotManager
                    .GetListAsync(x => x.RunwayId == runwayId, retrieveTime)
                    .ConfigureAwait(false);

                foreach (var airbusQfu in airbusQfus)
                    airbusQfuMap[airbusQfu.QfuId] = airbusQfu;
            }

            // Output keeps the input's order and length; a QFU with no settings record gets a null
            // AirbusQfu instead of being dropped.
            return qfuWithRunways.Select(x => new AirbusQfuWithRunwayCacheItem
            {
                Runway = x.Runway,
                Qfu = x.Qfu,
                AirbusQfu = airbusQfuMap.GetValueOrDefault(x.Qfu.Id)
            }).ToList();
        }

        /// <summary>
        /// Same join as MapToAirbusQfuWithRunwaysAsync, but the runway id is read directly from
        /// each QFU item. An empty input list makes no snapshot queries and returns an empty list.
        /// </summary>
        private async Task<List<AirbusQfuWithQfuCacheItem>> MapToAirbusQfuWithQfusAsync(
            List<QfuCacheItem> qfus, DateTime? retrieveTime)
        {
            var runwayIds =
                qfus.Select(x => x.RunwayId).Distinct().ToList();

            var airbusQfuMap = new Dictionary<Guid, AirbusQfuCacheItem>();

            foreach (var runwayId in runwayIds)
            {
                var airbusQfus = await AirbusQfuSnapshotManager
                    .GetListAsync(x => x.RunwayId == runwayId, retrieveTime)
                    .ConfigureAwait(false);

                foreach (var airbusQfu in airbusQfus)
                    airbusQfuMap[airbusQfu.QfuId] = airbusQfu;
            }

            // Each QFU is matched by its Id against the QfuId keys gathered above;
            // GetValueOrDefault gives null when no settings exist for that QFU.
            return qfus.Select(qfu => new AirbusQfuWithQfuCacheItem
            {
                Qfu = qfu,
                AirbusQfu = airbusQfuMap.GetValueOrDefault(qfu.Id)
            }).ToList();
        }
    }
}
