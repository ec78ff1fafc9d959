/*
 * Builds two parts of the goods-in page in code, and both of them bind to GoodsInPageModel through
 * the page's BindingContext. The transport view reads and edits properties of SelectedTransport.
 * The purchase-document view reads and edits SelectedPurchaseDocument, and it also uses page-model
 * commands and flags. Binding paths are strings made from nameof plus a nested member name, so
 * only the first segment is checked by the compiler. Renaming a nested member such as SDtLoad or
 * Valid breaks its binding without any build error.
 */
using BELMEZA.Scan.GoodsIn.PageModels;
using FreshMvvm;
using Xamarin.Forms;

namespace BELMEZA.Scan.GoodsIn.Pages
{
    public partial class GoodsInPage : FreshBaseContentPage
    {
        /// <summary>
        /// Returns a new stack each call, so calling it twice gives two independent view trees
        /// bound to the same transport.
        /// </summary>
        private View CreateTransportView()
        {
            var dtLoadLabel = new Label();
            // The label shows the preformatted SDtLoad text, and the paired HasDtLoad flag hides
            // it when there is nothing to show.
            dtLoadLabel.SetBinding(Label.TextProperty, nameof(GoodsInPageModel.SelectedTransport) + ".SDtLoad");
            dtLoadLabel.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedTransport) + ".HasDtLoad");

            var placeUnloadEntry = new Entry();
            // TwoWay means text typed here is written back into PlaceUnload on the currently
            // selected transport object.
            placeUnloadEntry.SetBinding(Entry.TextProperty, nameof(GoodsInPageModel.SelectedTransport) + ".PlaceUnload", BindingMode.TwoWay);

            // The wrapper and the entry are bound to the same HasPlaceUnload flag, so they always
            // show or hide together.
            var placeUnloadLayout = new StackLayout { Children = { placeUnloadEntry } };
            placeUnloadLayout.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedTransport) + ".HasPlaceUnload");
            placeUnloadEntry.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedTransport) + ".HasPlaceUnload");

            var cntWithMaterialLabel = new Label();
            cntWithMaterialLabel.SetBinding(Label.TextProperty, nameof(GoodsInPageModel.SelectedTransport) + ".SCntWithMaterial");

            return new StackLayout
            {
                Children = { dtLoadLabel, placeUnloadLayout, cntWithMaterialLabel }
            };
        }

        /// <summary>
        /// The order of Children in the returned stack sets the on-screen top-to-bottom order.
        /// </summary>
        private View CreatePurchaseDocumentView()
        {
            var headerLabel = new Label();
            headerLabel.SetBinding(Label.TextProperty, nameof(GoodsInPageModel.PurchaseDocumentHeader));

            var removeButton = new Button();
            removeButton.SetBinding(Button.CommandProperty, nameof(GoodsInPageModel.RemovePurchaseDocumentCommand));
            // The remove command is offered only while the selected document reports Valid, the
            // same flag that shows the code entry.
            removeButton.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".Valid");

            var selectButton = new Button();
            selectButton.SetBinding(Button.CommandProperty, nameof(GoodsInPageModel.SelectPurchaseDocumentCommand));
            // This button is disabled rather than hidden, so a document can be picked only after a
            // project whose Valid is true has been selected.
            selectButton.SetBinding(IsEnabledProperty, nameof(GoodsInPageModel.SelectedProject) + ".Valid");

            var codeEntry = new Entry();
            // Edits to the code go straight back into the selected document's Code property.
            codeEntry.SetBinding(Entry.TextProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".Code", BindingMode.TwoWay);
            codeEntry.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".Valid");

            var orderNameEntry = new Entry();
            orderNameEntry.SetBinding(Entry.TextProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".OrderName", BindingMode.TwoWay);
            orderNameEntry.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasOrderName");

            var supplierLogoImage = new Image();
            supplierLogoImage.SetBinding(Image.SourceProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".SupplierCompanyLogoImage");
            supplierLogoImage.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasSupplierCompanyLogo");

            var documentDatePicker = new DatePicker();
            documentDatePicker.SetBinding(DatePicker.DateProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".DocumentDate", BindingMode.TwoWay);
            documentDatePicker.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasDocumentDate");
            // Visibility is controlled both on the picker and on its wrapper, and both follow the
            // HasDocumentDate flag.
            var documentDateLayout = new StackLayout { Children = { documentDatePicker } };
            documentDateLayout.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasDocumentDate");

            var supplierNameEntry = new Entry();
            supplierNameEntry.SetBinding(Entry.TextProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".SupplierCompanyName", BindingMode.TwoWay);
            supplierNameEntry.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasSupplierCompanyName");
            var supplierNameLayout = new StackLayout { Children = { supplierNameEntry } };
            supplierNameLayout.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasSupplierCompanyName");

            var orderStatusEntry = new Entry();
            orderStatusEntry.SetBinding(Entry.TextProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".OrderStatusName", BindingMode.TwoWay);
            orderStatusEntry.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasOrderStatus");
            var orderStatusLayout = new StackLayout { Children = { orderStatusEntry } };
            orderStatusLayout.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasOrderStatus");

            // Unlike the other entries in this group, only the wrapper layout carries the
            // HasOrderCategory visibility binding.
            var orderCategoryEntry = new Entry();
            orderCategoryEntry.SetBinding(Entry.TextProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".OrderCategoryName", BindingMode.TwoWay);
            var orderCategoryLayout = new StackLayout { Children = { orderCategoryEntry } };
            orderCategoryLayout.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.SelectedPurchaseDocument) + ".HasOrderCategory");

            var infoLayout = new StackLayout
            {
                Children = { documentDateLayout, supplierNameLayout, orderStatusLayout, orderCategoryLayout }
            };
            // This outer flag overrides the inner ones. For example, with HasOrderStatus true but
            // InfoPurchaseDocumentVisible false, the status entry is still hidden, because the
            // parent is hidden. A child shows only when both its own flag and this one are true.
            infoLayout.SetBinding(IsVisibleProperty, nameof(GoodsInPageModel.InfoPurchaseDocumentVisible));

            // The info group comes last, below the logo, so hiding it collapses only the bottom of
            // the section.
            return new StackLayout
            {
                Children =
                {
                    headerLabel,
                    removeButton,
                    selectButton,
                    codeEntry,
                    orderNameEntry,
                    supplierLogoImage,
                    infoLayout
                }
            };
        }
    }
}
