// Stand-in for the Rg.Plugins.Popup library: the stack of popups shown over the page (top last).
// A push shows the popup as a platform would: its Parent is the application, it is enabled on the
// platform (Forms' internal IsPlatformEnabled, without which its DisplayAlert never returns) and it
// gets Appearing; a pop sends Disappearing. Both run on the UI thread and complete when done.
// Nothing of Rg.Plugins.Popup.Animations, .Enums, .Exceptions or .Infrastructure is called by the
// app, so those namespaces are not here: a file that imports them only drops that using line.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>Raised on the UI thread once a popup is on top of the stack.</summary>
        event EventHandler<PopupNavigationEventArgs> Pushed;

        /// <summary>Raised on the UI thread once a popup has left the stack.</summary>
        event EventHandler<PopupNavigationEventArgs> Popped;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        public static IReadOnlyList<PopupPage> PopupStack => Instance.PopupStack;

        public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);

        public static Task PopAsync(bool animate = true) => Instance.PopAsync(animate);

        public static Task RemovePageAsync(PopupPage page, bool animate = true) => Instance.RemovePageAsync(page, animate);
    }

    class PopupStackNavigation : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public Task PushAsync(PopupPage page, bool animate = true) => OnMainThread(() =>
        {
            if (stack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before pushing it again");
            page.Parent = Application.Current;
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .SetValue(page, true);
            stack.Add(page);
            Send(page, "SendAppearing");
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        });

        public Task PopAsync(bool animate = true) => OnMainThread(() =>
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("No Page in PopupStack");
            Remove(stack[stack.Count - 1], animate);
        });

        public Task RemovePageAsync(PopupPage page, bool animate = true) => OnMainThread(() =>
        {
            if (!stack.Contains(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            Remove(page, animate);
        });

        void Remove(PopupPage page, bool animate)
        {
            Send(page, "SendDisappearing");
            stack.Remove(page);
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }

        /// <summary>Page.SendAppearing/SendDisappearing are internal to Forms: what a platform calls.</summary>
        static void Send(Page page, string method) =>
            typeof(Page).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null)
                .Invoke(page, null);

        static Task OnMainThread(Action action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender) => PopupNavigation.Instance.PopAsync();

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page) =>
            PopupNavigation.Instance.RemovePageAsync(page);
    }
}

namespace Rg.Plugins.Popup
{
    /// <summary>What the Android head calls from the phone's back key.</summary>
    public static class Popup
    {
        /// <summary>
        /// With a popup shown, the back key goes to it: unless its OnBackButtonPressed returns true,
        /// it is popped. Returns true when a popup took the key; else backPressedHandler runs.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count > 0)
            {
                if (!stack[stack.Count - 1].SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
