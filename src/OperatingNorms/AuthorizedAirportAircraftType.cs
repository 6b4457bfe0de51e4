/*
 * Join entity linking an authorized airport to one aircraft type, identified by the pair of ids
 * rather than by a single key.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Volo.Abp;
using JetBrains.Annotations;

namespace IxbeRio.AirportManagement.OperatingNorms;
public class AuthorizedAirportAircraftType : Entity
{
    public Guid AuthorizedAirportId { get; protected set; }
    public virtual Guid AircraftTypeId { get; protected set; }

    private AuthorizedAirportAircraftType()
    {
  
    }

    public AuthorizedAirportAircraftType(
        Guid authorizedAirportId,
        Guid aircraftTypeId
    )
    {
        AuthorizedAirportId = authorizedAirportId;
        AircraftTypeId = aircraftTypeId;
    }

    /// <summary>
    /// The key is the pair of ids, so two links with the same airport and aircraft type are the
    /// same entity.
    /// </summary>
    public override object[] GetKeys()
    {
        return new object[]
        {
            AuthorizedAirportId,
            AircraftTypeId
        };
    }


}
