/*
 * Declares a property attribute that ties a named concern to a property, along with the stages it
 * applies to.
 */
using System;
using System.Runtime.CompilerServices;
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class QfuFilterContextPropertyConcernAttribute : Attribute
{
    public string ConcernName { get; }

    public string? PropertyName { get; }
    
    public TakeoffLandingStages AvailableStages { get; set; } = TakeoffLandingStages.Both;
    
    /// <summary>
    /// Because of CallerMemberName, leaving out propertyName makes the compiler pass the name of
    /// the member the attribute is applied to, so callers rarely need to give it.
    /// </summary>
    public QfuFilterContextPropertyConcernAttribute(string concernName, [CallerMemberName] string? propertyName = null)
    {
        Check.NotNullOrWhiteSpace(concernName, nameof(concernName));
        ConcernName = concernName;
        PropertyName = propertyName;
    }
}
