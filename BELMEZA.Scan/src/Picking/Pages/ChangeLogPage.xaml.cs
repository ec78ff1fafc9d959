/*
 * Code-behind for a FreshMvvm content page whose constructor builds the page from its XAML.
 */
#pragma warning disable IDE0055
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELMEZA.Scan.Picking.PageModels;
using BELMEZA.Scan.Picking.Models;

namespace BELMEZA.Scan.Picking.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeLogPage : FreshMvvm.FreshBaseContentPage
    {
        public ChangeLogPage()
        {
            // Creates the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
