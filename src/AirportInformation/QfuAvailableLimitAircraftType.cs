/*
 * Join entity linking one QFU availability limit to one aircraft type. It has no id of its own;
 * GetKeys returns the composite key, limit id first and then aircraft type id, so the pair
 * identifies the row.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuAvailableLimitAircraftType : Entity
    {
        public Guid QfuAvailableLimitId { get; protected set; }
        public virtual Guid AircraftTypeId { get; protected set; }

        private QfuAvailableLimitAircraftType()
        {
            /* This constructor is for deserialization / ORM purpose */
        }

        public QfuAvailableLimitAircraftType(Guid qfuAvailableLimitId, Guid aircraftTypeId)
        {
            QfuAvailableLimitId = qfuAvailableLimitId;
            AircraftTypeId = aircraftTypeId;
        }

        public override object[] GetKeys()
        {
            return [QfuAvailableLimitId, AircraftTypeId];
        }
    }
}
