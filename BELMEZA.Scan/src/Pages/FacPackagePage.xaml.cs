/*
 * Code-behind for a FreshMvvm content page whose layout is compiled from XAML at build time.
 */
using BELMEZA.Scan.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacPackagePage : FreshMvvm.FreshBaseContentPage
    {
        public FacPackagePage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
