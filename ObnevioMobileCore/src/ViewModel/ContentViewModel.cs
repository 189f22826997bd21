/*
 * Base for the main content screens, together with the parameter object that carries their
 * start-up state. The view model subscribes to the clear-content message at construction and
 * closes itself as a logout unless LogoutHandledByView is set. OldInit copies the parameter into
 * protected-set properties and defers any error message into InitActions. Only the first-screen
 * flag survives a restore, stored as a string in the bundle.
 */
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using MvvmCross.Navigation;
using Obnevio.Mobile.Core.Model;
using System;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class ContentViewModelParameter
    {
        public string ErrorMessage { get; set; }
        public bool IsFirst { get; set; }
        public ViewModelStackType StackType { get; set; }
        public int HighlightedGroupId { get; set; }
        public int HighlightedChildId { get; set; }
        public ContentViewModelParameter() { }

        /// <summary>
        /// Copy constructor; a null parameter throws NullReferenceException.
        /// </summary>
        public ContentViewModelParameter(ContentViewModelParameter parameter)
        {
            this.ErrorMessage = parameter.ErrorMessage;
            this.IsFirst = parameter.IsFirst;
            this.StackType = parameter.StackType;
            this.HighlightedGroupId = parameter.HighlightedGroupId;
            this.HighlightedChildId = parameter.HighlightedChildId;
        }
    }

    public class ContentViewModel : BaseViewModel
    {
        public bool IsFirstContentViewModel { get; protected set; }

        public ViewModelStackType StackType { get; protected set; }

        public bool[] GroupOpenStatus { get; protected set; }

        public int HighlightedGroupId { get; protected set; }

        public int HighlightedChildId { get; protected set; }

        /// <summary>
        /// Static, so setting it affects every ContentViewModel instance at once.
        /// </summary>
        public static bool LogoutHandledByView { get; set; }

        private MvxSubscriptionToken _logoutMessageToken;

        // Indicates whether this content view should show error messages when initialized
        public virtual bool ShouldShowInitErrorMessage => true;

        public ContentViewModel(IMvxNavigationService navigationService = null)
            : base(navigationService)
        {
            // The token is kept so Dispose can unsubscribe.
            _logoutMessageToken = Messenger.Subscribe<ClearContentViewMessage>(LogoutMessageReceived);
            // Two groups, both open initially.
            GroupOpenStatus = new bool[2] { true, true };
        }

        public override void Dispose()
        {
            if (_logoutMessageToken != null)
            {
                Messenger.Unsubscribe<ClearContentViewMessage>(_logoutMessageToken);
            }

            base.Dispose();
        }

        /// <summary>
        /// Closes with the logout flag set and not silent, unless LogoutHandledByView is true.
        /// </summary>
        protected virtual void LogoutMessageReceived(ClearContentViewMessage message)
        {
            if (!LogoutHandledByView)
            {
                OnCloseView(false, true);
            }
        }

        public virtual void OldInit(ContentViewModelParameter p)
        {
            this.IsFirstContentViewModel = p.IsFirst;
            this.StackType = p.StackType;
            this.HighlightedGroupId = p.HighlightedGroupId;
            this.HighlightedChildId = p.HighlightedChildId;
            // The error is queued rather than shown now, so whoever runs InitActions decides when
            // it appears; subclasses can suppress it through ShouldShowInitErrorMessage.
            if (!string.IsNullOrWhiteSpace(p.ErrorMessage) && ShouldShowInitErrorMessage)
            {
                InitActions.Add(() =>
                {
                    ShowError(p.ErrorMessage);
                });
            }
        }

        /// <summary>
        /// The header back action is disabled only on the first screen of a stack.
        /// </summary>
        public bool HeaderBackEnabled
        {
            get { return !IsFirstContentViewModel; }
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            // Stored as bool.ToString(), which gives "True" or "False", the forms bool.Parse reads
            // back.
            bundle.Data["IsFirst"] = IsFirstContentViewModel.ToString();
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // A missing key leaves the current value untouched.
            if (state.Data.ContainsKey("IsFirst"))
            {
                IsFirstContentViewModel = bool.Parse(state.Data["IsFirst"]);
            }
        }
    }
}
