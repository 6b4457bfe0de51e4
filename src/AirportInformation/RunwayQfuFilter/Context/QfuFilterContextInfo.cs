/*
 * Keeps the current QfuFilterContext in an AsyncLocal, so it flows into awaited and child async
 * work of the code that set it. GetContext demands one; GetContextOrNull lets callers test.
 */
using System.Threading;
using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

public class QfuFilterContextInfo
{
    private static readonly AsyncLocal<QfuFilterContext> ContextAsyncLocal = new AsyncLocal<QfuFilterContext>();
    
    public static QfuFilterContext GetContext()
    {
        return ContextAsyncLocal.Value ??
               throw new AbpException("Invoke RunwayQfuFilterContextInfoHelper.Use() method before use the context.");
    }

    public static QfuFilterContext GetContextOrNull()
    {
        return ContextAsyncLocal.Value;
    }
    
    internal static void SetContext(QfuFilterContext context)
    {
        ContextAsyncLocal.Value = context;
    }
    
    internal static void RemoveContext()
    {
        ContextAsyncLocal.Value = null;
    }
}
