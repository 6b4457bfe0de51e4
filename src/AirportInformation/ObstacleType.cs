/*
 * Describes a kind of obstacle by numeric code, name and abbreviation, with creation and
 * modification auditing from its base class.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Auditing;

namespace IxbeRio.AirportManagement.AirportInformation;
public class ObstacleType : AuditedEntity<Guid>
{
    public virtual int ObstacleTypeCode { get; set; }

    public virtual string Name { get; set; }

    public virtual string Abbreviation { get; set; }

    public ObstacleType()
    {
    }

    public ObstacleType(Guid id, int obstacleTypeCode, string name, string abbreviation) : base(id)
    {
        // A blank name or abbreviation, or one longer than 64 or 32 characters, throws
        // ArgumentException; the code is not checked.
        Check.NotNullOrWhiteSpace(name, nameof(name), 64);
        Check.NotNullOrWhiteSpace(abbreviation, nameof(abbreviation), 32);
        ObstacleTypeCode = obstacleTypeCode;
        Name = name;
        Abbreviation = abbreviation;
    }
}
