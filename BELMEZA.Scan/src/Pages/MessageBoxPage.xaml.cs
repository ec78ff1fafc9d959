/*
 * Code-behind for a FreshMvvm content page whose layout comes from compiled XAML.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Pages
{
    [XamlCompilation (Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MessageBoxPage: FreshBaseContentPage
    {
        public MessageBoxPage()
        {
            // Builds the XAML-declared elements; they are unavailable before this call.
            InitializeComponent();
        }
    }
}
