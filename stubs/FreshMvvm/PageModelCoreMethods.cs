// Stand-in for FreshMvvm's navigation core methods and master-detail container (not served here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
        Task<FreshBasePageModel> SwitchSelectedMaster<T>() where T : FreshBasePageModel;
        void BatchBegin();
        void BatchCommit();
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page _currentPage;
        readonly FreshBasePageModel _currentPageModel;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel)
        {
            _currentPage = currentPage;
            _currentPageModel = pageModel;
        }

        internal Page CurrentPage => _currentPage;

        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            pageModel.PreviousPageModel = _currentPageModel;
            var page = FreshPageModelResolver.ResolvePageModel(data, pageModel);
            if (modal)
                await _currentPage.Navigation.PushModalAsync(new NavigationPage(page), animate);
            else
                await _currentPage.Navigation.PushAsync(page, animate);
        }

        /// <summary>Pops the top page of the container that shows the page model: the menu's detail, else the page's own stack.</summary>
        public Task PopPageModel(bool modal = false, bool animate = true)
        {
            var navigation = (Application.Current?.MainPage as FreshMasterDetailNavigationContainer)?.Detail?.Navigation ?? _currentPage.Navigation;
            return modal ? navigation.PopModalAsync(animate) : navigation.PopAsync(animate);
        }

        public Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            if (data != null)
                _currentPageModel.PreviousPageModel?.ReverseInit(data);
            return PopPageModel(modal, animate);
        }

        public Task<FreshBasePageModel> SwitchSelectedMaster<T>() where T : FreshBasePageModel
        {
            var container = Application.Current?.MainPage as FreshMasterDetailNavigationContainer;
            return Task.FromResult(container?.SwitchSelectedPage(typeof(T)));
        }

        public void BatchBegin() => _currentPage.BatchBegin();
        public void BatchCommit() => _currentPage.BatchCommit();
    }

    /// <summary>The app's main menu: one NavigationPage per added page, listed in the order of AddPage.</summary>
    public class FreshMasterDetailNavigationContainer : MasterDetailPage
    {
        readonly List<Page> _pagesInner = new List<Page>();
        readonly List<FreshBasePageModel> _pageModels = new List<FreshBasePageModel>();
        readonly System.Collections.ObjectModel.ObservableCollection<string> _pageNames = new System.Collections.ObjectModel.ObservableCollection<string>();
        ListView _menu;

        public Dictionary<string, Page> Pages { get; } = new Dictionary<string, Page>();
        public IEnumerable<string> PageNames => _pageNames;

        public void Init(string menuTitle, string menuIcon = null)
        {
            _menu = new ListView { ItemsSource = _pageNames };
            _menu.ItemSelected += (s, e) =>
            {
                if (e.SelectedItem is string title && Pages.TryGetValue(title, out var page))
                {
                    Detail = page;
                    IsPresented = false;
                }
            };
            Master = new ContentPage { Title = menuTitle ?? "Menu", IconImageSource = menuIcon, Content = _menu };
            if (Detail == null && _pagesInner.Count > 0)
                Detail = _pagesInner[0];
        }

        public void AddPage<T>(string title, object data = null) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            var page = FreshPageModelResolver.ResolvePageModel(data, pageModel);
            var navigation = new NavigationPage(page) { Title = title };
            Pages[title] = navigation;
            _pagesInner.Add(navigation);
            _pageModels.Add(pageModel);
            _pageNames.Add(title);
            if (_menu != null && Detail == null)
                Detail = navigation;
        }

        internal FreshBasePageModel SwitchSelectedPage(Type pageModelType)
        {
            var index = _pageModels.FindIndex(pm => pm.GetType() == pageModelType);
            if (index < 0)
                return null;
            if (_menu != null)
                _menu.SelectedItem = _pageNames[index];
            Detail = _pagesInner[index];
            return _pageModels[index];
        }
    }

    public class FreshNavigationContainer : NavigationPage
    {
        /// <summary>
        /// Only wraps the page here, while FreshMvvm's container also registers itself in FreshIOC
        /// as the named navigation service.
        /// </summary>
        public FreshNavigationContainer(Page page) : base(page) { }
    }
}
