using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

using BELMEZA.Scan.Picking.Models;

namespace BELMEZA.Scan.Picking.Pages {
    public partial class MaterialPage : FreshMvvm.FreshBaseContentPage {
        #region Delegates

        /// <summary>
        /// Handlers get the Xamarin.Forms scroll arguments as raised, so offsets and visible item
        /// indexes reach other parts unchanged.
        /// </summary>
        public delegate void dlgMaterialScrolled(ItemsViewScrolledEventArgs e);

        #endregion Delegates

        private MaterialPage page;
        private ToolbarItem tlbAdd;
        private ToolbarItem mmiFixScanEvalInteractive;
        private ToolbarItem mmiPrintPackageLabel;
        private IndicatorView indicatorView;
        private CarouselView CarouselMaterial;

        public MaterialPage() {
            InitializeComponent();
            CarouselMaterial.Scrolled += (s, e) => MaterialScrolled?.Invoke(e);
        }

        /// <summary>
        /// Called with each scroll of the material carousel; the page model swaps it while it
        /// waits for a material to come into view.
        /// </summary>
        public dlgMaterialScrolled MaterialScrolled { get; set; }

        internal void hideMmiFixScanEvalInteractive() {
            this.ToolbarItems.Remove(mmiFixScanEvalInteractive);
        }

        internal void hideMmiPrintPackageLabel() {
            this.ToolbarItems.Remove(mmiPrintPackageLabel);
        }

        /// <summary>
        /// Scrolls the carousel to the material.
        /// </summary>
        internal void showMaterial(Material material) {
            CarouselMaterial.ScrollTo(material, position: ScrollToPosition.Center, animate: true);
        }

        private sealed partial class MaterialItemTemplate {
            internal object[] parentValues;
            internal MaterialPage root;
        }
    } // class: MaterialPage
} // ns: BELMEZA.Scan.Picking.Pages
