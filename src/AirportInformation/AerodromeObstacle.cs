/*
 * Models one obstacle recorded for an airport: serial number, magnetic bearing, distance in
 * metres, elevation in feet, lighting and an identifier, with a required airport id and an
 * optional obstacle type id. It is a tenant-scoped, fully audited aggregate root. The
 * parameterised constructor rejects bearings outside 0 to 360 before assigning anything and copies
 * the id's string form into Identifier; the public setters accept any value afterwards.
 */
using System;
using IxbeRio.AirportManagement.AirportInformation;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation;
public class AerodromeObstacle : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }
    public virtual int SerialNumber { get; set; }
    public virtual short MagneticBearing { get; set; }
    public virtual int DistanceInMeters { get; set; }
    public virtual double ElevationInFeet { get; set; }
    public virtual bool Lighted { get; set; }
    public virtual string? Identifier { get; set; }

    public Guid? ObstacleTypeId { get; set; }
    public Guid AirportId { get; set; }

    /// <summary>
    /// Performs no checks; every property keeps its default, so Identifier stays null.
    /// </summary>
    public AerodromeObstacle()
    {
    }

    public AerodromeObstacle(
        Guid id, Guid? obstacleTypeId, Guid airportId, int serialNumber, short magneticBearing, int distanceInMeters, double elevationInFeet, bool lighted)
    : base(id)
    {
        // Both ends of the range are allowed: 0 and 360 pass, while -1 or 361 throw before any
        // property is assigned.
        if (magneticBearing < 0)
        {
            throw new ArgumentOutOfRangeException(
                paramName: nameof(magneticBearing),
                actualValue: magneticBearing,
                message: "The value of 'magneticBearing' cannot be lower than 0"
            );
        }

        if (magneticBearing > 360)
        {
            throw new ArgumentOutOfRangeException(
                paramName: nameof(magneticBearing),
                actualValue: magneticBearing,
                message: "The value of 'magneticBearing' cannot be greater than 360"
            );
        }

        Identifier = id.ToString();
        SerialNumber = serialNumber;
        MagneticBearing = magneticBearing;
        DistanceInMeters = distanceInMeters;
        ElevationInFeet = elevationInFeet;
        Lighted = lighted;

        ObstacleTypeId = obstacleTypeId;
        AirportId = airportId;
    }

}
