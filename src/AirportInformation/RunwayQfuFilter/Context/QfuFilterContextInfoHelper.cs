using System;
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

public static class QfuFilterContextInfoHelper
{
    public static IDisposable Use(QfuFilterContext context)
    {
        Check.NotNull(context, nameof(context));
                
        // The previous context is captured so that disposing restores it, which lets scopes nest.
        var prevContext = QfuFilterContextInfo.GetContextOrNull();
        QfuFilterContextInfo.SetContext(context);

        return new DisposeAction(() =>
        {
            QfuFilterContextInfo.SetContext(prevContext);
        });
    }

    /// <summary>
    /// Merges a QfuFilterInput into the active context, or into a new one, and makes that context
    /// current for the returned scope.
    /// </summary>
    public static IDisposable Use(QfuFilterInput input)
    {
        Check.NotNull(input, nameof(input));

        // Reusing the outer context means input values overwrite its matching keys, except nulls.
        var context = QfuFilterContextInfo.GetContextOrNull() ?? new QfuFilterContext();
        
        // Already defined constant concerns
        context.TakeoffLandingStage = input.Stage;
        
        context.SetValue(nameof(input.AircraftTypeId), input.AircraftTypeId);
        // The stage is also stored by name, so dictionary readers see it alongside the typed
        // property.
        context.SetValue(nameof(context.TakeoffLandingStage), input.Stage);
        context.SetValue(nameof(input.RunwayEosidType), input.RunwayEosidType);
        
        foreach (var (key, value) in input.ExtraConcerns)
        {
            context.SetValue(key, value);
        }

        return Use(context);
    }
}
