/*
 * Code-behind for a XAML-compiled Xamarin.Forms page built on FreshMvvm's base content page.
 */
using BELMEZA.Scan.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacContainerPage : FreshMvvm.FreshBaseContentPage
    {
        public FacContainerPage()
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
