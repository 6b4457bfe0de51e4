/*
 * Code1 to Code4 hold values 1 to 4, so the default value 0 names no member.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum AerodromeReferenceNumericCode
{
    Code1 = 1,
    Code2 = 2,
    Code3 = 3,
    Code4 = 4
}
