// Stands in for the ABP package Volo.Abp.EntityFrameworkCore, which NuGet does not serve here.
// Own code: stores an entity's ExtraProperties as one JSON text column (works on SQLite).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Volo.Abp.Data;

namespace Volo.Abp.EntityFrameworkCore.ValueConverters;

public class ExtraPropertiesValueConverter : ValueConverter<ExtraPropertyDictionary, string>
{
    public ExtraPropertiesValueConverter()
        : base(d => Serialize(d), s => Deserialize(s))
    {
    }

    public static string Serialize(ExtraPropertyDictionary? dictionary)
    {
        return JsonSerializer.Serialize((Dictionary<string, object?>)(dictionary ?? new ExtraPropertyDictionary()));
    }

    public static ExtraPropertyDictionary Deserialize(string? json)
    {
        var result = new ExtraPropertyDictionary();
        if (string.IsNullOrWhiteSpace(json))
        {
            return result;
        }

        var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json);
        if (values == null)
        {
            return result;
        }

        foreach (var (key, value) in values)
        {
            result[key] = ToObject(value);
        }

        return result;
    }

    private static object? ToObject(JsonElement element)
    {
        return element.ValueKind switch
        {
            JsonValueKind.String => element.GetString(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Null or JsonValueKind.Undefined => null,
            JsonValueKind.Number => element.TryGetInt64(out var l) ? l : element.GetDouble(),
            _ => element.Clone()
        };
    }
}

/// <summary>
/// Compares extra-property dictionaries by their JSON form, so changes inside the dictionary are
/// detected and the snapshot is a copy.
/// </summary>
public class ExtraPropertiesValueComparer : ValueComparer<ExtraPropertyDictionary>
{
    public ExtraPropertiesValueComparer()
        : base(
            (a, b) => ExtraPropertiesValueConverter.Serialize(a) == ExtraPropertiesValueConverter.Serialize(b),
            d => ExtraPropertiesValueConverter.Serialize(d).GetHashCode(),
            d => ExtraPropertiesValueConverter.Deserialize(ExtraPropertiesValueConverter.Serialize(d)))
    {
    }
}
