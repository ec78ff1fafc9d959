/*
 * Binds the page's three accompanying-material lists (transport products, lease packages and
 * colli) to data, all in the constructor. Each list view gets five bindings: its items, the
 * binding context object itself, a two-way selected item, a visibility flag and a tap command. A
 * header label beside each list also gets its text bound. Most paths go through PRPageModel on the
 * binding context, but the visibility flags are read straight from the context. Three read-only
 * helpers return the page model's current selections.
 */
using BELMEZA.Scan.Picking.Interfaces;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.PageModels;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELMEZA.Scan.Picking.Pages {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PickRequestPage : FreshMvvm.FreshBaseContentPage {

    /// <summary>
    /// Each of these returns null when BindingContext is not a PickRequestPageModel, because the
    /// as-cast yields null and the ?. operator stops there.
    /// </summary>
    private TransportProduct LastTappedTranspProd => (BindingContext as PickRequestPageModel)?.SelectedTransportProduct;
    private LeasePackage LastTappedLeasePackage => (BindingContext as PickRequestPageModel)?.SelectedLeasePackage;
    private Collo LastTappedCollo => (BindingContext as PickRequestPageModel)?.SelectedCollo;

    public PickRequestPage () {
      // Must run first, since it creates lvProducts, lbHeaderProd and the other named controls
      // that the bindings below use.
      InitializeComponent ();

      // Paths are built with nameof, so renaming these properties breaks compilation instead of
      // leaving a path that silently finds nothing. Here the path becomes
      // "PRPageModel.TransportProducts".
      lvProducts.SetBinding (ItemsView.ItemsSourceProperty, new Binding(
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.TransportProducts), BindingMode.OneWay));
      lbHeaderProd.SetBinding (Label.TextProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.MaterialsInTransportText), BindingMode.OneWay));
      lvProducts.SetBinding (PickingAccompanyMaterialsCollectionView.MaterialPickRequestProperty, new Binding (".")); /* Bind itself */
      // Two-way, so a selection made inside the view writes back to the page model's
      // SelectedTransportProduct, and changes made by the page model reach the view.
      lvProducts.SetBinding (PickingAccompanyMaterialsCollectionView.SelectedTransportProductProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.SelectedTransportProduct), BindingMode.TwoWay));
      // Has no PRPageModel prefix: the flag is read directly from the binding context object, in
      // the property's default binding mode.
      lvProducts.SetBinding (PickingAccompanyMaterialsCollectionView.IsMaterialViewProperty, nameof (PickTypeCarouselData.IsMaterialView));
      lvProducts.SetBinding (PickingAccompanyMaterialsCollectionView.TransportProductTappedCommandProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.TransportProductTappedCommand), BindingMode.OneWay));

      // Same pattern as the products list, using the lease package properties and command.
      lvLeasePackages.SetBinding (ItemsView.ItemsSourceProperty, new Binding(
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.LeasePackages), BindingMode.OneWay));
      lbHeaderLeasePackages.SetBinding (Label.TextProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.LeasePackagesInTransportText), BindingMode.OneWay));
      lvLeasePackages.SetBinding (PickingAccompanyMaterialsCollectionView.MaterialPickRequestProperty, new Binding (".")); /* Bind itself */
      lvLeasePackages.SetBinding (PickingAccompanyMaterialsCollectionView.SelectedLeasePackageProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.SelectedLeasePackage), BindingMode.TwoWay));
      lvLeasePackages.SetBinding (PickingAccompanyMaterialsCollectionView.IsLeasePackageViewProperty, nameof (PickTypeCarouselData.IsLeasePackageView));
      lvLeasePackages.SetBinding (PickingAccompanyMaterialsCollectionView.LeasePackageTappedCommandProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.LeasePackageTappedCommand), BindingMode.OneWay));

      // Same pattern again for colli, whose tap command is bound from ColloTappedCommand.
      lvColli.SetBinding (ItemsView.ItemsSourceProperty, new Binding(
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.Colli), BindingMode.OneWay));
      lbHeaderColli.SetBinding (Label.TextProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.ColliInTransportText), BindingMode.OneWay));
      lvColli.SetBinding (PickingAccompanyMaterialsCollectionView.MaterialPickRequestProperty, new Binding (".")); /* Bind itself */
      lvColli.SetBinding (PickingAccompanyMaterialsCollectionView.SelectedColloProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.SelectedCollo), BindingMode.TwoWay));
      lvColli.SetBinding (PickingAccompanyMaterialsCollectionView.IsColliViewProperty, nameof (PickTypeCarouselData.IsColliView));
      lvColli.SetBinding (PickingAccompanyMaterialsCollectionView.ColliTappedCommandProperty, new Binding (
        nameof (PickTypeCarouselData.PRPageModel) + "." + nameof (PickRequestPageModel.ColloTappedCommand), BindingMode.OneWay));
    }
  }
}
