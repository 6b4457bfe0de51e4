/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: value helpers for comparer overrides.
/// </summary>
using System;

namespace IxbeRio.ObjectsComparer.Utilities;

public static class ObjectUtility
{
    /// <summary>Null equals only null; otherwise equal when |x - y| &lt;= tolerance.</summary>
    public static bool IsEqual(double? x, double? y, double tolerance = double.Epsilon)
    {
        if (x == null || y == null)
        {
            return x == null && y == null;
        }

        return x.Value == y.Value || Math.Abs(x.Value - y.Value) <= tolerance;
    }
}
