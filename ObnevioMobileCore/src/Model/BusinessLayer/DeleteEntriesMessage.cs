/*
 * Carries the parameter of a delete across the MvvmCross messenger so that subscribers learn of
 * it. The base message keeps the sender.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// Published when entries were deleted; Parameter holds their ids.
    /// </summary>
    public class DeleteEntriesMessage : MvxMessage
    {
        /// <summary>
        /// Leaves Parameter null until something sets it through the public setter.
        /// </summary>
        public DeleteEntriesMessage(object sender)
            : base(sender)
        {
        }

        public DeleteEntriesMessage(object sender, Obnevio.Mobile.Core.Operation.DeleteEntriesParameter parameter)
            : base(sender)
        {
            Parameter = parameter;
        }

        public Obnevio.Mobile.Core.Operation.DeleteEntriesParameter Parameter { get; set; }
    }
}
