/*
 * Code-behind for a FreshMvvm content page whose layout comes from compiled XAML.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BELMEZA.Scan.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BTPage : FreshBaseContentPage
    {
        public BTPage()
        {
            // Builds the XAML-declared controls, which can't be used before this runs.
            InitializeComponent();
        }
    }
}
