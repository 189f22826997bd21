/*
 * Declares a template store whose loader, GetAllTemplates, returns nothing. Its results reach
 * callers through AllTemplates, Count, GetTemplate and the TemplateDownloadComplete event, with
 * TemplateDownloadInProgress as a settable flag.
 */
using System.Collections.Generic;

using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.Model.Services;
using Obnevio.Mobile.Core.Network;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    public interface ITemplateManager
    {
        List<Template> AllTemplates { get; }
        int Count { get; }
        bool TemplateDownloadInProgress { get; set; }
        event System.EventHandler TemplateDownloadComplete;

        void Clear();
        void GetAllTemplates(bool shouldShowError = false);
        /// <summary>
        /// Converts between an index and a color, both held as int; GetIndexFromColor goes the
        /// other way.
        /// </summary>
        int GetColorFromIndex(int i);
        int GetIndexFromColor(int color);
        Template GetTemplate(int id);
        Template MergeTemplate(Template template);
    }
}
