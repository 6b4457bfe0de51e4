/*
 * Creates, updates and evaluates QFU availability limits through the injected repository.
 * CreateAsync allows one limit per airport and QFU pair. UpdateAsync loads a limit with its
 * aircraft types and rewrites its stage, flags and type list. IsAvailableAsync decides whether an
 * aircraft type may use a QFU at a stage. Both write methods pass the type list through
 * SetAircraftTypes, which reconciles the stored collection with the requested ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Localization;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.Localization;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuAvailableLimitManager(IQfuAvailableLimitRepository qfuAvailableLimitRepository) : DomainService
    {
        protected IStringLocalizer<AirportManagementResource> L => this.LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();

        private readonly IQfuAvailableLimitRepository _qfuAvailableLimitRepository = qfuAvailableLimitRepository;

        public async Task<QfuAvailableLimit> CreateAsync(
            [CanBeNull] List<Guid> aircraftTypeIds,
            Guid? airportId,
            Guid qfuId,
            RunwayAvailableStage runwayAvailableStage,
            bool isEnabled,
            bool specifyAircraftTypes)
        {
            var exist = await _qfuAvailableLimitRepository.AnyAsync(
                x => x.AirportId == airportId && x.QfuId == qfuId).ConfigureAwait(false);
            if (exist)
            {
                throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["QfuAvailableLimit"]]);
            }

            var qfuAvailableLimit = new QfuAvailableLimit(
                GuidGenerator.Create(),
                airportId,
                qfuId,
                runwayAvailableStage,
                isEnabled,
                specifyAircraftTypes
            );

            if (specifyAircraftTypes)
            {
                SetAircraftTypes(qfuAvailableLimit, aircraftTypeIds);
            }

            return await _qfuAvailableLimitRepository.InsertAsync(qfuAvailableLimit).ConfigureAwait(false);
        }

        public async Task<QfuAvailableLimit> UpdateAsync(
            Guid id,
            [CanBeNull] List<Guid> aircraftTypeIds,
            RunwayAvailableStage runwayAvailableStage,
            bool isEnabled,
            bool specifyAircraftTypes,
            [CanBeNull] string concurrencyStamp = null)
        {
            // The aircraft types are loaded with the limit so SetAircraftTypes can compare against
            // the stored entries; FirstAsync throws if no limit has this id.
            var queryable = (await _qfuAvailableLimitRepository.WithDetailsAsync(x => x.AircraftTypes).ConfigureAwait(false))
                .Where(x => x.Id == id);

            var qfuAvailableLimit = await AsyncExecuter.FirstAsync(queryable).ConfigureAwait(false);

            qfuAvailableLimit.RunwayAvailableStage = runwayAvailableStage;
            qfuAvailableLimit.IsEnabled = isEnabled;
            qfuAvailableLimit.SpecifyAircraftTypes = specifyAircraftTypes;
            
            // Turning SpecifyAircraftTypes off passes an empty list, which clears stored types
            // instead of leaving stale ones.
            SetAircraftTypes(qfuAvailableLimit, specifyAircraftTypes ? aircraftTypeIds : []);
            
            // Only a non-null stamp replaces the stamp loaded with the entity; an update never
            // changes AirportId or QfuId.
            qfuAvailableLimit.SetConcurrencyStampIfNotNull(concurrencyStamp);
            
            return await _qfuAvailableLimitRepository.UpdateAsync(qfuAvailableLimit).ConfigureAwait(false);
        }

        public async Task<bool> IsAvailableAsync(
            Guid qfuId, 
            Guid aircraftTypeId,
            RunwayAvailableStage runwayAvailableStage)
        {
            var queryable = (await _qfuAvailableLimitRepository.WithDetailsAsync(x => x.AircraftTypes).ConfigureAwait(false))
                .Where(e => e.IsEnabled && e.QfuId == qfuId);

            // Only the first enabled limit for the QFU is considered; if there is none, the QFU
            // counts as available.
            var qfuAvailableLimit = await AsyncExecuter.FirstOrDefaultAsync(queryable).ConfigureAwait(false);
            
            // Because && binds tighter than ||, the result is true when there is no limit, when
            // the limit names specific types and this one is absent, or when the limit's stage
            // flags share a bit with the requested stage. For a listed type, or when types are not
            // specified, only the stage overlap decides.
            return qfuAvailableLimit is null 
                   || qfuAvailableLimit.SpecifyAircraftTypes && !qfuAvailableLimit.AircraftTypes.Any(x => x.AircraftTypeId == aircraftTypeId)
                   || (qfuAvailableLimit.RunwayAvailableStage & runwayAvailableStage) != RunwayAvailableStage.None;
        }
        
        private void SetAircraftTypes([NotNull] QfuAvailableLimit qfuAvailableLimit, [CanBeNull] List<Guid> aircraftTypeIds)
        {
            // The empty case is handled here because RemoveAllAircraftTypesExceptGivenIds throws
            // on an empty list.
            if (aircraftTypeIds is null || !aircraftTypeIds.Any())
            {
                qfuAvailableLimit.RemoveAllAircraftTypes();
                return;
            }
            
            // With stored A and B and requested B and C: A is removed, AddAircraftType skips B as
            // already present, and C is added, leaving B and C. A repeated id in the request is
            // added only once.
            qfuAvailableLimit.RemoveAllAircraftTypesExceptGivenIds(aircraftTypeIds);

            foreach (var aircraftTypeId in aircraftTypeIds)
            {
                qfuAvailableLimit.AddAircraftType(aircraftTypeId);
            }
        }
    }
}
