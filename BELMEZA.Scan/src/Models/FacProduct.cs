using System;
using BELMEZA.Scan.Communication;

namespace BELMEZA.Scan.Models
{
	/// <summary>
	/// A factory product as the package and product pages show it. Two products are the same when
	/// their names are; a name string matches too.
	/// </summary>
	public class FacProduct : IComparable<FacProduct>
	{
		public string Name { get; set; }
		public string ProductCode { get; set; }
		public string ProductName { get; set; }
		public string FacPackageName { get; set; }
		public FacProductStatusT Status { get; set; }
		public string FacProductDescription { get; private set; }

		public FacProduct()
		{
		}

		public FacProduct(BTSFacProduct btsFacProduct)
		{
			fill(btsFacProduct);
		}

		public void fill(BTSFacProduct btsFacProduct)
		{
			Name = btsFacProduct.facProductName;
			ProductCode = btsFacProduct.productCode;
			ProductName = btsFacProduct.productName;
			FacPackageName = btsFacProduct.facPackageName;
			Status = btsFacProduct.status;
			FacProductDescription = btsFacProduct.facProductDescription;
		}

		public int CompareTo(FacProduct other)
		{
			return string.Compare(Name, other?.Name, StringComparison.Ordinal);
		}

		public override bool Equals(object obj)
		{
			switch (obj)
			{
				case FacProduct other:
					return Name == other.Name;
				case string name:
					return Name == name;
				default:
					return false;
			}
		}

		public override int GetHashCode()
		{
			return Name?.GetHashCode() ?? 0;
		}
	}
}
