/// <summary>
/// The maker's IxbeRio.RunwayUtils library, written here from its callers: runway identifier helpers.
/// </summary>
using System;
using System.Globalization;

namespace IxbeRio.RunwayUtils;

public static class RunwayIdentifierExtensions
{
    /// <summary>
    /// Returns the reciprocal runway: number n becomes ((n + 17) mod 36) + 1 in two digits,
    /// L and R swap, C and no letter stay ("09L" -> "27R", "19" -> "01").
    /// </summary>
    public static string GetOppositeRunwayIdentifier(this string runwayIdentifier)
    {
        ArgumentNullException.ThrowIfNull(runwayIdentifier);
        if (runwayIdentifier.Length < 2
            || !int.TryParse(runwayIdentifier.AsSpan(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out var number))
        {
            throw new ArgumentException($"'{runwayIdentifier}' is not a runway identifier.", nameof(runwayIdentifier));
        }

        var suffix = runwayIdentifier.Substring(2) switch
        {
            "L" => "R",
            "R" => "L",
            var other => other
        };
        return ((number + 17) % 36 + 1).ToString("00", CultureInfo.InvariantCulture) + suffix;
    }
}
