// Stand-in for the ABP package Volo.Abp.Castle.Core, which NuGet does not serve here. Own code on
// Castle.Core.AsyncInterceptor: runs an IAbpInterceptor around a Castle invocation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Volo.Abp.DynamicProxy;

namespace Volo.Abp.Autofac;

public class AbpAsyncInterceptorAdapter : IAsyncInterceptor
{
    private readonly IAbpInterceptor _abpInterceptor;

    public AbpAsyncInterceptorAdapter(IAbpInterceptor abpInterceptor)
    {
        _abpInterceptor = abpInterceptor;
    }

    public void InterceptSynchronous(IInvocation invocation)
    {
        var methodInvocation = new CastleAbpMethodInvocationAdapter(invocation, invocation.CaptureProceedInfo());
        _abpInterceptor.InterceptAsync(methodInvocation).GetAwaiter().GetResult();
        invocation.ReturnValue = methodInvocation.ReturnValue;
    }

    public void InterceptAsynchronous(IInvocation invocation)
    {
        invocation.ReturnValue = InterceptAsync(new CastleAbpMethodInvocationAdapter(invocation, invocation.CaptureProceedInfo()));
    }

    public void InterceptAsynchronous<TResult>(IInvocation invocation)
    {
        invocation.ReturnValue = InterceptAsync<TResult>(new CastleAbpMethodInvocationAdapter(invocation, invocation.CaptureProceedInfo()));
    }

    private async Task InterceptAsync(CastleAbpMethodInvocationAdapter methodInvocation)
    {
        await _abpInterceptor.InterceptAsync(methodInvocation).ConfigureAwait(false);
    }

    private async Task<TResult> InterceptAsync<TResult>(CastleAbpMethodInvocationAdapter methodInvocation)
    {
        await _abpInterceptor.InterceptAsync(methodInvocation).ConfigureAwait(false);
        return (TResult)methodInvocation.ReturnValue!;
    }
}

/// <summary>
/// The IAbpMethodInvocation view of a Castle invocation; ProceedAsync runs the next interceptor or
/// the target and awaits it when it returns a task.
/// </summary>
public class CastleAbpMethodInvocationAdapter : IAbpMethodInvocation
{
    private readonly IInvocation _invocation;
    private readonly IInvocationProceedInfo _proceedInfo;
    private readonly Lazy<IReadOnlyDictionary<string, object>> _argumentsDictionary;

    public CastleAbpMethodInvocationAdapter(IInvocation invocation, IInvocationProceedInfo proceedInfo)
    {
        _invocation = invocation;
        _proceedInfo = proceedInfo;
        _argumentsDictionary = new Lazy<IReadOnlyDictionary<string, object>>(() => invocation.Method.GetParameters()
            .ToDictionary(p => p.Name!, p => invocation.Arguments[p.Position]));
    }

    public object[] Arguments => _invocation.Arguments;

    public IReadOnlyDictionary<string, object> ArgumentsDictionary => _argumentsDictionary.Value;

    public Type[] GenericArguments => _invocation.GenericArguments;

    public object TargetObject => _invocation.InvocationTarget ?? _invocation.MethodInvocationTarget;

    public MethodInfo Method => _invocation.MethodInvocationTarget ?? _invocation.Method;

    public object? ReturnValue { get; set; }

    public async Task ProceedAsync()
    {
        _proceedInfo.Invoke();
        var returnValue = _invocation.ReturnValue;
        if (returnValue is Task task)
        {
            await task.ConfigureAwait(false);
            var resultProperty = task.GetType().GetProperty("Result");
            ReturnValue = _invocation.Method.ReturnType.IsGenericType ? resultProperty?.GetValue(task) : null;
            return;
        }

        ReturnValue = returnValue;
    }
}
