/*
 * An MvvmCross messenger message carrying the forms user's available and owned task counts, which
 * are set through properties after construction.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published with the forms user's task counts.
    /// </summary>
    public class UpdateFormUserTaskCountMessage : MvxMessage
    {
        public UpdateFormUserTaskCountMessage(object sender)
            : base(sender)
        {
        }

        /// <summary>
        /// Both counts stay zero unless the publisher sets them.
        /// </summary>
        public int TaskAvailableCount { get; set; }

        public int TaskOwnedCount { get; set; }
    }
}
