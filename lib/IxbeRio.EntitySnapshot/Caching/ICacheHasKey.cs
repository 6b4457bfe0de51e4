// The maker's IxbeRio.EntitySnapshot library, written here from its callers in src/.
namespace IxbeRio.EntitySnapshot.Caching;

/// <summary>A cache item that carries the id of the entity it was built from.</summary>
public interface ICacheHasKey<TKey>
{
    TKey Id { get; set; }
}
