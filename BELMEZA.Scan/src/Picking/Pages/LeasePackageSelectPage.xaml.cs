/*
 * Code-behind for a XAML lease-package list page, which lets callers scroll a package into view
 * and remove two toolbar items from the page.
 */
using BELMEZA.Scan.Picking.PageModels;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeasePackageSelectPage : FreshBaseContentPage
    {
        public LeasePackageSelectPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls without animation, only as far as needed to make the package visible.
        /// </summary>
        public void scrollTo(Models.LeasePackage leasePackage)
        {
            LstLeasePackageSelect.ScrollTo(leasePackage, ScrollToPosition.MakeVisible, false);
        }

        /// <summary>
        /// Removes the item from this page's toolbar only; calling it again does nothing more once
        /// the item is gone.
        /// </summary>
        internal void hideMmiHidePackagesOnColli()
        {
            this.ToolbarItems.Remove(mmiHidePackagesOnColli);
        }

        internal void hideMmiPrintColloLabel()
        {
            this.ToolbarItems.Remove(mmiPrintColloLabel);
        }
    }
}
