/*
 * Ten categories valued one to ten, so the default value zero has no name.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public enum AerodromeFireFightingCategory
{
    Category1 = 1,
    Category2 = 2,
    Category3 = 3,
    Category4 = 4,
    Category5 = 5,
    Category6 = 6,
    Category7 = 7,
    Category8 = 8,
    Category9 = 9,
    Category10 = 10
}
