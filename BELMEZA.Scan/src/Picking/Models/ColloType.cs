/*
 * Maps one collo type, including its linked product and logo, to a row of the ColloType SQLite
 * table. A row is filled from a server BTSColliType or created with a negative id taken from a
 * static counter. Unlike Collo, it keeps no RowState. The Ignore-marked properties are derived for
 * display: the sizes, the product image, a colour and the Valid and NotBasedOnColloType flags.
 * Sorting is by Sequence, then by ColloTypeCode.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using SQLite;
using System;
using System.Runtime.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Models
{
	[Serializable]
	[DataContract]
	[Table("ColloType")]
	public class ColloType : IORMRow, IComparable<ColloType>, ISqLiteItem
	{
		[PrimaryKey]
		[DataMember]
		public int Id { get; set; }
		/// <summary>
		/// Lets ISqLiteItem callers overwrite the static counter that the durable constructor
		/// decrements.
		/// </summary>
		[Ignore]
		int ISqLiteItem.autoValue { set => _autoValue = value; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		[Indexed]
		[DataMember]
		public string ColloTypeCode { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		[DataMember]
		public string ColloTypeName { get; set; }
		[MaxLength(500)]
		[Collation("NOCASE")]
		[DataMember]
		public string ColloTypeDescription { get; set; }
		public int Sequence { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		public string ProductCode { get; set; }
		[MaxLength(70)]
		[Collation("NOCASE")]
		public string ProductName { get; set; }
		public byte[] ProductLogo { get; set; }
		public string ProductLogoHash { get; set; }
		/// <summary>
		/// These three ids default to -1 until fill sets them, so an unfilled row points at no
		/// product or logo.
		/// </summary>
		public int ProductId { get; set; } = -1;
		public int ProductLogoId { get; set; } = -1;
		public int ProductLogoOt { get; set; } = -1;
		public double WInside { get; set; }
		public double HInside { get; set; }
		public double LInside { get; set; }
		public double WOutside { get; set; }
		public double HOutside { get; set; }
		public double LOutside { get; set; }

		private static int _autoValue = -1;

		public ColloType()
		{

		}

		/// <summary>
		/// Decrements first, so the first local collo type gets -2. No row state is set here,
		/// unlike Collo.
		/// </summary>
		public ColloType(bool durable)
		{
			Id = --_autoValue;
		}

		/// <summary>
		/// The server's colliTypeId becomes the primary key unchanged.
		/// </summary>
		public ColloType(BTSColliType btsColloType)
		{
			Id = btsColloType.colliTypeId;
			fill(btsColloType);
		}

		public void fill(BTSColliType btsColloType)
		{
			ColloTypeCode = btsColloType.colliTypeCode;
			ColloTypeName = btsColloType.colliTypeName;
			ColloTypeDescription = btsColloType.colliTypeDescription;
			ProductId = btsColloType.productId;
			ProductCode = btsColloType.productCode;
			ProductName = btsColloType.productName;
			ProductLogo = btsColloType.productLogo;
			ProductLogoHash = btsColloType.productLogoHash;
			// The setter of ProductLogoItem splits the converted item into the ProductLogoId and
			// ProductLogoOt columns.
			ProductLogoItem = sIdOt.FromBTSItem(btsColloType.productLogoItem);
			Sequence = btsColloType.sequence;
			WInside = btsColloType.wInside;
			HInside = btsColloType.hInside;
			LInside = btsColloType.lInside;
			WOutside = btsColloType.wOutside;
			HOutside = btsColloType.hOutside;
			LOutside = btsColloType.lOutside;
		}

		/// <summary>
		/// Not stored itself: only the two int columns are saved, and the getter builds a new sIdOt
		/// from them on every read.
		/// </summary>
		[Ignore]
		public sIdOt ProductLogoItem { get => new sIdOt(ProductLogoId, ProductLogoOt); set { ProductLogoId = value.id; ProductLogoOt = value.iOt; } }
		[Ignore]
		public bool Valid => Id != 0;

		/// <summary>
		/// The exact inverse of Valid, since both test Id against 0.
		/// </summary>
		[Ignore]
		public bool NotBasedOnColloType => Id == 0;

		[Ignore]
		public string SSizeInside => (Valid && ((WInside > 0) || (HInside > 0) || (LInside > 0))) ? string.Format(rscMessages.size_BHT, WInside, HInside, LInside) : "";

		[Ignore]
		public string SSizeOutside => (Valid && ((WOutside > 0) || (HOutside > 0) || (LOutside > 0))) ? string.Format(rscMessages.size_BHT, WOutside, HOutside, LOutside) : "";

		/// <summary>
		/// Null for an invalid row. Otherwise it uses the stored logo bytes, opening a new
		/// MemoryStream each time the image source asks for one, and only when there are no bytes
		/// does it fetch the image from IDocumentCache by ProductLogoItem.
		/// </summary>
		[Ignore]
		public ImageSource ProductImage =>
			Valid ?
				ProductLogo != null ?
					ImageSource.FromStream(() => new System.IO.MemoryStream(ProductLogo)) :
					FreshIOC.Container.Resolve<IDocumentCache>().ItemImage(ProductLogoItem, true) :
				null;

		/// <summary>
		/// Invalid rows (Id 0) are drawn in dark red.
		/// </summary>
		[Ignore]
		public Color ItemColor =>
			!Valid ? Color.DarkRed : Color.Black;

		/// <summary>
		/// Sorts by Sequence first. Ties are broken by ColloTypeCode, ignoring case under the
		/// current culture.
		/// </summary>
		public int CompareTo(ColloType other)
		{
			if (Sequence < other.Sequence)
				return -1;
			else if (Sequence > other.Sequence)
				return 1;
			else
				return string.Compare(ColloTypeCode, other.ColloTypeCode, StringComparison.CurrentCultureIgnoreCase);
		}
	}

}
