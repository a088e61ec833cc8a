// Stand-in for the Rg.Plugins.Popup package (not served here): popup pages on a stack of their own,
// shown over the current page. Only the members the app calls or overrides.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;

        protected virtual Task OnDisappearingAnimationBegin() => Task.CompletedTask;

        protected virtual bool OnBackgroundClicked() => true;

        internal Task Show()
        {
            IsPlatformEnabled = true;
            SendAppearing();
            return OnAppearingAnimationBeginAsync();
        }

        internal async Task Hide()
        {
            await OnDisappearingAnimationBegin();
            SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (popupStack) return popupStack.ToArray(); }
        }

        /// <summary>
        /// animate is ignored here; the library animates the push when it is true.
        /// </summary>
        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (popupStack)
                popupStack.Add(page);
            page.Parent = Application.Current;
            await page.Show();
        }

        public async Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (popupStack)
            {
                // An empty stack returns quietly here; the library throws instead.
                if (popupStack.Count == 0)
                    return;
                page = popupStack[popupStack.Count - 1];
                popupStack.RemoveAt(popupStack.Count - 1);
            }
            await page.Hide();
            page.Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
            => PopupNavigation.Instance.PopAsync(animate);
    }
}
