// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.MvxEventHandlerEventInfoTargetBinding (namespace MvvmCross.Binding.Bindings.Target).
using System;
using System.Reflection;
using System.Windows.Input;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>
    /// Binds a view event (such as Click) to a command: raising the event executes the bound
    /// command when it can execute.
    /// </summary>
    public class MvxEventHandlerEventInfoTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _targetEventInfo;
        private readonly Delegate _handler;
        private ICommand _currentCommand;

        public MvxEventHandlerEventInfoTargetBinding(object target, EventInfo targetEventInfo)
            : base(target)
        {
            _targetEventInfo = targetEventInfo;
            _handler = BuildHandler(targetEventInfo.EventHandlerType);
            _targetEventInfo.AddEventHandler(target, _handler);
        }

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override void SetValue(object value)
        {
            _currentCommand = value as ICommand;
        }

        private Delegate BuildHandler(Type handlerType)
        {
            var parameters = handlerType.GetMethod("Invoke").GetParameters();
            var arguments = new System.Linq.Expressions.ParameterExpression[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                arguments[i] = System.Linq.Expressions.Expression.Parameter(parameters[i].ParameterType, parameters[i].Name);
            }
            var call = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(this),
                typeof(MvxEventHandlerEventInfoTargetBinding).GetMethod(nameof(HandleEvent), BindingFlags.Instance | BindingFlags.NonPublic));
            return System.Linq.Expressions.Expression.Lambda(handlerType, call, arguments).Compile();
        }

        private void HandleEvent()
        {
            var command = _currentCommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var target = Target;
                if (target != null)
                {
                    _targetEventInfo.RemoveEventHandler(target, _handler);
                }
            }
            base.Dispose(isDisposing);
        }
    }
}
