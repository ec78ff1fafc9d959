/*
 * Code-behind for a FreshMvvm content page whose XAML is compiled at build time.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateBlackBoxPage : FreshBaseContentPage
    {
        public CreateBlackBoxPage()
        {
            // Builds the controls declared in the page's XAML; skipping it leaves the page empty.
            InitializeComponent();
        }
    }
}
