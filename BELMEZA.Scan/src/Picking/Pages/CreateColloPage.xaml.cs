/*
 * Xamarin.Forms page on FreshMvvm's base content page, with its XAML layout compiled at build
 * time.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateColloPage : FreshBaseContentPage
    {
        public CreateColloPage()
        {
            // Loads the XAML-declared controls, so named elements are null until this call.
            InitializeComponent();
        }
    }
}
