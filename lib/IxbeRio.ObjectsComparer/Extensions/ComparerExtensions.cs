/// <summary>
/// The maker's IxbeRio.ObjectsComparer library, written here from its callers: chainable set-up of an ObjectsComparer Comparer&lt;T&gt;.
/// </summary>
using System;
using System.Linq.Expressions;
using System.Reflection;
using ObjectsComparer;

namespace IxbeRio.ObjectsComparer.Extensions;

public static class ComparerExtensions
{
    private static readonly string[] FullAuditedMemberNames =
    {
        "CreationTime", "CreatorId", "LastModificationTime", "LastModifierId", "IsDeleted", "DeleterId", "DeletionTime"
    };

    /// <summary>Leaves the member out of the comparison.</summary>
    public static Comparer<T> Ignore<T, TProp>(this Comparer<T> comparer, Expression<Func<T, TProp>> member)
    {
        var memberInfo = GetMember(member);
        comparer.IgnoreMember(m => IsSameMember(m, memberInfo));
        return comparer;
    }

    /// <summary>Compares the member with <paramref name="compare"/> instead of by default.</summary>
    public static Comparer<T> AddComparerOverride<T, TProp>(
        this Comparer<T> comparer,
        Expression<Func<T, TProp>> member,
        Func<TProp, TProp, ComparisonSettings, bool> compare)
    {
        var memberInfo = GetMember(member);
        comparer.AddComparerOverride(new DynamicValueComparer<TProp>(compare), m => IsSameMember(m, memberInfo));
        return comparer;
    }

    /// <summary>Leaves out the members named as the full-audited ones (CreationTime ... DeletionTime).</summary>
    public static Comparer<T> IgnoreFullAuditedObjectProperties<T>(this Comparer<T> comparer)
    {
        comparer.IgnoreMember(m => Array.IndexOf(FullAuditedMemberNames, m.Name) >= 0);
        return comparer;
    }

    /// <summary>Leaves out the member named ExtraProperties.</summary>
    public static Comparer<T> IgnoreExtraProperties<T>(this Comparer<T> comparer)
    {
        comparer.IgnoreMember(m => m.Name == "ExtraProperties");
        return comparer;
    }

    // The library enumerates members through the compared type, so a member inherited from a base
    // class is not the same MemberInfo object as the one in the expression: match by declaring type and name.
    private static bool IsSameMember(MemberInfo candidate, MemberInfo member) =>
        candidate.Name == member.Name && candidate.DeclaringType == member.DeclaringType;

    private static MemberInfo GetMember<T, TProp>(Expression<Func<T, TProp>> member)
    {
        var body = member.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : member.Body;
        return (body as MemberExpression)?.Member
            ?? throw new ArgumentException($"'{member}' does not select a member.", nameof(member));
    }
}
