/*
 * Collects detected document quads, given as int arrays, against a bitmap size to support
 * auto-snap. CheckOne and AddOne grade a quad with an AddQuadsResult, GetCurrentEstimate returns
 * the current quad, GetSize measures one, Clear resets, and StartCoolDown starts a cool-down.
 * Events announce when auto-snap preparation starts and stops and when a snap is requested.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public interface IDocumentQuadsUtility
    {
        int IsPreparingForAutoSnap
        {
            get;
            set;
        }
        bool AutoSnapEnabled
        {
            get;
            set;
        }

        int? PreviewWidth
        {
            get;
            set;
        }

        int? PreviewHeight
        {
            get;
            set;
        }

        AddQuadsResult CheckOne(int[] quads, int bitmapSize);
        AddQuadsResult AddOne(int[] quads, int bitmapSize);
        int[] GetCurrentEstimate();
        int GetSize(int[] quads);
        void Clear();
        void StartCoolDown();

        event EventHandler OnRequestAutoSnap;

        event EventHandler OnStartPrepareAutoSnap;

        event EventHandler OnStopPrepareAutoSnap;
    }
}
