/*
 * Entity that pairs a numeric QfuRefCode with a Designation. The full constructor requires a
 * designation that is not blank and is at most three characters long.
 */
using System;
using JetBrains.Annotations;
using Volo.Abp;
using Volo.Abp.Domain.Entities;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuReference : Entity<Guid>
    {
        public virtual int QfuRefCode { get; set; }
        public virtual string Designation { get; set; }

        public QfuReference()
        {
        }

        public QfuReference(
            Guid id,
            int qfuRefCode,
            [NotNull] string designation) : base(id)
        {
            QfuRefCode = qfuRefCode;
            Designation = Check.NotNullOrWhiteSpace(designation, nameof(designation), 3);
        }
    }
}
