/*
 * Code-behind for a FreshMvvm content page whose XAML is compiled at build time.
 */
using FreshMvvm;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencesPage : FreshBaseContentPage
    {
        public PreferencesPage()
        {
            // Builds the controls declared in the page's XAML before anything uses them.
            InitializeComponent();
        }
    }
}
