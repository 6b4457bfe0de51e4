/*
 * Limits for runway fields. As compile-time constants, they are copied into every caller, so a
 * changed value takes effect only after dependent code is rebuilt.
 */
namespace IxbeRio.AirportManagement.AirportInformation;

public static class RunwayConst
{
    public const int RunwayIdentificationMaxLength = 7;
    public const int StrengthMaxLength = 32;
    public const int WidthInMetersMin = 10;
    public const int WidthInMetersMax = 100;
    public const int LengthInMetersMin = 100;
    public const int LengthInMetersMax = 6000;
    public const int MagneticBearingMin = 0;
    public const int MagneticBearingMax = 360;
}
