// Stand-in for Rg.Plugins.Popup (not served here): popup pages kept on a stack, with the
// appearing and disappearing events a renderer would raise.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_stack)
                _stack.Add(page);
            Console.WriteLine($"[popup] {page.Title ?? page.GetType().Name}");
            // The animate flag is ignored and the same page can be pushed twice, while Rg animates
            // the page and rejects one already on the stack.
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_stack)
            {
                if (_stack.Count == 0)
                    return Task.CompletedTask;
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // Files import this namespace without using a member of it.
    internal static class NavigationExtension { }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Does nothing here, while the plugin sets up its Android popup platform with this
        /// context.
        /// </summary>
        public static void Init(Android.Content.Context context) { }

        /// <summary>Hands the back press to the topmost popup; without one, the handler runs.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = Services.PopupNavigation.Instance.PopupStack;
            if (stack.Count > 0)
            {
                var top = stack[stack.Count - 1];
                if (!top.SendBackButtonPressed())
                    Services.PopupNavigation.Instance.PopAsync();
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
