/*
 * Code-behind for a compiled XAML page that lists transports and can jump the list to a chosen
 * transport.
 */
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Picking.PageModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransportSelectPage
    {

        public TransportSelectPage()
        {
            InitializeComponent();      
        }

        public void scrollTo(Transport pickRequest)
        {
            // Puts the given item at the top of the list; false turns off the scroll animation.
            LstTransportSelect.ScrollTo(pickRequest, ScrollToPosition.Start, false);
        }
    }
}
