/*
 * Loads the business-process entities linked to one entry and shows the history and next-step
 * instructions of one selected entity. Prepare stores the request, and Initialize then reads the
 * entry and initial entity ids and, after a one-second delay, calls RefreshEntries. That method
 * fetches the entity list and passes the chosen id to RefreshInfo, whose callback assigns
 * CurrentInfo. The CurrentInfo setter raises the dependent properties and rebuilds Instructions.
 * Messenger subscriptions made in the constructor trigger a delayed refresh for this entry or
 * close the view, and Dispose removes both.
 */
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Visibility;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess;
using Obnevio.Mobile.Core.Network.BusinessProcess;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.BusinessProcess
{
 public class BusinessProcessDetailViewModel
 : ContentViewModel, IMvxViewModel<BusinessProcessDetailViewModel.Request>
 {
  private int _targetEntryId;
  /// <summary>
  /// Returned by CurrentInfo while nothing is loaded, so bindings read an empty info instead of
  /// null.
  /// </summary>
  private readonly BpeInfo _emptyInfo = new BpeInfo();

  /// <summary>
  /// Keyed by BpeId. It is null while a load is pending, and empty when the feature is missing, the
  /// request fails or no entities exist.
  /// </summary>
  private Dictionary<long, BpEntity> _bpEntities;
  private BpeInfo _currentInfo;

  private string _errorString;

  MvxSubscriptionToken _token;
  MvxSubscriptionToken _bpStartCloseToken;

  /// <summary>
  /// The entity to select after the first load. It is set to -1 once used, so later refreshes
  /// select the first entity in the dictionary instead.
  /// </summary>
  private int _initBpId;

  private Request _requestParameter;

  private Dictionary<BusinessProcessInstructionHeaderViewModel, List<BusinessProcessTopLevelInstructionViewModel>> _instructions;

  /// <summary>
  /// The subscription tokens are kept so that Dispose can unsubscribe these same handlers.
  /// </summary>
  public BusinessProcessDetailViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
  {
   _token = Messenger.Subscribe<RefreshBPMessage>(HandleRefreshBPMessage);
   _bpStartCloseToken = Messenger.Subscribe<BPStartCloseMessage>(BPStartCloseMessage);
  }

  public override async Task Initialize()
  {
   await base.Initialize();
   // Prepare(Request) must run before this. With no request stored, reading
   // _requestParameter.EntryId throws a NullReferenceException.
   OldInit();
  }

  public override void Prepare()
  {
   base.Prepare();
  }


  public void Prepare(Request requestParameter)
  {
   _requestParameter = requestParameter;
  }

  public void OldInit()
  {
   _targetEntryId = _requestParameter.EntryId;
   _initBpId = _requestParameter.InitEntityId;

   if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasBPFeature)
   {
    // The first load starts one second later on a task continuation, not on the calling thread.
    Task.Delay(1000).ContinueWith(ignore =>
    {
     RefreshEntries();
    });
   }
   else
   {
    // An empty dictionary makes Initialized true, so this message surfaces through HasError
    // instead of a loading state.
    ErrorString = Strings.MSG_BP_VERSION_TOO_LOW;
    _bpEntities = new Dictionary<long, BpEntity>();
    RaisePropertyChanged(() => Initialized);
   }
  }

  private void BPStartCloseMessage(BPStartCloseMessage message)
  {
   OnCloseView(false, false);
  }

  public int EntryId
  {
   get { return _targetEntryId; }
  }

  private void HandleRefreshBPMessage(RefreshBPMessage message)
  {
   // Refreshes only for messages naming this entry, and only when no load is pending. Initialized
   // stays false from the moment RefreshEntries clears state until its results arrive.
   if (message.EntryIds.Contains(_targetEntryId) && Initialized)
   {
    Task.Delay(1000).ContinueWith(ignore =>
    {
     RefreshEntries();
    });
   }
  }

  public override void Dispose()
  {
   base.Dispose();

   Messenger.Unsubscribe<RefreshBPMessage>(_token);
   Messenger.Unsubscribe<BPStartCloseMessage>(_bpStartCloseToken);
  }


  public bool Initialized
  {
   get
   {
    // Ready once the entity list has loaded and is either empty (shown as an error) or has its
    // selected info loaded; a failed request counts as an empty list or an empty info.
    return _bpEntities != null && (_bpEntities.Count == 0 || _currentInfo != null);
   }
  }

  public BpeInfo CurrentInfo
  {
   get
   {
    // Never returns null, so the getters below that call CurrentInfo depend only on its inner
    // fields.
    return _currentInfo ?? _emptyInfo;
   }
   set
   {
    _currentInfo = value;
    RaisePropertyChanged(() => Initialized);
    RaisePropertyChanged(() => CurrentInfo);
    RaisePropertyChanged(() => EntityName);
    RaisePropertyChanged(() => ShouldShowDetail);
    RaisePropertyChanged(() => ShouldShowNextSteps);
    RaisePropertyChanged(() => HistoryItems);

    // Runs on every assignment, including the self-assignment in RefreshInfo, so Instructions
    // always follows the current info.
    BuildInstructions();
   }
  }

  public List<BpeHistoryItem> HistoryItems
  {
   get
   {
    if (CurrentInfo == null || CurrentInfo.History == null)
    {
     return new List<BpeHistoryItem>();
    }
    // Returns a new list on each read, copied from the History array.
    return CurrentInfo.History.ToList();
   }
  }

  public Dictionary<BusinessProcessInstructionHeaderViewModel, List<BusinessProcessTopLevelInstructionViewModel>> Instructions
  {
   get
   {
    if (_instructions == null)
    {
     return new Dictionary<BusinessProcessInstructionHeaderViewModel, List<BusinessProcessTopLevelInstructionViewModel>>();
    }
    return _instructions;
   }
   set
   {
    _instructions = value;
    RaisePropertyChanged(() => Instructions);
   }
  }


  public string ErrorString
  {
   get
   {
    return _errorString ?? "";
   }
   set
   {
    _errorString = value;
    RaisePropertyChanged(() => ErrorString);
    RaisePropertyChanged(() => HasError);
   }
  }

  public bool HasError
  {
   // Stays false during a load even if ErrorString is already set.
   get { return Initialized && !string.IsNullOrWhiteSpace(ErrorString); }
  }

  public string HistoryString
  {
   get { return Strings.UI_HISTORY; }
  }

  public string NextStepString
  {
   get { return Strings.UI_NEXT_STEP; }
  }

  public string Title
  {
   get { return Strings.UI_PROCESSES; }
  }

  public string BusinessProcessLabel
  {
   get { return Strings.UI_BUSINESS_PROCESS_LABEL; }
  }

  public string StatusLabel
  {
   get { return Strings.UI_STATUS_LABEL; }
  }

  public string DurationLabel
  {
   get { return Strings.UI_DURATION_LABEL; }
  }

  public string AverageDurationLabel
  {
   get { return Strings.UI_AVERAGE_DURATION_LABEL; }
  }


  public string EntityName
  {
   get
   {
    if (_currentInfo == null) { return ""; }
    return _currentInfo.Title;
   }
  }

  public bool ShouldShowNextSteps
  {
   get
   {
    return _currentInfo != null && _currentInfo.Instructions != null && _currentInfo.Instructions.Length > 0;
   }
  }

  public bool ShouldShowDetail
  {
   get
   {
    return Initialized && !HasError;
   }
  }



  public ICommand RefreshCommand
  {
   get
   {
    // A new command is built on each read. Taps are ignored while a load is still pending.
    return new MvxCommand(() =>
    {
     if (Initialized)
     {
      RefreshEntries();
     }
    });
   }
  }

  public ICommand StartCommand
  {
   get
   {
    return new MvxCommand(() =>
    {
     // The entry id is sent as a one-element JSON array. For example, entry 42 becomes "[42]".
     this.NavigatePublic<BusinessProcessStartViewModel, BusinessProcessStartViewModel.Request>(new BusinessProcessStartViewModel.Request() { EntryIdsInJsonFormat = string.Format("[{0}]", _targetEntryId) });
    });
   }
  }

  public ICommand ChooseEntityCommand
  {
   get
   {
    return new MvxCommand(ShowChooseEntityDialog);
   }
  }

  private void ShowChooseEntityDialog()
  {
   if (_bpEntities == null || _bpEntities.Count == 0)
   {
    return;
   }

   // Picker items take int ids, so each long BpeId is reduced with GetHashCode. The callback below
   // matches both that hash and the title to find the entity again.
   var dialog = new TextListPickerDialogViewModel()
   {
    Items = _bpEntities.Values.Select((v) => new ListPickerDialogItem() { ItemId = v.BpeId.GetHashCode(), ItemText = v.Title }).ToList(),
    Title = Strings.UI_BP_DETAIL_PICKER_TITLE,
   };

   DialogViewPresenter.ShowDialog(dialog, (ListPickerDialogResult<ListPickerDialogItem> result) =>
   {
    if (result.IsCanceled)
    {
     return;
    }

    var entity = _bpEntities.FirstOrDefault((kvp) =>
    {
     return kvp.Key.GetHashCode() == result.SelectedItem.ItemId && kvp.Value.Title == result.SelectedItem.ItemText;
    }).Value;

    if (entity == null)
    {
     return;
    }

    // Skips the request when the picked entity is already the one shown.
    if (_currentInfo == null || _currentInfo.Id != entity.BpeId)
    {
     RefreshInfo(entity.BpeId);
    }
   });
  }

  private void RefreshEntries()
  {
   if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasBPFeature)
   {
    return;
   }

   // Clearing both fields makes Initialized false, which shows the loading state and blocks new
   // refresh commands and messages until the response arrives.
   _bpEntities = null; _currentInfo = null;
   ErrorString = "";
   RaisePropertyChanged(() => Initialized);

   var ws = new GetBusinessProcessesByEntryWS()
   {
    RequestData = new GetBusinessProcessesByEntryRequest()
    {
     entryId = _targetEntryId
    }
   };

   ws.AddResponseCallback((IWebService<List<BpEntity>> wsResult) =>
   {
    if (!wsResult.HasError)
    {
     // A null response is treated as an empty list.
     _bpEntities =
      wsResult.ResponseData == null ?
      new Dictionary<long, BpEntity>() :
      wsResult.ResponseData.ToDictionary(l => l.BpeId, l => l);

     // With 2 entities and _initBpId matching the second, that one loads first. Otherwise the
     // first dictionary entry loads.
     if (_bpEntities.Count > 0)
     {
      if (_bpEntities.ContainsKey(_initBpId))
      {
       RefreshInfo(_initBpId);
       _initBpId = -1;
      }
      else
      {
       RefreshInfo(_bpEntities.First().Key);
      }
     }
     else
     {
      ErrorString = Strings.MSG_NO_BP_ENTITY;
     }

     // When entities exist, Initialized remains false here until RefreshInfo assigns an info.
     RaisePropertyChanged(() => Initialized);
    }
    else
    {
     // A failed request is shown the same way as an empty result.
     _bpEntities = new Dictionary<long, BpEntity>();
     ErrorString = Strings.MSG_NO_BP_ENTITY;
     RaisePropertyChanged(() => Initialized);
    }

   });

   ws.Send();
  }

  private void RefreshInfo(long bpeId)
  {
   // Clears any message from an earlier failed load of another entity.
   ErrorString = "";

   var ws = new GetBpeHistoryWS()
   {
    RequestData = new GetBpeHistoryRequest()
    {
     bpeid = bpeId
    }
   };

   ws.AddResponseCallback((IWebService<BpeInfo> wsResult) =>
   {
    if (_bpEntities == null || !_bpEntities.ContainsKey(bpeId))
    {
     return;
    }
    if (!wsResult.HasError)
    {
     _currentInfo = wsResult.ResponseData;
     CurrentInfo.Id = bpeId;
     // Status and icon are copied from the entity list; responses arriving after a refresh
     // cleared the list are ignored above.
     CurrentInfo.Status = _bpEntities[bpeId].Status;
     CurrentInfo.IconIndex = _bpEntities[bpeId].IconIndex;

     if (CurrentInfo.History != null && CurrentInfo.History.Length > 0)
     {
      // Flags the two ends of the history so item views can tell the first and last entries apart.
      // With one item, that item gets both flags.
      CurrentInfo.History[0].IsFirstItem = true;
      CurrentInfo.History[CurrentInfo.History.Length - 1].IsLastItem = true;
     }

     // Assigning the property to itself runs the setter, which raises every dependent property and
     // rebuilds Instructions.
     CurrentInfo = CurrentInfo;
    }
    else
    {
     // When no info has loaded yet, the empty info makes Initialized true so the error can
     // display. An info already shown is kept.
     if (_currentInfo == null)
     {
      CurrentInfo = _emptyInfo;
     }
     ErrorString = Strings.MSG_NO_BP_ENTITY;
     RaisePropertyChanged(() => ShouldShowDetail);
    }
   });

   ws.Send();
  }

  private void BuildInstructions()
  {
   if (CurrentInfo == null || CurrentInfo.Instructions == null)
   {
    Instructions = null;
    return;
   }


   // Produces one entry per instruction. Its header view model is the key, and its value is a
   // one-element list holding a top-level view model built from the same instruction.
   Instructions = CurrentInfo.Instructions.Select((BpStepInstructions instruction) =>
   {
    return new KeyValuePair<BusinessProcessInstructionHeaderViewModel, List<BusinessProcessTopLevelInstructionViewModel>>(
     new BusinessProcessInstructionHeaderViewModel(instruction),
     new List<BusinessProcessTopLevelInstructionViewModel> { new BusinessProcessTopLevelInstructionViewModel(instruction) });
   }).ToDictionary((KeyValuePair<BusinessProcessInstructionHeaderViewModel, List<BusinessProcessTopLevelInstructionViewModel>> kvp) => kvp.Key, (KeyValuePair<BusinessProcessInstructionHeaderViewModel, List<BusinessProcessTopLevelInstructionViewModel>> kvp) => kvp.Value);
  }

  /// <summary>
  /// The navigation parameter. EntryId picks the entry whose processes are listed, and InitEntityId
  /// names the entity to select first if it appears in the loaded list.
  /// </summary>
  public class Request : ContentViewModelParameter
  {
   public int EntryId { get; set; }
   public int InitEntityId { get; set; }
  }
 }
}
