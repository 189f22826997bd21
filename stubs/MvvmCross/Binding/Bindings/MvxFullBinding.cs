// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.MvxFullBinding (namespace MvvmCross.Binding.Bindings).
using System;
using System.Globalization;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Source;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Converters;
using MvvmCross.Logging;

namespace MvvmCross.Binding.Bindings
{
    /// <summary>
    /// Joins a source path on the data context to a target binding: a source change is converted
    /// and set on the target (one-way, two-way, one-time); a target change is converted back and
    /// set on the source (two-way, one-way-to-source).
    /// </summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private IMvxTargetBinding _targetBinding;
        private MvxPathSourceBinding _sourceBinding;
        private object _dataContext;

        /// <summary>
        /// The library's MvxFullBinding is built from an MvxBindingRequest and creates its own
        /// source and target bindings from it; this stub instead takes the description and a target
        /// binding that the caller has already made.
        /// </summary>
        public MvxFullBinding(MvxBindingDescription description, IMvxTargetBinding targetBinding)
        {
            _description = description;
            _targetBinding = targetBinding;
            Mode = description.Mode == MvxBindingMode.Default ? targetBinding.DefaultMode : description.Mode;
            if (Mode == MvxBindingMode.Default)
            {
                Mode = MvxBindingMode.OneWay;
            }
            if (Mode == MvxBindingMode.TwoWay || Mode == MvxBindingMode.OneWayToSource)
            {
                _targetBinding.SubscribeToEvents();
                _targetBinding.ValueChanged += OnTargetValueChanged;
            }
        }

        public MvxBindingMode Mode { get; }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                _sourceBinding?.Dispose();
                _sourceBinding = new MvxPathSourceBinding(value, _description.SourcePath);
                if (Mode == MvxBindingMode.OneWay || Mode == MvxBindingMode.TwoWay)
                {
                    _sourceBinding.Changed += (sender, e) => UpdateTarget();
                }
                if (Mode != MvxBindingMode.OneWayToSource)
                {
                    UpdateTarget();
                }
            }
        }

        private void UpdateTarget()
        {
            var source = _sourceBinding;
            var target = _targetBinding;
            if (source == null || target == null)
            {
                return;
            }
            var value = source.GetValue();
            if (value != MvxBindingConstant.UnsetValue && _description.Converter != null)
            {
                value = _description.Converter.Convert(value, target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (value == MvxBindingConstant.UnsetValue)
            {
                if (!_description.HasFallbackValue)
                {
                    return;
                }
                value = _description.FallbackValue;
            }
            if (value == MvxBindingConstant.DoNothing)
            {
                return;
            }
            var dispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
            if (dispatcher != null)
            {
                dispatcher.RequestMainThreadAction(() => SetTargetValue(target, value));
            }
            else
            {
                SetTargetValue(target, value);
            }
        }

        private static void SetTargetValue(IMvxTargetBinding target, object value)
        {
            try
            {
                target.SetValue(value);
            }
            catch (Exception exception)
            {
                MvxLog.Instance.ErrorException("Setting a binding target failed", exception);
            }
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs e)
        {
            var source = _sourceBinding;
            if (source == null)
            {
                return;
            }
            var value = e.Value;
            if (_description.Converter != null)
            {
                value = _description.Converter.ConvertBack(value, source.SourceType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == MvxBindingConstant.UnsetValue || value == MvxBindingConstant.DoNothing)
                {
                    return;
                }
            }
            source.SetValue(value);
        }

        public void Dispose()
        {
            _sourceBinding?.Dispose();
            _sourceBinding = null;
            if (_targetBinding != null)
            {
                _targetBinding.ValueChanged -= OnTargetValueChanged;
                _targetBinding.Dispose();
                _targetBinding = null;
            }
        }
    }
}
