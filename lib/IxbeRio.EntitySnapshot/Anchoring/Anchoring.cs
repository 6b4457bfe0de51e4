// The maker's IxbeRio.EntitySnapshot library, written here from its callers in src/.
using System;

namespace IxbeRio.EntitySnapshot.Anchoring;

/// <summary>Start of the interval [AnchorTime, UnAnchorTime) a snapshot covers.</summary>
public interface IHasAnchorTime
{
    DateTime AnchorTime { get; set; }
}

/// <summary>End of the interval a snapshot covers; null means open (the current version).</summary>
public interface IHasUnAnchorTime
{
    DateTime? UnAnchorTime { get; set; }
}

public interface IHasModifierId
{
    Guid? ModifierId { get; set; }
}

/// <summary>One stored version of an entity.</summary>
public interface IEntitySnapshot : IHasAnchorTime, IHasUnAnchorTime, IHasModifierId
{
}

/// <summary>Marks the snapshot property that holds the id of the entity it is a version of.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class AnchorEntityForeignKeyAttribute : Attribute
{
}
