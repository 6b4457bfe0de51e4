/*
 * Reflection checks that decide whether a type, or one of its methods, carries the QFU filter
 * context marker, with inherited declarations included. The type check accepts the marker either
 * on the type itself or on any instance method of any visibility. The method check also hands back
 * the first matching attribute instance through its out parameter.
 */
using System.Linq;
using Volo.Abp;
using Volo.Abp.Reflection;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;

internal static class QfuFilterContextHelper
{
    public static bool IsQfuFilterContextType(System.Reflection.TypeInfo implementationType)
    {
        return HasQfuFilterContextAttribute(implementationType) || AnyMethodHasQfuFilterContextAttribute(implementationType);
    }

    public static bool IsQfuFilterContextMethod(System.Reflection.MethodInfo methodInfo, out QfuFilterContextAttribute qfuFilterContextAttribute)
    {
        Check.NotNull(methodInfo, nameof(methodInfo));

        const bool Inherit = true;
        // Inherit set to true lets a marker declared on an overridden base method count; if
        // several match, only the first is handed back.
        var serviceMethodAttributes = methodInfo.GetCustomAttributes(Inherit).OfType<QfuFilterContextAttribute>().ToArray();

        if (serviceMethodAttributes.Any())
        {
            qfuFilterContextAttribute = serviceMethodAttributes[0];
            return true;
        }

        qfuFilterContextAttribute = null;
        return false;
    }

    private static bool AnyMethodHasQfuFilterContextAttribute(System.Reflection.TypeInfo implementationType)
    {
        return implementationType
            .GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
            .Any(HasQfuFilterContextAttribute);
    }

    private static bool HasQfuFilterContextAttribute(System.Reflection.MemberInfo methodInfo)
    {
        return methodInfo.IsDefined(typeof(QfuFilterContextAttribute), true);
    }
}
