/*
 * Creates and renames obstacle types, keeping both name and abbreviation unique regardless of
 * letter case. CreateAsync rejects a clash, numbers the new type one above the highest stored code
 * via GetMaxObstacleTypeCodeAsync, and inserts it. UpdateAsync runs the same clash test but skips
 * the record being edited, then changes only the name and abbreviation, so the code given at
 * creation stays fixed.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using IxbeRio.AirportManagement.Localization;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class ObstacleTypeManager : DomainService
    {
        protected IStringLocalizer<AirportManagementResource> L => this.LazyServiceProvider.LazyGetRequiredService<IStringLocalizer<AirportManagementResource>>();
        protected IObstacleTypeRepository ObstacleTypeRepository => this.LazyServiceProvider.LazyGetRequiredService<IObstacleTypeRepository>();

        public async Task<ObstacleType> CreateAsync(
            string name,
            string abbreviation)
        {

            // The test matches on either field, so a name that is free still fails if its
            // abbreviation is taken; upper-casing both sides makes the comparison
            // case-insensitive.
            var exist = await ObstacleTypeRepository.AnyAsync(x => x.Name.ToUpper() == name.ToUpper()
                  || x.Abbreviation.ToUpper() == abbreviation.ToUpper()).ConfigureAwait(false);
            if (exist)
            {
                throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["ObstacleType"]]);
            }

            // With stored codes 1, 4 and 7 the new type gets 8; with none stored it gets 1.
            int obstacleTypeCode = await GetMaxObstacleTypeCodeAsync().ConfigureAwait(false) + 1;


            var obstacleType = new ObstacleType(
             GuidGenerator.Create(),
             obstacleTypeCode,
             name,
             abbreviation
             );


            return await ObstacleTypeRepository
                .InsertAsync(obstacleType).ConfigureAwait(false);
        }


        public async Task<ObstacleType> UpdateAsync(
            Guid id,
            string name,
            string abbreviation
        )
        {
            // Excluding the record's own id lets a caller resubmit its current name or
            // abbreviation without tripping the duplicate check.
            var exist = await ObstacleTypeRepository.AnyAsync(x => x.Id != id &&
                   (x.Name.ToUpper() == name.ToUpper()
                  || x.Abbreviation.ToUpper() == abbreviation.ToUpper())).ConfigureAwait(false);
            if (exist)
            {
                throw new UserFriendlyException(L["GivenEntityAlreadyExist", L["ObstacleType"]]);
            }

            var obstacleType = await ObstacleTypeRepository.GetAsync(id).ConfigureAwait(false);

            obstacleType.Name = name;
            obstacleType.Abbreviation = abbreviation;

            return await ObstacleTypeRepository.UpdateAsync(obstacleType).ConfigureAwait(false);
        }

        private async Task<int> GetMaxObstacleTypeCodeAsync()
        {
            // This check comes first because LINQ's Max over an empty sequence of int throws;
            // returning 0 here makes the first code 1.
            var anyObstacleType = await ObstacleTypeRepository.AnyAsync().ConfigureAwait(false);
            if (!anyObstacleType)
            {
                return 0;
            }

            return await ObstacleTypeRepository.MaxAsync(x => x.ObstacleTypeCode).ConfigureAwait(false);
        }
    }


}
