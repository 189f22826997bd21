using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when the number of running tasks changed.
    /// </summary>
    public class TaskCountMessage : MvxMessage
    {
        public TaskCountMessage(object sender)
            : base(sender)
        {
        }

        public int Count { get; set; }
    }
}
