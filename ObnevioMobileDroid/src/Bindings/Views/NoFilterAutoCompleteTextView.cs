/*
 * An AutoCompleteTextView bound through MvvmCross that uses a FilteringAdapter for its suggestions
 * and accepts whatever text the user types. It registers itself as its own validator, and both
 * validator methods accept any text unchanged. Setting Threshold to 0 switches to a mode where
 * filtering is always allowed and the drop-down opens as soon as the view gains focus. ItemsSource
 * and ItemTemplateId forward to the adapter, and an ItemClick command is run with the adapter's
 * raw item for the clicked position.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Binding.Extensions;

namespace Obnevio.Mobile.Droid.Bindings.Views
{
    // Extended from AutoCompleteTextView to avoid filtering logic fo similar MvxAutoCompleteTextView added
    // in vNext
    public class NoFilterAutoCompleteTextView : AutoCompleteTextView, AutoCompleteTextView.IValidator
    {
        /// <summary>
        /// True only while Threshold was last set to 0; Android itself treats a threshold of zero
        /// as one, so this flag is what lets an empty field show suggestions.
        /// </summary>
        private bool _filterAnytime;

        public NoFilterAutoCompleteTextView(Context context, IAttributeSet attrs)
            : this(context, attrs, new FilteringAdapter(context))
        {
        }

        public NoFilterAutoCompleteTextView(Context context, IAttributeSet attrs, FilteringAdapter adapter)
            : base(context, attrs)
        {
            // The item template id is read from the layout attributes and handed to the adapter
            // before the adapter is attached.
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = itemTemplateId;

            Adapter = adapter;
            Validator = this;
        }

        /// <summary>
        /// Used when the Java side creates the wrapper; no adapter is created here, only the
        /// validator is set.
        /// </summary>
        protected NoFilterAutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Validator = this;
        }

        public override int Threshold
        {
            get { return base.Threshold; }
            set
            {
                _filterAnytime = (value == 0);
                base.Threshold = value;
            }
        }

        protected override void OnFocusChanged(bool gainFocus, [GeneratedEnum] FocusSearchDirection direction, Rect previouslyFocusedRect)
        {
            base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);
            if (gainFocus && _filterAnytime)
            {
                if (!IsPopupShowing)
                {
                    // The drop-down is opened only if it is not already showing.
                    ShowDropDown();
                }
            }
        }

        public override bool EnoughToFilter()
        {
            if (_filterAnytime)
            {
                return true;
            }
            return base.EnoughToFilter();
        }

        public FilteringAdapter Adapter
        {
            get { return base.Adapter as FilteringAdapter; }
            set
            {
                // When one adapter replaces another, the items and template are copied over so the
                // list keeps its content; assigning the same adapter again does nothing.
                var existing = Adapter;
                if (existing == value)
                    return;

                if (existing != null && value != null)
                {
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemTemplateId = existing.ItemTemplateId;
                }

                base.Adapter = value;
            }
        }

        [MvvmCross.Binding.Attributes.MvxSetToNullAfterBinding]
        public System.Collections.IEnumerable ItemsSource
        {
            get
            {
                // ItemsSource and ItemTemplateId both read and write the current Adapter, so an
                // adapter must be attached first.
                return Adapter.ItemsSource;
            }
            set
            {
                Adapter.ItemsSource = value;
            }
        }

        public int ItemTemplateId
        {
            get
            {
                return Adapter.ItemTemplateId;
            }
            set
            {
                Adapter.ItemTemplateId = value;
            }
        }

        private System.Windows.Input.ICommand _itemClick;
        public System.Windows.Input.ICommand ItemClick
        {
            get { return _itemClick; }
            set
            {
                // The click handler reads the ItemClick property on each click, so later
                // assignments take effect; assigning null leaves the hook in place, but
                // ExecuteCommandOnItem then returns at once.
                _itemClick = value;
                if (_itemClick != null)
                    EnsureItemClickOverloaded();
            }
        }

        private bool _itemClickOverloaded;
        private void EnsureItemClickOverloaded()
        {
            if (_itemClickOverloaded)
                return;

            // The flag makes sure the base click event is hooked only once, however often
            // ItemClick is assigned.
            _itemClickOverloaded = true;
            base.ItemClick += (sender, args) =>
            {
                ExecuteCommandOnItem(ItemClick, args.Position);
            };
        }

        protected virtual void ExecuteCommandOnItem(System.Windows.Input.ICommand command, int position)
        {
            if (command == null)
                return;

            // Nothing is executed if the raw item is null or the command refuses the item.
            var item = Adapter.GetRawItem(position);
            if (item == null)
                return;

            if (!command.CanExecute(item))
                return;

            command.Execute(item);
        }

        public ICharSequence FixTextFormatted(ICharSequence invalidText)
        {
            // The text is returned untouched and IsValid always returns true, so the widget never
            // rewrites what the user typed.
            return invalidText;
        }

        public bool IsValid(ICharSequence text)
        {
            return true;
        }
    }

}
