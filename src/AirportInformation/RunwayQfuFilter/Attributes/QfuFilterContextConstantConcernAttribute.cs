/*
 * Declares an attribute that attaches a named concern with a fixed value to a class, method or
 * interface, along with the takeoff/landing stages it applies to.
 */
using System;
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Attributes;

/// <summary>
/// AllowMultiple lets one target carry several concerns at once.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = true)]
public class QfuFilterContextConstantConcernAttribute : Attribute
{
    public string ConcernName { get; }

    public object? Value { get; }
    
    public TakeoffLandingStages AvailableStages { get; set; } = TakeoffLandingStages.Both;

    public QfuFilterContextConstantConcernAttribute(string concernName, object? value)
    {
        Check.NotNullOrWhiteSpace(concernName, nameof(concernName));
        ConcernName = concernName;
        Value = value;
    }
}
