/*
 * Declares a parameter attribute that maps a named concern to a parameter name, along with the
 * stages it applies to.
 */
using System;
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Attributes;

[AttributeUsage(AttributeTargets.Parameter)]
public class QfuFilterContextParameterConcernAttribute : Attribute
{
    public string ConcernName { get; }

    public string ParameterName { get; }
    
    public TakeoffLandingStages AvailableStages { get; set; } = TakeoffLandingStages.Both;
    
    public QfuFilterContextParameterConcernAttribute(string concernName, string parameterName)
    {
        // Only the concern name is checked; parameterName is stored as given, even when null or
        // blank.
        Check.NotNullOrWhiteSpace(concernName, nameof(concernName));
        ConcernName = concernName;
        ParameterName = parameterName;
    }
}
