/*
 * Holds a product-list sort choice that is stored as an int under its own key in the
 * "BELMEZA.scan" preferences store, and exposes the matching comparer through Compare. The two
 * static instances keep separate choices for material lists and packaging product lists. The
 * constructor applies the stored choice, with Sequence as the default. selectSort asks the user
 * through an action sheet, stores and applies a new choice, and returns true only when the choice
 * changed.
 */
using Plugin.Permissions;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace BELMEZA.Scan.Picking.Models
{
  public class ProductSort
  {
    public static ProductSort MaterialSort = new ProductSort("defaultMaterialSort");
    public static ProductSort PackagingProductsSort = new ProductSort("defaultPackagingProductsSort");

    public readonly string _preferenceKey;

    /// <summary>
    /// These numbers are what get stored in preferences, so changing them would reinterpret the
    /// choices already saved.
    /// </summary>
    private enum ProductSortT
    {
      Code = 1,
      Name = 2,
      Sequence = 3,
      StoreSequence = 4
    }

    /// <summary>
    /// Compares case-insensitively in the current culture by code, then by name when the codes are
    /// equal; name sorting uses the reverse order.
    /// </summary>
    private int compareByCode(ISortableProduct first, ISortableProduct second)
    {
      int compare = string.Compare(first.ProductCode, second.ProductCode, System.StringComparison.CurrentCultureIgnoreCase);
      if (compare == 0)
        compare = string.Compare(first.ProductName, second.ProductName, System.StringComparison.CurrentCultureIgnoreCase);
      return compare;
    }
    private int compareByName(ISortableProduct first, ISortableProduct second)
    {
      int compare = string.Compare(first.ProductName, second.ProductName, System.StringComparison.CurrentCultureIgnoreCase);
      if (compare == 0)
        compare = string.Compare(first.ProductCode, second.ProductCode, System.StringComparison.CurrentCultureIgnoreCase);
      return compare;
    }
    /// <summary>
    /// Orders by the numeric Sequence, breaking ties by code; equal sequence and code give 0.
    /// </summary>
    private int compareBySequence(ISortableProduct first, ISortableProduct second)
    {
      if (first.Sequence < second.Sequence) return -1;
      if (first.Sequence > second.Sequence) return 1;
      return string.Compare(first.ProductCode, second.ProductCode, System.StringComparison.CurrentCultureIgnoreCase);
    }

    private int compareByStoreSequence(ISortableProduct first, ISortableProduct second)
    {
      if (first.StoreSequence < second.StoreSequence) return -1;
      if (first.StoreSequence > second.StoreSequence) return 1;
      return string.Compare(first.ProductCode, second.ProductCode, System.StringComparison.CurrentCultureIgnoreCase);
    }

    public async Task<bool> selectSort()
    {
      var userDialogs = FreshMvvm.FreshIOC.Container.Resolve<Interfaces.IDwUserDialogs>();
      // The stored choice is read again here, so the comparison below is against the persisted
      // value.
      ProductSortT sortType = (ProductSortT)Preferences.Get(_preferenceKey, (int)ProductSortT.Sequence, "BELMEZA.scan");
      ProductSortT newSortType;
      string[] offers = new string[] { rscMessages.SortBySequence, rscMessages.SortByCode, rscMessages.SortByName, rscMessages.SortByStoreSequence };
      // Cancel, or any reply that matches none of the offers, falls through to the final else and
      // returns false with nothing saved.
      string reply = await userDialogs.ActionSheetAsync(rscMessages.SelectSort, rscMessages.Cancel, null, buttons: offers);

      if (reply == rscMessages.SortBySequence)
        newSortType = ProductSortT.Sequence;
      else
      if (reply == rscMessages.SortByCode)
        newSortType = ProductSortT.Code;
      else
      if (reply == rscMessages.SortByName)
        newSortType = ProductSortT.Name;
      else
      if (reply == rscMessages.SortByStoreSequence)
        newSortType = ProductSortT.StoreSequence;
      else
        return false;

      // Picking the choice already in effect returns false, so callers can skip re-sorting.
      if (sortType == newSortType) return false;
      Preferences.Set(_preferenceKey, (int)newSortType, "BELMEZA.scan");
      setSort(newSortType);
      return true;
    }

    /// <summary>
    /// Public and reassigned by setSort, so callers should read it on each sort rather than keep a
    /// copy.
    /// </summary>
    public System.Func<ISortableProduct, ISortableProduct, int> Compare;

    public ProductSort(string preferenceKey)
    {
      _preferenceKey = preferenceKey;
      // A stored int that matches no enum member reaches the default case of setSort and sorts by
      // Sequence.
      setSort((ProductSortT)Preferences.Get(_preferenceKey, (int)ProductSortT.Sequence, "BELMEZA.scan"));
    }

    private void setSort(ProductSortT sortType)
    {
      switch (sortType)
      {
        case ProductSortT.Code:
          Compare = compareByCode;
          break;
        case ProductSortT.Name:
          Compare = compareByName;
          break;
        case ProductSortT.StoreSequence:
          Compare = compareByStoreSequence;
          break;
        // Covers Sequence as well as any out-of-range stored value.
        default:
          Compare = compareBySequence;
          break;
      }
    }
  }
}
