/*
 * Constructs the partial TransportPage, a FreshMvvm content page, by loading its XAML-defined
 * layout.
 */
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.LoadControl.PageModels;
using FreshMvvm;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.LoadControl.Pages
{
    public partial class TransportPage : FreshBaseContentPage
    {

		public TransportPage()
		{
			// Builds the controls declared in XAML, so named elements stay null until this call
			// runs.
			InitializeComponent();
		}
	}
}
