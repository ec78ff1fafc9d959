// Stand-in for Acr.UserDialogs (not served here). The person at the device is the console: each
// dialog is written to standard output and answered with one line from standard input (end of
// input answers Cancel); loading, progress and toasts are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }
    public enum ToastPosition { Bottom, Top }
    public enum InputType { Default, Email, Name, Number, DecimalNumber, Password, NumericPassword, Phone, Url }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null) { Text = text; Action = action; }
        public string Text { get; }
        public Action Action { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public ActionSheetOption Destructive { get; set; }
        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text) { Ok = ok; Text = text; }
        public bool Ok { get; }
        public string Text { get; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
        public string Placeholder { get; set; }
        public InputType InputType { get; set; }
        public Action<PromptResult> OnAction { get; set; }
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }
        public Action<(bool ok, DateTime date)> OnAction { get; set; }
    }

    public class TimePromptConfig
    {
        public string Title { get; set; }
        public Action<(bool ok, TimeSpan time)> OnAction { get; set; }
    }

    public class LoginConfig
    {
        public string Title { get; set; }
        public Action<(bool ok, string login, string password)> OnAction { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; }
        public ToastPosition Position { get; set; }
        public TimeSpan? Duration { get; set; }
    }

    public interface IProgressDialog : IDisposable
    {
        int PercentComplete { get; set; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(AlertConfig config);
        IDisposable Confirm(ConfirmConfig config);
        IDisposable ActionSheet(ActionSheetConfig config);
        IDisposable Prompt(PromptConfig config);
        IDisposable DatePrompt(DatePromptConfig config);
        IDisposable TimePrompt(TimePromptConfig config);
        IDisposable Login(LoginConfig config);
        IDisposable Toast(ToastConfig cfg);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public static class UserDialogs
    {
        static IUserDialogs _instance;

        public static IUserDialogs Instance
        {
            get => _instance ?? throw new ArgumentException("UserDialogs.Instance is not set; the Android head sets it in OnCreate.");
            set => _instance = value;
        }
    }

    public abstract class AbstractUserDialogs : IUserDialogs
    {
        /// <summary>
        /// Every dialog method here returns this disposable, whose Dispose does nothing in this
        /// stub. In Acr.UserDialogs, disposing the returned value dismisses the open dialog.
        /// </summary>
        static readonly IDisposable Nothing = new Disposable(null);

        public virtual IDisposable Alert(AlertConfig config)
        {
            ConsolePerson.Ask($"[alert] {Title(config.Title)}{config.Message} [{config.OkText}]");
            config.OnAction?.Invoke();
            return Nothing;
        }

        public virtual IDisposable Confirm(ConfirmConfig config)
        {
            var ok = ConsolePerson.Confirm($"[confirm] {Title(config.Title)}{config.Message} ({config.OkText}/{config.CancelText})", config.OkText);
            config.OnAction?.Invoke(ok);
            return Nothing;
        }

        public virtual IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = config.Options.ToList();
            if (config.Destructive != null)
                options.Add(config.Destructive);
            var choice = ConsolePerson.Choose($"[action sheet] {config.Title}" + (config.Cancel != null ? $" (empty: {config.Cancel.Text})" : ""), options.Select(o => o.Text).ToList());
            if (choice.HasValue)
                options[choice.Value].Action?.Invoke();
            else
                config.Cancel?.Action?.Invoke();
            return Nothing;
        }

        public virtual IDisposable Prompt(PromptConfig config)
        {
            var text = ConsolePerson.Ask($"[prompt] {Title(config.Title)}{config.Message}" + (string.IsNullOrEmpty(config.Placeholder) ? "" : $" ({config.Placeholder})"));
            config.OnAction?.Invoke(new PromptResult(text != null, text ?? ""));
            return Nothing;
        }

        public virtual IDisposable DatePrompt(DatePromptConfig config)
        {
            var text = ConsolePerson.Ask($"[date] {config.Title}");
            var ok = DateTime.TryParse(text, out var date);
            config.OnAction?.Invoke((ok, date));
            return Nothing;
        }

        public virtual IDisposable TimePrompt(TimePromptConfig config)
        {
            var text = ConsolePerson.Ask($"[time] {config.Title}");
            var ok = TimeSpan.TryParse(text, out var time);
            config.OnAction?.Invoke((ok, time));
            return Nothing;
        }

        public virtual IDisposable Login(LoginConfig config)
        {
            var login = ConsolePerson.Ask($"[login] {config.Title}: user");
            var password = login == null ? null : ConsolePerson.Ask("[login] password");
            config.OnAction?.Invoke((password != null, login, password));
            return Nothing;
        }

        /// <summary>
        /// Position and Duration are ignored in this stub, while Acr.UserDialogs shows the toast at
        /// that position for that time.
        /// </summary>
        public virtual IDisposable Toast(ToastConfig cfg)
        {
            ConsolePerson.Say($"[toast] {cfg.Message}");
            return Nothing;
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title) { Duration = dismissTimer });

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
            => AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? "OK" }, cancelToken);

        /// <summary>
        /// cancelToken is ignored in this stub, here and in ConfirmAsync, ActionSheetAsync and
        /// PromptAsync. In Acr.UserDialogs, cancelling it dismisses the dialog and cancels the
        /// task.
        /// </summary>
        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            var tcs = new TaskCompletionSource<object>();
            config.OnAction = () => tcs.TrySetResult(null);
            Alert(config);
            return tcs.Task;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            => ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "OK", CancelText = cancelText ?? "Cancel" }, cancelToken);

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            var tcs = new TaskCompletionSource<bool>();
            config.OnAction = ok => tcs.TrySetResult(ok);
            Confirm(config);
            return tcs.Task;
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var tcs = new TaskCompletionSource<string>();
            var config = new ActionSheetConfig { Title = title };
            if (cancel != null)
                config.Cancel = new ActionSheetOption(cancel, () => tcs.TrySetResult(cancel));
            if (destructive != null)
                config.Destructive = new ActionSheetOption(destructive, () => tcs.TrySetResult(destructive));
            foreach (var button in buttons ?? new string[0])
                config.Options.Add(new ActionSheetOption(button, () => tcs.TrySetResult(button)));
            ActionSheet(config);
            tcs.TrySetResult(cancel);
            return tcs.Task;
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            var tcs = new TaskCompletionSource<PromptResult>();
            Prompt(new PromptConfig { Message = message, Title = title, OkText = okText ?? "OK", CancelText = cancelText ?? "Cancel", Placeholder = placeholder, InputType = inputType, OnAction = r => tcs.TrySetResult(r) });
            return tcs.Task;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => ConsolePerson.Say($"[loading] {title}");

        /// <summary>
        /// The body is empty in this stub, so nothing is hidden; in Acr.UserDialogs this closes the
        /// loading dialog that ShowLoading opened.
        /// </summary>
        public void HideLoading() { }

        /// <summary>
        /// onCancel, cancelText and maskType are ignored in this stub, so the progress dialog has
        /// no cancel button as it can in Acr.UserDialogs.
        /// </summary>
        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
                ConsolePerson.Say($"[progress] {title}");
            return new ConsoleProgress();
        }

        static string Title(string title) => string.IsNullOrEmpty(title) ? "" : title + ": ";

        class ConsoleProgress : IProgressDialog
        {
            int _percent;
            public int PercentComplete
            {
                get => _percent;
                set { _percent = value; ConsolePerson.Say($"[progress] {value}%"); }
            }
            /// <summary>
            /// Disposing does nothing in this stub, while in Acr.UserDialogs disposing a progress
            /// dialog hides it.
            /// </summary>
            public void Dispose() { }
        }

        class Disposable : IDisposable
        {
            readonly Action _dispose;
            public Disposable(Action dispose) { _dispose = dispose; }
            public void Dispose() => _dispose?.Invoke();
        }
    }

    /// <summary>The Android implementation's shape: it is handed the top activity.</summary>
    public class UserDialogsImpl : AbstractUserDialogs
    {
        protected Func<Android.App.Activity> TopActivityFunc { get; }
        /// <summary>
        /// The top-activity function is stored but never called in this stub; the Android library
        /// uses it to find the activity that dialogs are shown on.
        /// </summary>
        public UserDialogsImpl(Func<Android.App.Activity> getTopActivity) { TopActivityFunc = getTopActivity; }
    }
}
