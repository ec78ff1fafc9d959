/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML and lets callers scroll the
 * transport list to a given transport.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using BELMEZA.Scan.LoadControl.Models;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransportSelectGoodsInPage : FreshBaseContentPage
    {
        public TransportSelectGoodsInPage()
        {
            InitializeComponent();
        }

        public void scrollTo(Transport transport)
        {
            // Scrolls only as far as needed to make the item visible, with no animation.
            LstTransportSelect.ScrollTo(transport, ScrollToPosition.MakeVisible, false);
        }
    }
}
