/*
 * Code-behind for a XAML-compiled FreshMvvm content page whose only logic is loading its markup
 * when constructed.
 */
using BELMEZA.Scan.PageModels;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraScannerPage : FreshBaseContentPage
    {
        public CameraScannerPage()
        {
            // Builds the controls declared in the page's XAML, so it must run before any named
            // element is used.
            InitializeComponent();
        }
    }
}
