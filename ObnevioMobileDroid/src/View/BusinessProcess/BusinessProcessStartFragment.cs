/*
 * Shows the panel that starts a business process and wires up its cancel button. What cancel does
 * depends on the fragment's placement: dialog-like placements close through the view model, and
 * side-panel placements ask the parent container to hide its side panels. When shown as a dialog,
 * the fragment also applies the dialog window animations.
 */
using System;

using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

using Obnevio.Mobile.Core.ViewModel.BusinessProcess;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.BusinessProcess
{
    [BaseFragment.PanelAttribute(Identifier)]
    public class BusinessProcessStartFragment : BaseFragment<BusinessProcessStartViewModel>
    {
        /// <summary>
        /// Same value as the detail fragment's Identifier.
        /// </summary>
        public const string Identifier = "businessprocess";
        public override string StackId => Identifier;
        private ImageButton _cancelButton;


        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var root = this.BindingInflate(Resource.Layout.MvxStartBusinessProcessPanel, null);
            _cancelButton = root.FindViewById<ImageButton>(Resource.Id.cancel_button);
            _cancelButton.Click += CancelButtonOnClick;
            return root;
        }

        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Dialog exists only when the fragment is shown as a dialog, so the window animations
            // are set only in that case.
            if (this.ShowsDialog)
            {
                Dialog.Window.SetWindowAnimations(Resource.Style.DialogAnimations);
            }
        }

        private void CancelButtonOnClick(object sender, EventArgs eventArgs)
        {
            // FullScreen and Dialog go through the view model's close command. EmbeddedFullScreen
            // and Sidepanel hide panels through the parent container, which must be an
            // ISidePanelFragmentContainer. Any other placement throws.
            if (Placement == FragmentPlacement.FullScreen || Placement == FragmentPlacement.Dialog)
            {
                ViewModel.BPStartCloseCommand.Execute(null);
            }
            else if (Placement == FragmentPlacement.EmbeddedFullScreen || Placement == FragmentPlacement.Sidepanel)
            {
                (ParentContainer as ISidePanelFragmentContainer).HideSidePanelFragments();
            }
            else
            {
                throw new InvalidOperationException("Cancel Button BP Start");
            }
        }
    }
}
