// Stand-in for the ABP package Volo.Abp.Ddd.Domain (audited entities and the audit interfaces of
// Volo.Abp.Auditing), which NuGet does not serve here. Own code written from the module's callers.
using System;

namespace Volo.Abp.Auditing
{
    public interface IHasCreationTime
    {
        DateTime CreationTime { get; set; }
    }

    public interface IHasModificationTime
    {
        DateTime? LastModificationTime { get; set; }
    }

    public interface IHasDeletionTime : ISoftDelete
    {
        DateTime? DeletionTime { get; set; }
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    using Volo.Abp.Auditing;

    public abstract class AuditedEntity<TKey> : Entity<TKey>, IHasCreationTime, IHasModificationTime
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }

        protected AuditedEntity()
        {
        }

        protected AuditedEntity(TKey id) : base(id)
        {
        }
    }

    /// <summary>
    /// Only the time interfaces are implemented here. ABP's class also implements the creator,
    /// modifier and deleter interfaces, so CreatorId, LastModifierId and DeleterId are plain
    /// properties in this stub.
    /// </summary>
    public abstract class FullAuditedAggregateRoot<TKey> : AggregateRoot<TKey>, IHasCreationTime, IHasModificationTime, IHasDeletionTime
    {
        public virtual DateTime CreationTime { get; set; }
        public virtual Guid? CreatorId { get; set; }
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual Guid? LastModifierId { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual Guid? DeleterId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }

        protected FullAuditedAggregateRoot()
        {
        }

        protected FullAuditedAggregateRoot(TKey id) : base(id)
        {
        }
    }
}
