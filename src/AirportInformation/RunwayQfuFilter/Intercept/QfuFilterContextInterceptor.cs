/*
 * Intercepts methods marked for the QFU filter context and makes sure a context exists while they
 * run. The context is reused from the caller if one is active, otherwise created and scoped to the
 * call. Before proceeding, concern values are gathered from the method's attributes, its
 * parameters, properties of its parameters, and arguments carrying extra concerns. Every write is
 * set-if-absent, so values already in the context win.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Attributes;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DynamicProxy;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;

public class QfuFilterContextInterceptor : AbpInterceptor, ITransientDependency
{
    public async override Task InterceptAsync(IAbpMethodInvocation invocation)
    {
        // Unmarked methods pass straight through without touching any context.
        if (!QfuFilterContextHelper.IsQfuFilterContextMethod(invocation.Method, out _))
        {
            await invocation.ProceedAsync().ConfigureAwait(false);
            return;
        }
        
        var context = QfuFilterContextInfo.GetContextOrNull();
        if (context == null)
        {
            // The concerns are gathered before the scope starts; the using scope then restores the
            // previous (null) context once the call completes.
            context = new QfuFilterContext();
            
            // Update concern from args
            UpdateContextConcerns(context, invocation);
            
            // Setup the context first
            using var contextScope = QfuFilterContextInfoHelper.Use(context);
            await invocation.ProceedAsync().ConfigureAwait(false);
        }
        else
        {
            // Update concern from args
            UpdateContextConcerns(context, invocation);
            
            // A nested call adds its concerns to the outer context and keeps what is already
            // there.
            await invocation.ProceedAsync().ConfigureAwait(false);
        }
    }

    private void UpdateContextConcerns(QfuFilterContext context, IAbpMethodInvocation invocation)
    {
        // ToDictionary throws if two attributes of one kind share a ConcernName.
        var methodConstantConcernAttrDic = invocation.Method
            .GetCustomAttributes(true)
            .OfType<QfuFilterContextConstantConcernAttribute>()
            .ToDictionary(x => x.ConcernName);

        // Scans every public property of each parameter's declared type and records the parameter
        // index, so the value can be read from the live argument later.
        var methodPropertyConcernAttrDic = invocation.Method
            .GetParameters()
            .SelectMany((pi, i) => 
                pi.ParameterType.GetProperties()
                    .SelectMany(propertyInfo => propertyInfo.GetCustomAttributes<QfuFilterContextPropertyConcernAttribute>()
                        .Select(attr => (
                            ParameterType: pi.ParameterType,
                            ParameterIndex: i,
                            Attr: attr))))
            .ToDictionary(x => x.Attr.ConcernName);

        var methodParameterConcernAttrDic = invocation.Method
            .GetParameters()
            .SelectMany(pi => pi.GetCustomAttributes<QfuFilterContextParameterConcernAttribute>())
            .ToDictionary(x => x.ConcernName);
        
        // Check the known concerns first
        if (context.TakeoffLandingStage == null)
        {
            // The stage is resolved only if not already known, taking a parameter attribute first,
            // then a property attribute, then a constant. If none of these exists, the call fails.
            if (methodParameterConcernAttrDic.TryGetValue(nameof(context.TakeoffLandingStage), out var parameterConcernAttr))
            {
                var concernValue = invocation.ArgumentsDictionary[parameterConcernAttr.ParameterName];
                context.TakeoffLandingStage = (TakeoffLandingStage)concernValue;
            }
            else if (methodPropertyConcernAttrDic.TryGetValue(nameof(context.TakeoffLandingStage), out var propertyConcernAttr))
            {
                var parameterValue = invocation.Arguments[propertyConcernAttr.ParameterIndex];
                var propertyValue = propertyConcernAttr.ParameterType
                    .GetProperty(propertyConcernAttr.Attr.PropertyName)
                    .GetValue(parameterValue);
                context.TakeoffLandingStage = (TakeoffLandingStage)propertyValue;
            }
            else if (methodConstantConcernAttrDic.TryGetValue(nameof(context.TakeoffLandingStage), out var constantConcernAttr))
            {
                context.TakeoffLandingStage = (TakeoffLandingStage)constantConcernAttr.Value;
            }
            else
            {
                throw new AbpException("The TakeoffLandingStage is not defined!");
            }
        }

        // Stage becomes a flag for filtering attributes: Takeoff to Takeoff, Landing to Landing,
        // and anything else, including null, to Identify.
        var stageFlag = context.TakeoffLandingStage switch
        {
            TakeoffLandingStage.Takeoff => TakeoffLandingStages.Takeoff,
            TakeoffLandingStage.Landing => TakeoffLandingStages.Landing,
            _ => TakeoffLandingStages.Identify
        };

        // Constant concerns
        var constantConcerns = methodConstantConcernAttrDic.Values
            .Where(x => x.AvailableStages.HasFlag(stageFlag));
        // Constants run before property and parameter concerns, so for a shared name the constant
        // wins unless its value is null.
        foreach (var constantConcern in constantConcerns)
        {
            context.SetValueIfDefault<object>(constantConcern.ConcernName, constantConcern.Value);
        }

        // Property concerns
        var propertyConcerns = methodPropertyConcernAttrDic.Values
            .Where(x => x.Attr.AvailableStages.HasFlag(stageFlag));
        foreach (var (parameterType, parameterIndex, propertyConcern) in propertyConcerns)
        {
            var parameterValue = invocation.Arguments[parameterIndex];
            // A null argument contributes none of its property concerns.
            if (parameterValue == null)
            {
                continue;
            }
            
            // If the named property is missing, the lookup yields null, which SetValue ignores.
            var concernValue = parameterType
                .GetProperty(propertyConcern.PropertyName)
                ?.GetValue(parameterValue);
            context.SetValueIfDefault(propertyConcern.ConcernName, concernValue);
        }
        
        // Parameter concerns
        var parameterConcerns = methodParameterConcernAttrDic.Values
            .Where(x => x.AvailableStages.HasFlag(stageFlag));
        foreach (var parameterConcern in parameterConcerns)
        {
            // The attribute's ParameterName must match a real parameter name, or the lookup
            // throws.
            var concernValue = invocation.ArgumentsDictionary[parameterConcern.ParameterName];
            context.SetValueIfDefault(parameterConcern.ConcernName, concernValue);
        }
        
        // Extra concerns
        foreach (var parameterValue in invocation.Arguments)
        {
            // Any argument implementing IHasExtraConcerns contributes, whatever its position.
            if (parameterValue is not IHasExtraConcerns hasExtraConcernsInput)
            {
                continue;
            }

            // Null ExtraConcerns is treated as empty.
            foreach (var (key, value) in hasExtraConcernsInput.ExtraConcerns ?? new ExtraPropertyDictionary())
            {
                context.SetValueIfDefault(key, value);
            }
        }
    }
}
