/*
 * Holds the string names of the known filter concerns; each constant equals its own identifier,
 * e.g. AirportIcaoIdentifier is "AirportIcaoIdentifier".
 */
namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

public class QfuFilterContextConcerns
{
    public const string AirportIcaoIdentifier = nameof(AirportIcaoIdentifier);
    public const string AircraftTypeName = nameof(AircraftTypeName);
    public const string AircraftTypeId = nameof(AircraftTypeId);
    public const string RunwayEosidType = nameof(RunwayEosidType);
}
