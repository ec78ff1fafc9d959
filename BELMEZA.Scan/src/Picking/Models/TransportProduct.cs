/*
 * A Material tied to one transport and stored in its own TransportProduct table, with its parent
 * given as that transport.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using SQLite;

namespace BELMEZA.Scan.Picking.Models
{
  [Table("TransportProduct")]
  public class TransportProduct : Material
  {
    /// <summary>
    /// Gives this type its own static backing value for autoValue, so it is not shared with other
    /// Material types.
    /// </summary>
    private static int _autoValue = -1;
    protected override int autoValue { get => _autoValue; set => _autoValue = value; }

    [NotNull()]
    [Indexed()]
    public int TransportId { get; set; }

    public TransportProduct()
    { }

    public TransportProduct(bool durable) : base(durable)
    { }

    public TransportProduct(BTSMaterial btsMaterial) : base(btsMaterial)
    { }

    public TransportProduct(int transportId, Material material) : base(material)
    {
      TransportId = transportId;
    }

    public override void fill(BTSMaterial btsMaterial)
    {
      // The BTS parentId is taken as the transport id and is set before the base fill runs.
      TransportId = btsMaterial.parentId;
      base.fill(btsMaterial);
    }

    [Ignore()]
    public override sIdOt Parent => new sIdOt(TransportId, objectT.WhTransport);
  }
}
