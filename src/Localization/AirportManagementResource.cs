namespace IxbeRio.AirportManagement.Localization;

/// <summary>
/// Marker type of the module's texts; they are in AirportManagementResource.resx beside it.
/// </summary>
public class AirportManagementResource
{
}
