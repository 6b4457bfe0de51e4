/*
 * Stores one snapshot of an obstacle: the same QFU, runway, airport, type, aerodrome link, codes
 * and geometry the obstacle carries, plus the times the snapshot was anchored and unanchored and
 * the modifier. ObstacleId, marked as the anchor foreign key, ties each snapshot to its obstacle,
 * and TenantId scopes it per tenant.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using IxbeRio.EntitySnapshot.Anchoring;

namespace IxbeRio.AirportManagement.AirportInformation;

public class ObstacleSnapshot : Entity<Guid>, IMultiTenant, IEntitySnapshot
{
    public virtual Guid? TenantId { get; set; }

    public virtual int ObstacleCode { get; set; }

    public virtual int QfuCode { get; set; }

    public virtual double DistanceInMetersToEoT { get; set; }

    public virtual double HeightInFeetToEoT { get; set; }

    public virtual double LatDistanceInMeters { get; set; }

    /// <inheritdoc/>
    public virtual DateTime AnchorTime { get; set; }
    /// <inheritdoc/>
    public virtual DateTime? UnAnchorTime { get; set; }
    /// <inheritdoc/>
    public virtual Guid? ModifierId { get; set; }

    public virtual Guid QfuId { get; set; }

    public virtual Guid? RunwayId { get; set; }

    public virtual Guid? AirportId { get; set; }

    public virtual Guid? AerodromeObstacleId { get; set; }

    public virtual Guid? ObstacleTypeId { get; set; }

    [AnchorEntityForeignKey]
    public virtual Guid ObstacleId { get; set; }

    /// <summary>
    /// Leaves every property at its default.
    /// </summary>
    public ObstacleSnapshot()
    {
    }

    /// <summary>
    /// Takes obstacleTypeId before aerodromeObstacleId, the reverse of the Obstacle constructor;
    /// both are Guid?, so swapped arguments still compile. TenantId, AnchorTime, UnAnchorTime and
    /// ModifierId are not set here and stay at their defaults until assigned.
    /// </summary>
    public ObstacleSnapshot(
        Guid id,
        Guid obstacleId,
        Guid qfuId,
        Guid? runwayId,
        Guid? airportId,
        Guid? obstacleTypeId,
        Guid? aerodromeObstacleId,
        int obstacleCode,
        int qfuCode,
        double distanceInMetersToEoT,
        double heightInFeetToEoT,
        double latDistanceInMeters) : base(id)
    {
        ObstacleCode = obstacleCode;
        QfuCode = qfuCode;
        DistanceInMetersToEoT = distanceInMetersToEoT;
        HeightInFeetToEoT = heightInFeetToEoT;
        LatDistanceInMeters = latDistanceInMeters;
        QfuId = qfuId;
        RunwayId = runwayId;
        AirportId = airportId;
        ObstacleTypeId = obstacleTypeId;
        AerodromeObstacleId = aerodromeObstacleId;
        ObstacleId = obstacleId;
    }
}
