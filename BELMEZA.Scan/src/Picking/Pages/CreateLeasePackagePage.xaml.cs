/*
 * Code-behind for a page whose public methods bring an entry of the CarouselPackagingProduct view
 * into sight, either by its position or by its item object.
 */
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking.PageModels;
using BELMEZA.Scan.Picking.Models;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateLeasePackagePage : FreshBaseContentPage
    {
        public CreateLeasePackagePage()
        {
            InitializeComponent();
        }

        public void showPackagingProduct(int pageIndex)
        {
            // Queued onto the main thread so callers on other threads can scroll the view; -1
            // means no group, and false turns off animation.
            Device.BeginInvokeOnMainThread(() =>
            {
                CarouselPackagingProduct.ScrollTo(pageIndex, -1, ScrollToPosition.MakeVisible, false);
            });
        }

        public void showPackagingProduct(object o)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Finds the entry by the item object itself, with no group.
                CarouselPackagingProduct.ScrollTo(o, null, ScrollToPosition.MakeVisible, false);
            });
        }
    }
}
