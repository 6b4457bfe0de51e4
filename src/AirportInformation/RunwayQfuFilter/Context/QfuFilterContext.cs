/*
 * Holds the state of one QFU filter call: a typed takeoff/landing stage plus a dictionary of named
 * concern values that callers overwrite, set once, read, or compute on demand.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Data;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

public class QfuFilterContext : IHasExtraProperties
{
    /// <summary>
    /// Kept apart from ExtraProperties so the interceptor can test and set it directly.
    /// </summary>
    internal TakeoffLandingStage? TakeoffLandingStage { get; set; }
    public ExtraPropertyDictionary ExtraProperties { get; }

    public QfuFilterContext()
    {
        ExtraProperties = new ExtraPropertyDictionary();
        this.SetDefaultsForExtraProperties();
    }
    
    public void SetValue<T>(string concernName, T value)
    {
        // Nulls are dropped, so a null never clears or overwrites an existing value.
        if (value == null)
        {
            return;
        }

        ExtraProperties[concernName] = value;
    }

    public void SetValueIfDefault<T>(string concernName, T value)
    {
        // Key presence decides: an existing value is never replaced. A null passed here leaves the
        // key absent for a later writer.
        if (!ExtraProperties.ContainsKey(concernName))
        {
            this.SetValue(concernName, value);
        }
    }
    
    public T GetValueOrDefault<T>(string concernName, T defaultValue = default)
    {
        if (ExtraProperties.TryGetValue(concernName, out var value))
        {
            // Direct cast: a stored value of another type throws.
            return (T)value;
        }
        return defaultValue;
    }
    
    public async Task<T> GetOrAddValueAsync<T>(string concernName, Func<Task<T>> factory)
    {
        if (ExtraProperties.TryGetValue(concernName, out var value))
        {
            return (T)value;
        }

        var newValue = await factory().ConfigureAwait(false);
        // Stored without SetValue's null check, so a null result is cached too.
        ExtraProperties[concernName] = newValue;
        
        return newValue;
    }
}
