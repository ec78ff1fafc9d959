/*
 * A Xamarin.Forms page on the FreshMvvm base page, with its layout declared in compiled XAML.
 */
using BELMEZA.Scan.PageModels;
using FreshMvvm;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacProductPage : FreshBaseContentPage
    {
        public FacProductPage ()
        {
            // Builds the XAML-declared controls; they can't be used before this call.
            InitializeComponent ();
        }
    }
}
