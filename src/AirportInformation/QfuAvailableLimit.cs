/*
 * Records, for one QFU and optionally one airport, which runway stages are limited, whether the
 * limit is enabled, and optionally the aircraft types it applies to. Aircraft types are kept as a
 * child collection of join entities that carry this limit's Id. The methods here add, remove and
 * prune those entries so each type appears at most once.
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

namespace IxbeRio.AirportManagement.AirportInformation;

public class QfuAvailableLimit : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual RunwayAvailableStage RunwayAvailableStage { get; set; }
    public virtual bool IsEnabled { get; set; }
    public virtual bool SpecifyAircraftTypes { get; set; }
    public Guid? AirportId { get; set; }
    public Guid QfuId { get; set; }

    public ICollection<QfuAvailableLimitAircraftType> AircraftTypes { get; private set; }

    /// <summary>
    /// Leaves AircraftTypes null, so the collection methods work only once that collection has been
    /// populated.
    /// </summary>
    public QfuAvailableLimit()
    { }

    public QfuAvailableLimit(
        Guid id,
        Guid? airportId,
        Guid qfuId,
        RunwayAvailableStage runwayAvailableStage,
        bool isEnabled,
        bool specifyAircraftTypes
    )
    {
        Id = id;
        RunwayAvailableStage = runwayAvailableStage;
        IsEnabled = isEnabled;
        SpecifyAircraftTypes = specifyAircraftTypes;
        AirportId = airportId;
        QfuId = qfuId;
        AircraftTypes = new Collection<QfuAvailableLimitAircraftType>();
    }

    /// <summary>
    /// Adding an id that is already present does nothing, which keeps one entry per aircraft type.
    /// </summary>
    public void AddAircraftType([NotNull] Guid aircraftTypeId)
    {
        Check.NotNull(aircraftTypeId, nameof(aircraftTypeId));

        if (IsInAircraftTypes(aircraftTypeId))
        {
            return;
        }

        AircraftTypes.Add(new QfuAvailableLimitAircraftType(Id, aircraftTypeId));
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

    /// <summary>
    /// Throws for a null or empty list. With stored types A, B and C and a list of B and D, only B
    /// remains, and D is not added here.
    /// </summary>
    public void RemoveAllAircraftTypesExceptGivenIds([NotNull] List<Guid> aircraftTypeIds)
    {
        Check.NotNullOrEmpty(aircraftTypeIds, nameof(aircraftTypeIds));

        AircraftTypes.RemoveAll(x => !aircraftTypeIds.Contains(x.AircraftTypeId));
    }

    public void RemoveAllAircraftTypes()
    {
        // Every entry created by AddAircraftType carries this Id, so the filter matches them all
        // and empties the collection.
        AircraftTypes.RemoveAll(x => x.QfuAvailableLimitId == Id);
    }

    private bool IsInAircraftTypes(Guid aircraftTypeId)
    {
        return AircraftTypes.Any(x => x.AircraftTypeId == aircraftTypeId);
    }

}
