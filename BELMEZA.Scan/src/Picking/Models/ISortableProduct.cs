/*
 * Exposes a product's code, name and two integer sequence values read-only.
 */
namespace BELMEZA.Scan.Picking.Models
{
  public interface ISortableProduct
  {
    string ProductCode { get; }
    string ProductName { get; }
    int Sequence { get; }
    int StoreSequence { get; }
  }
}
