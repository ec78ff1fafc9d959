/*
 * Stores materials that belong to a LeasePackage in the PackageProduct table. Each row is linked
 * through LeasePackageId, and that package is reported as its Parent.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Interfaces;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace BELMEZA.Scan.Picking.Models
{
	[Table("PackageProduct")]
    public class PackageProduct : Material
	{
		[NotNull]
		[Indexed]
		[ForeignKey(typeof(LeasePackage))]
		public int LeasePackageId { get; set; }
		/// <summary>
		/// Uses this class's own static field, so local ids here count down apart from other
		/// Material tables.
		/// </summary>
		protected override int autoValue { get => _autoValue; set => _autoValue = value; }

		private static int _autoValue = -1;

		public PackageProduct()
		{

		}

		public PackageProduct(bool durable) : base(durable)
		{
		}

		public PackageProduct(BTSMaterial btsMaterial) : base(btsMaterial)
		{
		}

		public PackageProduct(int leasePackageId, Material material) : base(material)
		{
			LeasePackageId = leasePackageId;
		}

		/// <summary>
		/// Takes the parent package id from the server's parentId, then fills the shared fields.
		/// </summary>
		public override void fill(BTSMaterial btsMaterial)
		{
			LeasePackageId = btsMaterial.parentId;
			base.fill(btsMaterial);
		}

		[Ignore]
		public override sIdOt Parent => new sIdOt(LeasePackageId, objectT.whLeasePackage);
	}
}
