// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.Target.MvxTextViewTextTargetBinding (namespace MvvmCross.Platforms.Android.Binding.Target).
using System;
using Android.Text;
using Android.Widget;
using MvvmCross.Binding;

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>
    /// "Text" on a TextView: the bound value is shown as text (left alone when the view already
    /// shows it); on an EditText the binding is two-way, what the user types going to the source.
    /// </summary>
    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding
    {
        private bool _subscribed;

        public MvxTextViewTextTargetBinding(TextView target)
            : base(target)
        {
        }

        protected TextView TextView => Target as TextView;

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => TextView is EditText ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var text = value?.ToString() ?? string.Empty;
            var view = (TextView)target;
            if (view.Text != text)
            {
                view.Text = text;
            }
        }

        public override void SubscribeToEvents()
        {
            var view = TextView;
            if (view == null || _subscribed)
            {
                return;
            }
            view.AfterTextChanged += OnAfterTextChanged;
            _subscribed = true;
        }

        private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            FireValueChanged(TextView?.Text);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _subscribed && TextView is TextView view)
            {
                view.AfterTextChanged -= OnAfterTextChanged;
                _subscribed = false;
            }
            base.Dispose(isDisposing);
        }
    }
}
