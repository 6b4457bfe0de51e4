/*
 * Creates and updates QFU EOSID settings so that each setting's aircraft-type and QFU links match
 * the id lists passed in. Both public methods build or load the aggregate, sync aircraft types
 * through SetAircraftTypes and QFUs through SetQfusAsync, and only then insert or update it. All
 * link changes are therefore saved in one repository call. QFU ids are checked against the Qfu
 * repository first, while aircraft-type ids are linked as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuEosidSettingManager : DomainService
    {
        private readonly IQfuEosidSettingRepository _qfuEosidSettingRepository;
        private readonly IRepository<Qfu, Guid> _qfuRepository;

        public QfuEosidSettingManager(
            IQfuEosidSettingRepository qfuEosidSettingRepository,
            IRepository<Qfu, Guid> qfuRepository)
        {
            _qfuEosidSettingRepository = qfuEosidSettingRepository;
            _qfuRepository = qfuRepository;
        }

        public async Task<QfuEosidSetting> CreateAsync(
            List<Guid> aircraftTypeIds, List<Guid> qfuIds, Guid? airportId, bool isEnabled, bool specifyAircraftTypes)
        {
            var qfuEosidSetting = new QfuEosidSetting(GuidGenerator.Create(), airportId, isEnabled, specifyAircraftTypes);

            if (specifyAircraftTypes)
            {
                SetAircraftTypes(qfuEosidSetting, aircraftTypeIds);
            }

            await SetQfusAsync(qfuEosidSetting, qfuIds).ConfigureAwait(false);

            return await _qfuEosidSettingRepository.InsertAsync(qfuEosidSetting).ConfigureAwait(false);
        }

        public async Task<QfuEosidSetting> UpdateAsync(
            Guid id,
            List<Guid> aircraftTypeIds,
            List<Guid> qfuIds,
            bool isEnabled,
            bool specifyAircraftTypes,
            string? concurrencyStamp = null)
        {
            // Both link collections are loaded, so the sync helpers below compare against the
            // stored links rather than an empty collection.
            var query = (await _qfuEosidSettingRepository.WithDetailsAsync(x => x.AircraftTypes, x => x.Qfus).ConfigureAwait(false))
                .Where(x => x.Id == id);

            var qfuEosidSetting = await AsyncExecuter.FirstAsync(query).ConfigureAwait(false);

            qfuEosidSetting.IsEnabled = isEnabled;
            qfuEosidSetting.SpecifyAircraftTypes = specifyAircraftTypes;

            // When specifyAircraftTypes is off, an empty list is passed, which clears every
            // aircraft-type link.
            SetAircraftTypes(qfuEosidSetting, specifyAircraftTypes ? aircraftTypeIds : new List<Guid>());

            await SetQfusAsync(qfuEosidSetting, qfuIds).ConfigureAwait(false);

            qfuEosidSetting.SetConcurrencyStampIfNotNull(concurrencyStamp);

            return await _qfuEosidSettingRepository.UpdateAsync(qfuEosidSetting).ConfigureAwait(false);
        }

        /// <summary>
        /// A null or empty list clears every link. Otherwise, links outside the list are removed
        /// first and then each listed id is added.
        /// </summary>
        private void SetAircraftTypes(QfuEosidSetting qfuEosidSetting, List<Guid> aircraftTypeIds)
        {
            if (aircraftTypeIds == null || !aircraftTypeIds.Any())
            {
                qfuEosidSetting.RemoveAllAircraftTypes();
                return;
            }

            qfuEosidSetting.RemoveAllAircraftTypesExceptGivenIds(aircraftTypeIds);
            foreach (var aircraftTypeId in aircraftTypeIds)
            {
                qfuEosidSetting.AddAircraftType(aircraftTypeId);
            }
        }

        private async Task SetQfusAsync(QfuEosidSetting qfuEosidSetting, List<Guid> qfuIds)
        {
            if (qfuIds == null || !qfuIds.Any())
            {
                qfuEosidSetting.RemoveAllQfus();
                return;
            }

            // Only ids that have a Qfu record survive. For example, if A, B and C are requested, C
            // has no record, and B and D are linked now, the result is [A, B]: D is removed, and A
            // and B are added.
            var qfuQuery = (await _qfuRepository.GetQueryableAsync().ConfigureAwait(false))
                .Where(x => qfuIds.Contains(x.Id))
                .Select(x => x.Id);
            var existingQfuIds = await AsyncExecuter.ToListAsync(qfuQuery).ConfigureAwait(false);
            // If none of the requested ids exist, the method returns and the current QFU links
            // stay unchanged.
            if (!existingQfuIds.Any())
            {
                return;
            }

            qfuEosidSetting.RemoveAllQfusExceptGivenIds(existingQfuIds);
            foreach (var qfuId in existingQfuIds)
            {
                qfuEosidSetting.AddQfu(qfuId);
            }
        }
    }
}
