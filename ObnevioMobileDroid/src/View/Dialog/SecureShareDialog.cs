/*
 * Android dialog whose action bar holds a single send item that follows the view model's OKEnabled
 * flag: enabled with white text when OK is allowed, disabled with light gray text otherwise. The
 * constructor builds the colored send text and subscribes to PropertyChanged. OnCreateOptionsMenu
 * keeps the menu and adds the item, and each OKEnabled change recolors the text and rebuilds the
 * item. Selecting the item runs OKCommand, and the home button runs CancelCommand.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross.Commands;
using Object = Java.Lang.Object;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    using Context = Android.Content.Context;
    public class SecureShareDialog : Android.App.Dialog
    {
        /// <summary>
        /// Menu item id of the send item; it is also the value matched in OnMenuItemSelected.
        /// </summary>
        private const int _sendButtonId = 0;
        /// <summary>
        /// Both the menu and the item are set in OnCreateOptionsMenu and reused on each OKEnabled
        /// change.
        /// </summary>
        private IMenuItem sendButton;
        private IMenu _menu;
        private SecureShareDialogViewModel _viewModel;
        private SpannableStringBuilder _sendText;
        private string _sendString;

        public SecureShareDialog(Context context, int themeResId, SecureShareDialogViewModel viewModel)
            : base(context, themeResId)
        {
            _viewModel = viewModel;
            this._viewModel.PropertyChanged += ViewModel_PropertyChanged;
            _sendString = _viewModel.SendButtonText;
            // The starting color is taken from OKEnabled at construction time.
            ForegroundColorSpan colorSpan = new ForegroundColorSpan(_viewModel.OKEnabled ? Color.White : Color.LightGray);
            _sendText = new SpannableStringBuilder(_sendString);
            // The span covers the whole string, from 0 to Length, and ExclusiveExclusive keeps
            // text inserted at either end out of the span.
            _sendText.SetSpan(colorSpan, 0, _sendString.Length, SpanTypes.ExclusiveExclusive);
        }

        /// <summary>
        /// Uses _menu and sendButton, which OnCreateOptionsMenu sets.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.OKEnabled))
            {
                sendButton.SetEnabled(_viewModel.OKEnabled);
                ForegroundColorSpan colorSpan = new ForegroundColorSpan(_viewModel.OKEnabled ? Color.White : Color.LightGray);
                _sendText.SetSpan(colorSpan, 0, _sendString.Length, SpanTypes.ExclusiveExclusive);
                // The item is removed and added again under the same id so the menu shows the
                // recolored title, then it is looked up and enabled once more.
                _menu.RemoveItem(_sendButtonId);
                _menu.Add(0, _sendButtonId, 0, _sendString).SetTitle(_sendText).SetShowAsAction(ShowAsAction.Always);
                sendButton = _menu.FindItem(_sendButtonId);
                sendButton.SetEnabled(_viewModel.OKEnabled);
            }
        }

        /// <summary>
        /// Keeps the menu so that later OKEnabled changes can rebuild the send item.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            _menu = menu;
            _menu.Add(0, _sendButtonId, 0, _sendString).SetTitle(_sendText).SetShowAsAction(ShowAsAction.Always);
            // FindItem(0) looks up the same id as _sendButtonId.
            sendButton = _menu.FindItem(0);
            sendButton.SetEnabled(_viewModel.OKEnabled);
            return true;
        }

        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            switch (item.ItemId)
            {
                case _sendButtonId:
                    _viewModel.OKCommand.Execute(null);
                    return true;

                // The home (up) button cancels through the view model.
                case Android.Resource.Id.Home:
                    _viewModel.CancelCommand.Execute(null);
                    return true;
                default:
                    return base.OnMenuItemSelected(featureId, item);
            }
        }

    }
}
