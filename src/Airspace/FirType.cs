/*
 * Two members with implicit values: Fir 0, which is the default, and Uir 1.
 */
namespace IxbeRio.AirportManagement.Airspace;

public enum FirType
{
    Fir,
    Uir
}
