// Stand-in for the FreshMvvm.Popups extension (not served here): shows a page model's page as a
// Rg popup and hands back the page model.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace FreshMvvm.Popups
{
    public static class FreshPopupPageModelExtensions
    {
        public static async Task<T> PushPopupPageModel<T>(this IPageModelCoreMethods coreMethods, object data = null, bool animate = true) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            if (coreMethods is PageModelCoreMethods current)
                pageModel.PreviousPageModel = current.CurrentPage.BindingContext as FreshBasePageModel;
            var page = (PopupPage)FreshPageModelResolver.ResolvePageModel(data, pageModel);
            await PopupNavigation.Instance.PushAsync(page, animate);
            return pageModel;
        }

        public static Task PopPopupPageModel(this IPageModelCoreMethods coreMethods, bool animate = true)
            => PopupNavigation.Instance.PopAsync(animate);
    }
}
