/*
 * Adds the QFU filter context interceptor during service registration to implementation types that
 * are marked for it and not in ABP's proxy ignore list.
 */
using System;
using System.Reflection;
using IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DynamicProxy;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;

public static class QfuFilterContextInterceptorRegistrar
{
    public static void RegisterIfNeeded(IOnServiceRegistredContext context)
    {
        if (ShouldIntercept(context.ImplementationType))
        {
            // TryAdd keeps the interceptor from being added twice to one service.
            context.Interceptors.TryAdd<QfuFilterContextInterceptor>();
        }
    }
    
    private static bool ShouldIntercept(Type type)
    {
        return !DynamicProxyIgnoreTypes.Contains(type, true)
               && QfuFilterContextHelper.IsQfuFilterContextType(type.GetTypeInfo());
    }
}
