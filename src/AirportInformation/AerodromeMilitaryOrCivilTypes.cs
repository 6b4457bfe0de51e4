/*
 * Three members with implicit values: Civil 0, the default, then Military 1 and Joint 2.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum AerodromeMilitaryOrCivilTypes
{
    Civil,
    Military,
    Joint
}
