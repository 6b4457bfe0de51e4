/*
 * A to F hold values 1 to 6, so the default value 0 names no member.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum AerodromeReferenceLetterCode
{
    A = 1,
    B = 2,
    C = 3,
    D = 4,
    E = 5,
    F = 6
}
