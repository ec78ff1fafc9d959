using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

using BELMEZA.Scan.Controls;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.Pages.Controls;
using BELMEZA.Scan.Work.Pages.Controls;

namespace BELMEZA.Scan.Picking.Pages {
    public partial class MaterialPage : FreshMvvm.FreshBaseContentPage {
        #region Delegates

        /// <summary>
        /// Handlers get the Xamarin.Forms scroll arguments as raised, so offsets and visible item
        /// indexes reach other parts unchanged.
        /// </summary>
        public delegate void dlgMaterialSrolled(ItemsViewScrolledEventArgs e);

        #endregion Delegates
    } // class: MaterialPage
} // ns: BELMEZA.Scan.Picking.Pages
