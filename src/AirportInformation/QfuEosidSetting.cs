/*
 * Holds an EOSID setting for an optional airport, with an enabled flag and two child collections
 * of join entities: the aircraft types it may be limited to and the QFUs it covers. Each
 * collection offers the same operations: add while skipping duplicates, remove one, prune to a
 * given list, and clear. As a result, every aircraft type and every QFU appears at most once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuEosidSetting : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual bool IsEnabled { get; set; }
        public virtual bool SpecifyAircraftTypes { get; set; }
        public Guid? AirportId { get; set; }

        public ICollection<QfuEosidSettingAircraftType> AircraftTypes { get; private set; }
        public ICollection<QfuEosidSettingQfu> Qfus { get; private set; }
        
        /// <summary>
        /// Leaves both collections null, so the add and remove methods need them populated first.
        /// </summary>
        public QfuEosidSetting()
        { }

        public QfuEosidSetting(
            Guid id,
            Guid? airportId,
            bool isEnabled,
            bool specifyAircraftTypes
            )
        {
            // Both collections start empty here, and TenantId is left unset.
            Id = id;
            IsEnabled = isEnabled;
            AirportId = airportId;
            AircraftTypes = new Collection<QfuEosidSettingAircraftType>();
            Qfus = new Collection<QfuEosidSettingQfu>();
            SpecifyAircraftTypes = specifyAircraftTypes;
        }

        public void AddAircraftType(Guid aircraftTypeId)
        {
            Check.NotNull(aircraftTypeId, nameof(aircraftTypeId));

            if (IsInAircraftTypes(aircraftTypeId))
            {
                return;
            }

            AircraftTypes.Add(new QfuEosidSettingAircraftType(Id, aircraftTypeId));
        }
        
        public void RemoveAircraftType(Guid aircraftTypeId)
        {
            Check.NotNull(aircraftTypeId, nameof(aircraftTypeId));

            if (!IsInAircraftTypes(aircraftTypeId))
            {
                return;
            }

            AircraftTypes.RemoveAll(x => x.AircraftTypeId == aircraftTypeId);
        }

        /// <summary>
        /// Throws on a null or empty list, so a caller that wants an empty collection must use
        /// RemoveAllAircraftTypes instead.
        /// </summary>
        public void RemoveAllAircraftTypesExceptGivenIds(List<Guid> aircraftTypeIds)
        {
            Check.NotNullOrEmpty(aircraftTypeIds, nameof(aircraftTypeIds));

            AircraftTypes.RemoveAll(x => !aircraftTypeIds.Contains(x.AircraftTypeId));
        }

        public void RemoveAllAircraftTypes()
        {
            AircraftTypes.RemoveAll(x => x.QfuEosidSettingId == Id);
        }

        private bool IsInAircraftTypes(Guid aircraftTypeId)
        {
            return AircraftTypes.Any(x => x.AircraftTypeId == aircraftTypeId);
        }

        /// <summary>
        /// A QFU that is already linked is skipped; each new link carries this setting's Id, which
        /// RemoveAllQfus later filters on.
        /// </summary>
        public void AddQfu(Guid qfuId)
        {
            Check.NotNull(qfuId, nameof(qfuId));

            if (IsInQfus(qfuId))
            {
                return;
            }

            Qfus.Add(new QfuEosidSettingQfu(Id, qfuId));
        }
 
        public void RemoveQfu(Guid qfuId)
        {
            Check.NotNull(qfuId, nameof(qfuId));

            if (!IsInQfus(qfuId))
            {
                return;
            }

            Qfus.RemoveAll(x => x.QfuId == qfuId);
        }

        /// <summary>
        /// Follows the same rule as the aircraft type version: an empty list throws. With linked
        /// QFUs P and Q and a list of Q and R, only Q stays, and R is not added.
        /// </summary>
        public void RemoveAllQfusExceptGivenIds(List<Guid> qfuIds)
        {
            Check.NotNullOrEmpty(qfuIds, nameof(qfuIds));

            Qfus.RemoveAll(x => !qfuIds.Contains(x.QfuId));
        }

        public void RemoveAllQfus()
        {
            Qfus.RemoveAll(x => x.QfuEosidSettingId == Id);
        }

        private bool IsInQfus(Guid qfuId)
        {
            return Qfus.Any(x => x.QfuId == qfuId);
        }
    }
}
