/*
 * A single scan job bound to a scanner object and a setting. Start and Stop drive it, and
 * progress, completion, errors and stopping arrive as events, while IsRunning and PropertyChanged
 * expose its state.
 */
using System;
using System.ComponentModel;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Model;

namespace Obnevio.Mobile.Core.Service
{
    public interface IScanInstance : INotifyPropertyChanged
    {
        string Id { get; set; }

        object Scanner { get; set; }

        IScanSetting Setting { get; set; }

        bool IsRunning { get; }

        void Start();

        void Stop();

        event EventHandler<ScanProgress> OnProgress;

        event EventHandler<ScanComplete> OnComplete;

        event EventHandler<Error> OnError;

        event EventHandler OnStop;

    }
}
