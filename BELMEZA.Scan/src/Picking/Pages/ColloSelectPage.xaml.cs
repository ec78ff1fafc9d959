/*
 * Code-behind for a FreshMvvm page whose list can be scrolled to show a given collo.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELMEZA.Scan.Picking.Models;

namespace BELMEZA.Scan.Picking.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColloSelectPage : FreshMvvm.FreshBaseContentPage
	{
		public ColloSelectPage()
		{
			InitializeComponent();
		}

		public void scrollTo(Collo collo)
        {
			// Scrolls only as far as needed to show the item, without animation.
			LstColloSelect.ScrollTo(collo, ScrollToPosition.MakeVisible, false);
		}

	}
}
