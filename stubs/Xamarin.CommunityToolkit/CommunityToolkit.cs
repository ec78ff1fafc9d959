// Stand-in for Xamarin.CommunityToolkit (not served here), with the members the app calls.
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Empty here, while the toolkit's interface also declares ExecuteAsync and
    /// RaiseCanExecuteChanged.
    /// </summary>
    public interface IAsyncCommand : ICommand { }
    public interface IAsyncCommand<T> : ICommand { }

    /// <summary>Runs an async delegate; without multiple executions it cannot execute while it runs.</summary>
    public class AsyncCommand : IAsyncCommand
    {
        readonly Func<object, Task> _execute;
        readonly Func<object, bool> _canExecute;
        readonly bool _allowsMultipleExecutions;
        int _running;

        /// <summary>
        /// The onException and continueOnCapturedContext arguments are dropped here, so a failure
        /// is written to standard error instead of being handed to onException as the toolkit does.
        /// </summary>
        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
            : this(_ => execute(), canExecute, allowsMultipleExecutions) { }

        internal AsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute, bool allowsMultipleExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _allowsMultipleExecutions = allowsMultipleExecutions;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => (_allowsMultipleExecutions || _running == 0) && (_canExecute?.Invoke(parameter) ?? true);

        public async void Execute(object parameter)
        {
            System.Threading.Interlocked.Increment(ref _running);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await _execute(parameter);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref _running);
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class AsyncCommand<T> : AsyncCommand, IAsyncCommand<T>
    {
        public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
            : base(p => execute(p is T t ? t : default), canExecute, allowsMultipleExecutions) { }
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init() { }
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>The attached properties of the touch effect; a renderer's touch would fire Command.</summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.CreateAttached("LongPressCommand", typeof(ICommand), typeof(TouchEffect), null);
        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.CreateAttached("LongPressCommandParameter", typeof(object), typeof(TouchEffect), null);
        public static readonly BindableProperty LongPressDurationProperty = BindableProperty.CreateAttached("LongPressDuration", typeof(int), typeof(TouchEffect), 500);
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>Executes Command when the named event of the element it is attached to fires.</summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

        VisualElement _element;
        EventInfo _event;
        Delegate _handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"No event {EventName} on {bindable.GetType().Name}");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            _handler = method.CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = _element?.BindingContext;

        void OnEvent(object sender, object eventArgs)
        {
            var parameter = CommandParameter ?? EventArgsConverter?.Convert(eventArgs, typeof(object), null, null);
            if (Command?.CanExecute(parameter) == true)
                Command.Execute(parameter);
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    // Files import this namespace without using a member of it.
    internal static class NamespaceAnchor { }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    // Files import this namespace without using a member of it.
    internal static class NamespaceAnchor { }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    // Files import this namespace without using a member of it.
    internal static class NamespaceAnchor { }
}
