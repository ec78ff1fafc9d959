/*
 * Code-behind for a compiled XAML page built on FreshMvvm's base content page; its constructor
 * builds the controls declared in the markup.
 */
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.LoadControl.PageModels;
using FreshMvvm;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace BELMEZA.Scan.LoadControl.Pages
{
    /// <summary>
    /// Страница Грузоперевозки
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransportItemsPage : FreshBaseContentPage
    {
        public TransportItemsPage()
        {            
            // Builds the elements declared in the XAML, so code added to this constructor can use
            // named elements only after this call.
            InitializeComponent();
        }
    }
}
