/*
 * Opens the print interface for the given pages and reports the outcome through a success or a
 * failure callback.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    public interface IPrintUtil
    {
        void ShowPrintInterface(List<PrintPage> pages, Action successAction, Action failAction);
    }
}
