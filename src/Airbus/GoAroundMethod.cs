/*
 * Three named options, with underlying values zero through two.
 */
namespace IxbeRio.AirportManagement.Airbus;

public enum GoAroundMethod
{
    Gradient,
    DeltaHeight,
    TargetAltitude
}
