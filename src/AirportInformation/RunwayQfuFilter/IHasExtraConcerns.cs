using Volo.Abp.Data;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter;

/// <summary>
/// An argument whose extra concerns the QFU filter context interceptor copies into the context.
/// </summary>
public interface IHasExtraConcerns
{
    ExtraPropertyDictionary ExtraConcerns { get; }
}
