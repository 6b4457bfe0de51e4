/*
 * Multi-tenant, fully audited aggregate recording one obstacle against a QFU: its distance in
 * metres and height in feet relative to EoT, its lateral distance, and integer codes for the
 * obstacle and the QFU. QfuId is the only required link, while runway, airport, aerodrome obstacle
 * and obstacle type are nullable Guids.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.AirportInformation {
    public class Obstacle : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual int ObstacleCode { get; set; }
        public virtual int QfuCode { get; set; }
        public virtual double DistanceInMetersToEoT { get; set; }
        public virtual double HeightInFeetToEoT { get; set; }
        public virtual double LatDistanceInMeters { get; set; }

        public Guid QfuId { get; set; }
        public Guid? RunwayId { get; set; }
        public Guid? AirportId { get; set; }
        public Guid? AerodromeObstacleId { get; set; }
        public Guid? ObstacleTypeId { get; set; }

        public Obstacle() { }

        /// <summary>
        /// Copies every argument as given with no Check calls, so no null, range or length rule
        /// applies here; the parameterless constructor above serves row loading.
        /// </summary>
        public Obstacle(
            Guid id,
            Guid qfuId,
            Guid? runwayId,
            Guid? airportId,
            Guid? aerodromeObstacleId,
            Guid? obstacleTypeId,
            int obstacleCode,
            int qfuCode,
            double distanceInMetersToEoT,
            double heightInFeetToEoT,
            double latDistanceInMeters
        ) : base(id)
        {
            ObstacleCode = obstacleCode;
            QfuCode = qfuCode;
            DistanceInMetersToEoT = distanceInMetersToEoT;
            HeightInFeetToEoT = heightInFeetToEoT;
            LatDistanceInMeters = latDistanceInMeters;
            QfuId = qfuId;
            RunwayId = runwayId;
            AirportId = airportId;
            AerodromeObstacleId = aerodromeObstacleId;
            ObstacleTypeId = obstacleTypeId;
        }
    }
}
