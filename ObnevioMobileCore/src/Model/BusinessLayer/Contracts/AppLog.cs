/*
 * sqlite-net row for one log record, holding its text, device, server and time under a caller-set
 * Id. MobileServer is NotNull, so inserting a row without it fails.
 */
using System;
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class AppLog : IEntity
    {
        [PrimaryKey]
        public int Id
        {
            get; set;
        }

        [NotNull]
        public string MobileServer
        {
            get; set;
        }

        public string DeviceId
        {
            get; set;
        }

        public string LogContent
        {
            get; set;
        }

        public DateTime LogDateTime
        {
            get; set;
        }
    }
}
