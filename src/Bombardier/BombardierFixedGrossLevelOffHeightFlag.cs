/*
 * Two members with implicit values: Hga 0, which is the default, and Lga 1.
 */
namespace IxbeRio.AirportManagement.Bombardier;

public enum BombardierFixedGrossLevelOffHeightFlag
{
    Hga,
    Lga
}
