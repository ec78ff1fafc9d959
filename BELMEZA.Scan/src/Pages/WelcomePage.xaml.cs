/*
 * Code-behind for a FreshMvvm content page whose layout comes from its XAML markup.
 */
using Xamarin.Forms;

using BELMEZA.Scan.PageModels;
using FreshMvvm;

namespace BELMEZA.Scan.Pages
{
    public partial class WelcomePage : FreshBaseContentPage
    {
        public WelcomePage()
        {
            // Builds the page from its XAML; named controls are unset before this call.
            InitializeComponent();
        }
    }
}
