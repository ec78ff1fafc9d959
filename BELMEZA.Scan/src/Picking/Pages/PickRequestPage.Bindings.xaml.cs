/*
 * Connects the pick request page's controls to its page model by property name. The constructor
 * first builds the named controls from XAML and then binds the title, the background, the text
 * colour and command of the three buttons, and the carousel's items and current item. All three
 * buttons share one command.
 */
using Acr.UserDialogs;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BELMEZA.Scan.Picking.PageModels;

namespace BELMEZA.Scan.Picking.Pages
{
	public partial class PickRequestPage : FreshBaseContentPage
	{
		public PickRequestPage ()
		{
			InitializeComponent ();
			// Must follow InitializeComponent, because the named controls it binds are only
			// assigned there.
			Bindings ();
		}

		/// <summary>
		/// No binding sets a source, so each one resolves against the page's BindingContext
		/// whenever that is assigned.
		/// </summary>
		void Bindings ()
		{
			// PageHeader
			page.SetBinding (Page.TitleProperty, nameof (PickRequestPageModel.PageHeader));

			// PageBackColor
			page.SetBinding (VisualElement.BackgroundColorProperty, nameof (PickRequestPageModel.PageBackColor));

			// tbTransportProductTextColor
			tbTransportProduct.SetBinding (Button.TextColorProperty, nameof (PickRequestPageModel.TbTransportProductTextColor));

			// SelectTransportProductPageCommand
			tbTransportProduct.SetBinding (Button.CommandProperty, nameof (PickRequestPageModel.SelectTransportProductPageCommand));

			// tbLeasePackageTextColor
			tbLeasepackage.SetBinding (Button.TextColorProperty, nameof (PickRequestPageModel.TbLeasePackageTextColor));

			// SelectTransportProductPageCommand
			tbLeasepackage.SetBinding (Button.CommandProperty, nameof (PickRequestPageModel.SelectTransportProductPageCommand));

			// tbColliTextColor
			tbColli.SetBinding (Button.TextColorProperty, nameof (PickRequestPageModel.TbColliTextColor));

			// SelectTransportProductPageCommand
			tbColli.SetBinding (Button.CommandProperty, nameof (PickRequestPageModel.SelectTransportProductPageCommand));

			// PickTypes
			CarouselPackagingProduct.SetBinding (CarouselView.ItemsSourceProperty, nameof (PickRequestPageModel.PickTypes));
			// CurrentItem binds two-way by default, so swiping the carousel writes the shown item
			// back to CurrentPickType.
			CarouselPackagingProduct.SetBinding (CarouselView.CurrentItemProperty, nameof (PickRequestPageModel.CurrentPickType));
		}
	}
}
