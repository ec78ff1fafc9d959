/*
 * Builds the pick request page and passes its Cells, with a page-model selector, to
 * ListViewHelper.AddAllCellBindings.
 */
using Xamarin.Forms;
using BELMEZA.Scan.PageModels;
using FreshMvvm;
using BELMEZA.Scan.Controls;
using BELMEZA.Scan.Picking.PageModels;

namespace BELMEZA.Scan.Picking.Pages
{
	public partial class PickRequestPage : FreshBaseContentPage
	{
		public PickRequestPage ()
		{
			InitializeComponent ();

			ListViewHelper.AddAllCellBindings(Cells, GetPageModel);
		}

		/// <summary>
		/// Returns the given page model unchanged, typed as object.
		/// </summary>
		private static object GetPageModel (PickRequestPageModel pageModel)
		{
			return pageModel;
		}
	}
}
