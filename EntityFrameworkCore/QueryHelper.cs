using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;

namespace IxbeRio.AirportManagement.EntityFrameworkCore;

/// <summary>
/// Sorting and paging shared by the repositories: `sorting` is a System.Linq.Dynamic.Core order
/// string ("Name desc, IcaoIdentifier"). On a WithNavigationProperties query a clause that names a
/// property of the main entity ("name") is read as that entity's ("Airport.name").
/// </summary>
internal static class QueryHelper
{
    public static IQueryable<T> SortAndPage<T>(this IQueryable<T> query, string? sorting, string defaultSorting, int maxResultCount, int skipCount, string? mainMember = null)
    {
        var order = string.IsNullOrWhiteSpace(sorting) ? defaultSorting : Qualify(typeof(T), sorting, mainMember);
        query = query.OrderBy(order);
        if (skipCount > 0)
        {
            query = query.Skip(skipCount);
        }

        if (maxResultCount < int.MaxValue)
        {
            query = query.Take(Math.Max(maxResultCount, 0));
        }

        return query;
    }

    private static string Qualify(Type type, string sorting, string? mainMember)
    {
        if (mainMember == null)
        {
            return sorting;
        }

        return string.Join(", ", sorting.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(clause =>
            {
                var property = clause.Split(' ', 2)[0];
                var isWrapperMember = property.Contains('.') ||
                                      type.GetProperty(property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null;
                return isWrapperMember ? clause : mainMember + "." + clause;
            }));
    }

    /// <summary>
    /// Upper-cased filter text for a case-insensitive "contains" (x.ToUpper().Contains(text)).
    /// </summary>
    public static string? ToUpperOrNull(this string? text)
    {
        return string.IsNullOrWhiteSpace(text) ? null : text.ToUpperInvariant();
    }
}
