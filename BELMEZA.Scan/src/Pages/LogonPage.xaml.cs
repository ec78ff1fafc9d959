/*
 * Popup page for the Rg.Plugins.Popup library; its constructor only builds the layout from
 * compiled XAML.
 */
using BELMEZA.Scan.PageModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogonPage : PopupPage
    {
        public LogonPage()
        {
            InitializeComponent();
        }
    }
}
