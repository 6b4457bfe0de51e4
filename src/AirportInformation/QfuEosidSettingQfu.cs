/*
 * Link entity that joins one QFU EOSID setting to one QFU and is identified by that pair of ids.
 */
using System;
using Volo.Abp.Domain.Entities;

namespace IxbeRio.AirportManagement.AirportInformation
{
    public class QfuEosidSettingQfu : Entity
    {
        public Guid QfuEosidSettingId { get; protected set; }
        public Guid QfuId { get; protected set; }

        private QfuEosidSettingQfu()
        {
        }

        public QfuEosidSettingQfu(Guid qfuEosidSettingId, Guid qfuId)
        {
            QfuEosidSettingId = qfuEosidSettingId;
            QfuId = qfuId;
        }

        /// <summary>
        /// Composite key: setting id, then QFU id.
        /// </summary>
        public override object[] GetKeys() => new object[] { QfuEosidSettingId, QfuId };
    }
}
