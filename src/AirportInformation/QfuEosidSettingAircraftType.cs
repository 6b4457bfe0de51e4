/*
 * Join entity linking one EOSID setting to one aircraft type, identified only by the composite key
 * that GetKeys returns: setting id first, then aircraft type id. Both setters are protected, so
 * only this class and its subclasses can change a link.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuEosidSettingAircraftType : Entity
    {
        public Guid QfuEosidSettingId { get; protected set; }
        
        public virtual Guid AircraftTypeId { get; protected set; }

        private QfuEosidSettingAircraftType()
        {
            /* This constructor is for deserialization / ORM purpose */
        }

        public QfuEosidSettingAircraftType(Guid qfuEosidSettingId, Guid aircraftTypeId)
        {
            QfuEosidSettingId = qfuEosidSettingId;
            AircraftTypeId = aircraftTypeId;
        }

        public override object[] GetKeys()
        {
            return [QfuEosidSettingId, AircraftTypeId];
        }
    }
}
