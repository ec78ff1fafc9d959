/*
 * Code-behind for a XAML-compiled page whose list shows purchase documents, with a method that
 * scrolls that list to a given document.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

using BELMEZA.Scan.GoodsIn.Models;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseDocumentSelectPage : FreshBaseContentPage
    {
        public PurchaseDocumentSelectPage()
        {
            InitializeComponent();
        }

        public void scrollTo(PurchaseDocument purchaseDocument)
        {
            // MakeVisible scrolls only as far as needed to show the item, and false jumps there
            // without animating.
            LstPurchaseDocumentSelect.ScrollTo(purchaseDocument, ScrollToPosition.MakeVisible, false);
        }
    }
}
