/*
 * Maps one packaging product to a row of the PackagingProduct SQLite table. The row is filled from
 * a server BTSPackagingProduct or created with a local negative id from a static counter. It
 * carries the product, logo, store location, gross size and status, type and group names. The
 * Ignore-marked properties derive display values: the size text, the image, and a colour that
 * marks project-specific products. CompareTo hands ordering to ProductSort.PackagingProductsSort.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using SQLite;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Models
{
	[Table("PackagingProduct")]
	public class PackagingProduct : IORMRow, IComparable<PackagingProduct>, ISqLiteItem, ISortableProduct
	{
		[PrimaryKey]
		public int Id { get; set; }
		/// <summary>
		/// Lets ISqLiteItem callers overwrite the static counter used by the durable constructor.
		/// </summary>
		[Ignore]
		int ISqLiteItem.autoValue { set => _autoValue = value; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string ProductCode { get; set; }
		[MaxLength(70)]
		[Collation("NOCASE")]
		public string ProductName { get; set; }
		[MaxLength(255)]
		[Collation("NOCASE")]
		public string ProductDescription { get; set; }
		public int Sequence { get; set; }
		public byte[] ProductLogo { get; set; }
		public string ProductLogoHash { get; set; }
		public int ProductLogoId { get; set; } = -1;
		public int ProductLogoOt { get; set; } = -1;
		/// <summary>
		/// -1 means the product belongs to no project; IsProjectSpecific tests exactly for that
		/// value.
		/// </summary>
		public int ProjectId { get; set; } = -1;
		public int StoreSequence { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string StoreLocation { get; set; }
		public double WGross { get; set; }
		public double HGross { get; set; }
		public double LGross { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string StatusName { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string TypeName { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string GroupName { get; set; }

		private static int _autoValue = -1;

		public PackagingProduct()
		{

		}

		/// <summary>
		/// Decrements first, so the first local row gets -2.
		/// </summary>
		public PackagingProduct(bool durable)
		{
			Id = --_autoValue;
		}

		/// <summary>
		/// The server's productId becomes this table's primary key.
		/// </summary>
		public PackagingProduct(BTSPackagingProduct btsPackagingProduct)
		{
			Id = btsPackagingProduct.productId;
			fill(btsPackagingProduct);
		}

		public void fill(BTSPackagingProduct btsPackagingProduct)
		{
			ProductCode = btsPackagingProduct.productCode;
			ProductName = btsPackagingProduct.productName;
			ProductDescription = btsPackagingProduct.productDescription;
			ProductLogo = btsPackagingProduct.productLogo;
			ProductLogoHash = btsPackagingProduct.productLogoHash;
			// Splits the converted logo item into the ProductLogoId and ProductLogoOt columns
			// through the ProductLogoItem setter.
			ProductLogoItem = sIdOt.FromBTSItem(btsPackagingProduct.productLogoItem);
			StoreSequence = btsPackagingProduct.storeSequence;
			StoreLocation = btsPackagingProduct.storeLocation;
			ProjectId = btsPackagingProduct.projectId;
			Sequence = btsPackagingProduct.sequence;
			WGross = btsPackagingProduct.wGross;
			HGross = btsPackagingProduct.hGross;
			LGross = btsPackagingProduct.lGross;
			StatusName = btsPackagingProduct.statusName;
			TypeName = btsPackagingProduct.typeName;
			GroupName = btsPackagingProduct.groupName;
		}

		/// <summary>
		/// Not stored; the getter rebuilds the sIdOt from the two int columns on each read.
		/// </summary>
		[Ignore]
		public sIdOt ProductLogoItem { get => new sIdOt(ProductLogoId, ProductLogoOt); set { ProductLogoId = value.id; ProductLogoOt = value.iOt; } }

		[Ignore]
		public bool Valid => Id != 0;

		[Ignore]
		public bool IsProjectSpecific =>
			ProjectId != -1;

		/// <summary>
		/// Empty unless the row is valid and at least one gross dimension is positive; for example,
		/// 30, 0 and 0 still formats all three values.
		/// </summary>
		[Ignore]
		public string SSize => (Valid && ((WGross > 0) || (HGross > 0) || (LGross > 0))) ? string.Format(rscMessages.size_BHT, WGross, HGross, LGross) : "";

		/// <summary>
		/// Null when invalid. Otherwise it uses the stored bytes through a new MemoryStream per
		/// load, or asks IDocumentCache when there are no bytes.
		/// </summary>
		[Ignore]
		public ImageSource ProductImage =>
			Valid ?
				ProductLogo != null ?
					ImageSource.FromStream(() => new System.IO.MemoryStream(ProductLogo)) :
					FreshIOC.Container.Resolve<IDocumentCache>().ItemImage(ProductLogoItem, true) :
				null;

		/// <summary>
		/// Project-specific products are drawn in dark green, all others in black.
		/// </summary>
		[Ignore]
		public Color ItemColor =>
			IsProjectSpecific ? Color.DarkGreen : Color.Black;

		public int CompareTo(PackagingProduct other)
		{
			return ProductSort.PackagingProductsSort.Compare(this, other);
		}
	}

}
