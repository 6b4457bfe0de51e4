using System;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace IxbeRio.AirportManagement.Bombardier;

public class BombardierQfu : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    /// <summary>
    /// With IMultiTenant, a null TenantId marks the record as host-owned.
    /// </summary>
    public virtual Guid? TenantId { get; set; }
    /// <summary>
    /// Referenz auf die Bahnrichtung (QFU)
    /// </summary>
    public virtual int QfuCode { get; set; }
    /// <summary>
    /// HGA/LGA Flagge
    /// </summary>
    public virtual BombardierFixedGrossLevelOffHeightFlag? FixedGrossLevelOffHeightFlag { get; set; }
    /// <summary>
    /// Hanghöhe in Fuß (H<sub>GA</sub> oder H<sub>LGA</sub>)
    /// </summary>
    public virtual double? GrossLevelOffHeightInFeet { get; set; }
    /// <summary>
    /// Brutto-Nach-Start-Steigung  
    /// </summary>
    public virtual double? ApproachClimbGrossGradientInPercent { get; set; }
    /// <summary>
    /// Brutto-Lande-Fehlanflug-Steigung
    /// </summary>
    public virtual double? LandingClimbGrossGradientInPercent { get; set; }
    /// <summary>
    /// Verknüpfung mit dem Flughafen, bei welchem dieses (QFU) benutzung findet
    /// </summary>
    /// <remarks>
    /// dient dazu die Abflugverfahren hinzufügen zu können
    /// </remarks>
    public Guid? AirportId { get; set; }
    /// <summary>
    /// Verknüpfung auf die Ziel-Bahn, bei welcher dieses (QFU) benutzung findet - kann die Bahn im Flughafen (falls vorhanden) oder im BMT sein
    /// </summary>
    /// <remarks>
    /// dient dazu die Abflugverfahren hinzufügen zu können
    /// </remarks>
    public Guid RunwayId { get; set; }
    /// <summary>
    /// Verknüpfung mit der Starbahn, bei welcher dieses (QFU) benutzung findet
    /// Referenz auf die Bahnrichtung
    /// </summary>
    public Guid QfuId { get; set; }

    /// <summary>
    /// This leaves every value at its default, including a null TenantId and an empty RunwayId and
    /// QfuId.
    /// </summary>
    public BombardierQfu()
    {
    }

    /// <summary>
    /// TenantId is not a parameter, so callers must set it after construction or the record stays
    /// host-owned.
    /// </summary>
    public BombardierQfu(Guid id,
        Guid? airportId,
        Guid runwayId,
        Guid qfuId,
        int qfuCode,
        BombardierFixedGrossLevelOffHeightFlag? fixedGrossLevelOffHeightFlag = null,
        double? grossLevelOffHeightInFeet = null,
        double? approachClimbGrossGradientInPercent = null,
        double? landingClimbGrossGradientInPercent = null) : base(id)
    {
        // QfuCode and QfuId are stored independently, and nothing here checks that they refer to
        // the same runway direction.
        QfuCode = qfuCode;
        // Level-off and gradient values may stay null when no performance data is known for this
        // direction.
        FixedGrossLevelOffHeightFlag = fixedGrossLevelOffHeightFlag;
        GrossLevelOffHeightInFeet = grossLevelOffHeightInFeet;
        ApproachClimbGrossGradientInPercent = approachClimbGrossGradientInPercent;
        LandingClimbGrossGradientInPercent = landingClimbGrossGradientInPercent;
        AirportId = airportId;
        RunwayId = runwayId;
        QfuId = qfuId;
    }
}
