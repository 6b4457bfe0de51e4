/*
 * Aggregate marking an airport as authorized under a given type, optionally restricted to a set of
 * aircraft types held as child link rows. The aircraft type list is changed through the add and
 * remove methods, which keep at most one link per aircraft type id. AuthorizedAirportManager
 * combines these methods to replace the whole set from a list of ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.OperatingNorms;

public class AuthorizedAirport : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    
    public virtual AuthorizedAirportType AuthorizedAirportType { get; set; }

    public virtual bool SpecifyAircraftTypes { get; set; }
    
    public Guid AirportId { get; set; }
    
    /// <summary>
    /// Left as null! by the parameterless constructor and filled by the parameterized one or by the
    /// persistence layer.
    /// </summary>
    public ICollection<AuthorizedAirportAircraftType> AircraftTypes { get; private set; } = null!;
    
    public AuthorizedAirport()
    {
    }

    public AuthorizedAirport(
        Guid id,
        Guid airportId,
        AuthorizedAirportType authorizedAirportType,
        bool specifyAircraftTypes)
    {
        Id = id;
        AuthorizedAirportType = authorizedAirportType;
        SpecifyAircraftTypes = specifyAircraftTypes;
        AirportId = airportId;
        AircraftTypes = new Collection<AuthorizedAirportAircraftType>();
    }
    
     /// <summary>
     /// Adding an id that is already linked does nothing, so repeated calls still leave a single
     /// link.
     /// </summary>
     public void AddAircraftType([NotNull] Guid aircraftTypeId)
    {
        Check.NotNull(aircraftTypeId, nameof(aircraftTypeId));

        if (IsInAircraftTypes(aircraftTypeId))
        {
            return;
        }

        AircraftTypes.Add(new AuthorizedAirportAircraftType(Id, aircraftTypeId));
    }
    
    public void RemoveAircraftType([NotNull] Guid aircraftTypeId)
    {
        Check.NotNull(aircraftTypeId, nameof(aircraftTypeId));

        if (!IsInAircraftTypes(aircraftTypeId))
        {
            return;
        }

        AircraftTypes.RemoveAll(x => x.AircraftTypeId == aircraftTypeId);
    }
    
    public void RemoveAllAircraftTypesExceptGivenIds([NotNull] List<Guid> aircraftTypeIds)
    {
        // A null or empty list throws here; clearing every link goes through
        // RemoveAllAircraftTypes instead, as the manager does.
        Check.NotNullOrEmpty(aircraftTypeIds, nameof(aircraftTypeIds));

        AircraftTypes.RemoveAll(x => !aircraftTypeIds.Contains(x.AircraftTypeId));
    }
    
    public void RemoveAllAircraftTypes()
    {
        // Links are created with this aggregate's Id, so this clears those added here and those
        // loaded for it.
        AircraftTypes.RemoveAll(x => x.AuthorizedAirportId == Id);
    }

    private bool IsInAircraftTypes(Guid aircraftTypeId)
    {
        return AircraftTypes.Any(x => x.AircraftTypeId == aircraftTypeId);
    }

}
