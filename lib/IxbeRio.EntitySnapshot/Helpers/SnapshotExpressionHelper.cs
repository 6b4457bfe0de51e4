// The maker's IxbeRio.EntitySnapshot library, written here from its callers in src/.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using IxbeRio.EntitySnapshot.Anchoring;

namespace IxbeRio.EntitySnapshot.Helpers;

/// <summary>
/// Reflection and expression-tree helpers that let entity predicates run on snapshot tables.
/// </summary>
public static class SnapshotExpressionHelper
{
    private static readonly ConcurrentDictionary<Type, PropertyInfo> AnchorKeys = new();

    /// <summary>The snapshot property marked [AnchorEntityForeignKey], looked up once per type.</summary>
    public static PropertyInfo GetAnchorForeignKey(Type snapshotType) =>
        AnchorKeys.GetOrAdd(snapshotType, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(p => Attribute.IsDefined(p, typeof(AnchorEntityForeignKeyAttribute), true))
            ?? throw new InvalidOperationException($"{t.FullName} has no property marked [AnchorEntityForeignKey]."));

    /// <summary>
    /// The value as a member read on a constant (so EF Core makes it a query parameter), converted
    /// to asType when that differs (e.g. Guid to Guid?).
    /// </summary>
    public static Expression Value<T>(T value, Type asType)
    {
        Expression read = Expression.Field(Expression.Constant(new StrongBox<T>(value)), nameof(StrongBox<T>.Value));
        return read.Type == asType ? read : Expression.Convert(read, asType);
    }

    /// <summary>
    /// Rewrites an entity predicate onto the snapshot type: each member read on the entity becomes
    /// the same-named snapshot property, Id becoming the anchor foreign key, with a conversion where
    /// the types differ. Everything else (constants, closures, calls) is kept.
    /// </summary>
    public static Expression<Func<TSnapshot, bool>> ToSnapshotPredicate<TEntity, TSnapshot>(Expression<Func<TEntity, bool>> predicate)
    {
        var snapshot = Expression.Parameter(typeof(TSnapshot), "s");
        var visitor = new EntityToSnapshotVisitor(predicate.Parameters[0], snapshot, GetAnchorForeignKey(typeof(TSnapshot)));
        return Expression.Lambda<Func<TSnapshot, bool>>(visitor.Visit(predicate.Body), snapshot);
    }

    private sealed class EntityToSnapshotVisitor(ParameterExpression entity, ParameterExpression snapshot, PropertyInfo anchorKey) : ExpressionVisitor
    {
        /// <summary>The conversions this visitor added from a nullable snapshot property (T? to T).</summary>
        private readonly HashSet<Expression> _narrowed = [];

        /// <summary>
        /// A comparison with a narrowed side is made in the nullable type instead, so that a null
        /// snapshot value compares unequal rather than failing the conversion.
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression node)
        {
            var left = Visit(node.Left);
            var right = Visit(node.Right);
            if (node.NodeType is ExpressionType.Equal or ExpressionType.NotEqual or ExpressionType.LessThan or ExpressionType.LessThanOrEqual
                    or ExpressionType.GreaterThan or ExpressionType.GreaterThanOrEqual
                && (_narrowed.Contains(left) || _narrowed.Contains(right)))
            {
                var nullable = _narrowed.Contains(left) ? ((UnaryExpression)left).Operand.Type : ((UnaryExpression)right).Operand.Type;
                return Expression.MakeBinary(node.NodeType, Widen(left, nullable), Widen(right, nullable));
            }

            return node.Update(left, VisitAndConvert(node.Conversion, nameof(VisitBinary)), right);
        }

        private Expression Widen(Expression side, Type nullable) =>
            _narrowed.Contains(side) ? ((UnaryExpression)side).Operand : side.Type == nullable ? side : Expression.Convert(side, nullable);

        protected override Expression VisitMember(MemberExpression node)
        {
            if (Unwrap(node.Expression) != entity)
            {
                return base.VisitMember(node);
            }

            var target = node.Member.Name == "Id"
                ? anchorKey
                : snapshot.Type.GetProperty(node.Member.Name, BindingFlags.Public | BindingFlags.Instance)
                  ?? throw new InvalidOperationException($"{snapshot.Type.FullName} has no property {node.Member.Name} for a predicate on {entity.Type.FullName}.");
            Expression read = Expression.Property(snapshot, target);
            if (read.Type == node.Type)
            {
                return read;
            }

            var converted = Expression.Convert(read, node.Type);
            if (Nullable.GetUnderlyingType(read.Type) == node.Type)
            {
                _narrowed.Add(converted);
            }

            return converted;
        }

        protected override Expression VisitParameter(ParameterExpression node) => node == entity
            ? throw new NotSupportedException($"Only member reads of {entity.Type.Name} can be applied to {snapshot.Type.Name}.")
            : node;

        private static Expression Unwrap(Expression e)
        {
            while (e is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked or ExpressionType.TypeAs } u)
            {
                e = u.Operand;
            }

            return e;
        }
    }
}
