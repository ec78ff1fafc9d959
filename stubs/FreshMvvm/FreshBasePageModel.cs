// Stand-in for FreshMvvm's page model base, page base and page-model resolver (not served here).
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public IPageModelCoreMethods CoreMethods { get; set; }
        public Page CurrentPage { get; set; }
        public FreshBasePageModel PreviousPageModel { get; set; }
        public ObservableCollection<ToolbarItem> ToolbarItems { get; set; }

        public virtual void Init(object initData) { }
        public virtual void ReverseInit(object returnedData) { }
        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }
        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void WireEvents(Page page)
        {
            page.Appearing += (s, e) => ViewIsAppearing(s, e);
            page.Disappearing += (s, e) => ViewIsDisappearing(s, e);
        }
    }

    /// <summary>Copies the page model's toolbar items onto the page and follows later changes.</summary>
    public class FreshBaseContentPage : ContentPage
    {
        ObservableCollection<ToolbarItem> _observed;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_observed != null)
                _observed.CollectionChanged -= ToolbarItemsChanged;
            _observed = (BindingContext as FreshBasePageModel)?.ToolbarItems;
            if (_observed == null)
                return;
            foreach (var item in _observed)
                if (!ToolbarItems.Contains(item))
                    ToolbarItems.Add(item);
            _observed.CollectionChanged += ToolbarItemsChanged;
        }

        void ToolbarItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (ToolbarItem item in e.OldItems)
                    ToolbarItems.Remove(item);
            if (e.NewItems != null)
                foreach (ToolbarItem item in e.NewItems)
                    if (!ToolbarItems.Contains(item))
                        ToolbarItems.Add(item);
        }
    }

    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>() where T : FreshBasePageModel => ResolvePageModel<T>(null);

        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel
            => ResolvePageModel(initData, FreshIOC.Container.Resolve<T>());

        /// <summary>Maps X.PageModels.YPageModel to X.Pages.YPage, binds the two, and calls Init before BindingContext is set.</summary>
        public static Page ResolvePageModel(object initData, FreshBasePageModel pageModel)
        {
            // The page-name rule is fixed here, while FreshMvvm routes it through a replaceable
            // mapper set on FreshPageModelResolver.PageModelMapper.
            var pageName = pageModel.GetType().AssemblyQualifiedName.Replace("PageModel", "Page");
            var pageType = Type.GetType(pageName) ?? throw new InvalidOperationException($"{pageName} not found");
            var page = (Page)FreshIOC.Container.Resolve(pageType);
            BindPageModel(initData, page, pageModel);
            return page;
        }

        public static void BindPageModel(object initData, Page page, FreshBasePageModel pageModel)
        {
            pageModel.WireEvents(page);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
        }
    }
}
