/*
 * Code-behind for the transport selection page; scrollTo lets the page model bring a given
 * transport into view in the CvTransports list.
 */
namespace BELMEZA.Scan.GoodsIn.Pages
{
    using FreshMvvm;
    using Xamarin.Forms;

    public partial class TransportSelectGoodsInPage : ContentPageBase
    {
        public TransportSelectGoodsInPage()
        {
            InitializeComponent();
        }

        public void scrollTo(LoadControl.Models.Transport transport)
        {
            CvTransports.ScrollTo(transport);
        }
    }
}
