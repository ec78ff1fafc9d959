/*
 * Holds the product, logo, store location, quantity and lease columns shared by material rows of
 * several tables. It also supplies their display properties. A row is filled from a server
 * BTSMaterial through the virtual fill, created empty with a fresh local id, or copied from
 * another material with a new id. Subclasses provide the id counter and the Parent reference, and
 * CompareTo hands ordering to MaterialSort.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using SQLite;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using static BELMEZA.Scan.Picking.Models.ProductSort;

namespace BELMEZA.Scan.Picking.Models
{
	/// <summary>
	/// Base for material rows; each concrete subclass supplies its own static id counter through
	/// autoValue, so local negative ids count down per table.
	/// </summary>
	public abstract class Material : IORMRow, IComparable<Material>, ISqLiteItem, ISortableProduct
	{
		[PrimaryKey]
		public int Id { get; set; }
		[Ignore]
		int ISqLiteItem.autoValue { set => autoValue = value; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string ProductCode { get; set; }
		[MaxLength(70)]
		[Collation("NOCASE")]
		public string ProductName { get; set; }
		public int Sequence { get; set; }
		public byte[] ProductLogo { get; set; }
		public string ProductLogoHash { get; set; }
		public int StoreSequence { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string StoreLocation { get; set; }
		public double Cnt { get; set; }
		public double CntLoaded { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string UnitName { get; set; }
		[MaxLength(255)]
		[Collation("NOCASE")]
		public string Description { get; set; }
		/// <summary>
		/// The base constructors read and decrement this property. It works during construction
		/// because the subclass getter and setter only touch a static field.
		/// </summary>
		protected abstract int autoValue { get; set; }
		/// <summary>
		/// LeaseId and ProductId default to -1 until fill or a copy sets them.
		/// </summary>
		[NotNull]
		public int LeaseId { get; set; } = -1;
		[NotNull]
		public int ProductId { get; set; } = -1;
		public int ProductLogoId { get; set; } = -1;
		public int ProductLogoOt { get; set; } = -1;
		public bool IsModified { get; set; }

		public Material()
		{

		}

		public Material(bool durable)
		{
			Id = --autoValue;
		}

		/// <summary>
		/// The server's Id becomes the key. fill is virtual, so a subclass override runs here and
		/// can set its parent fields first.
		/// </summary>
		public Material(BTSMaterial btsMaterial)
		{
			Id = btsMaterial.Id;
			fill(btsMaterial);
		}

		/// <summary>
		/// The copy gets a new negative id. copyFrom does not take Cnt, CntLoaded, IsModified or
		/// MaterialProcessedText, so the copy starts with Cnt 0, which CntColor shows in green.
		/// </summary>
		public Material(Material material)
		{
			Id = --autoValue;
			copyFrom(material);
		}

		/// <summary>
		/// Copies every server field except the id; subclasses override this to read their parent
		/// id and then call the base.
		/// </summary>
		public virtual void fill(BTSMaterial btsMaterial)
		{
			LeaseId = btsMaterial.leaseId;
			ProductId = btsMaterial.productId;
			ProductCode = btsMaterial.productCode;
			ProductName = btsMaterial.productName;
			ProductLogo = btsMaterial.productLogo;
			ProductLogoHash = btsMaterial.productLogoHash;
			ProductLogoItem = sIdOt.FromBTSItem(btsMaterial.productLogoItem);
			StoreSequence = btsMaterial.storeSequence;
			StoreLocation = btsMaterial.storeLocation;
			UnitName = btsMaterial.unitName;
			Cnt = btsMaterial.cnt;
			CntLoaded = btsMaterial.cntLoaded;
			Description = btsMaterial.description;
			Sequence = btsMaterial.sequence;
		}

		private void copyFrom(Material material)
		{
			LeaseId = material.LeaseId;
			ProductId = material.ProductId;
			ProductCode = material.ProductCode;
			ProductName = material.ProductName;
			ProductLogo = material.ProductLogo;
			ProductLogoHash = material.ProductLogoHash;
			ProductLogoItem = material.ProductLogoItem;
			UnitName = material.UnitName;
			Description = material.Description;
			Sequence = material.Sequence;
			StoreSequence = material.StoreSequence;
			StoreLocation = material.StoreLocation;
		}
		[Ignore]
		public string MaterialProcessedText { get; set; }
		[Ignore]
		public sIdOt ProductLogoItem { get => new sIdOt(ProductLogoId, ProductLogoOt); set { ProductLogoId = value.id; ProductLogoOt = value.iOt; } }
		[Ignore]
		public bool Valid => Id != 0;

		/// <summary>
		/// Null for invalid rows. Otherwise it uses the stored logo bytes through a fresh
		/// MemoryStream for each load, and falls back to IDocumentCache by ProductLogoItem when
		/// there are no bytes.
		/// </summary>
		[Ignore]
		public ImageSource ProductImage =>
			Valid ?
				ProductLogo != null ?
					ImageSource.FromStream(() => new System.IO.MemoryStream(ProductLogo)) :
					FreshIOC.Container.Resolve<IDocumentCache>().ItemImage(ProductLogoItem, true) :
				null;

		[Ignore]
		public Color ItemColor =>
				Color.Black;

		/// <summary>
		/// A count of exactly 0 turns green; any other value, including negatives, stays black.
		/// </summary>
		[Ignore]
		public Color CntColor =>
			Cnt == 0 ? Color.Green : Color.Black;

		/// <summary>
		/// For example, Cnt 2.5 with UnitName "m" reads "2.5 m"; an invalid row shows an empty
		/// string.
		/// </summary>
		public string SCnt =>
			Valid ? $"{Cnt} {UnitName}" : "";

		/// <summary>
		/// Both sides are cast to ISortableProduct so the shared MaterialSort comparer decides the
		/// order.
		/// </summary>
		public int CompareTo(Material other)
		{
			return MaterialSort.Compare((ISortableProduct)this, (ISortableProduct)other);
		}
		[Ignore]
		public abstract sIdOt Parent { get; }
	}

}
