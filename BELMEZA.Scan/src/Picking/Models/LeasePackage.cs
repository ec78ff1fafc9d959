/*
 * Maps one lease package to a row of the LeasePackage SQLite table. It links the package to a
 * transport and, through ColloId, to a Collo via a many-to-one relation. Rows come from a server
 * BTSLeasePackage or get a local negative id from a static counter, and RowState records Added or
 * Modified. The Ignore-marked properties derive display values, such as the load date, the product
 * count and a background colour that highlights packages on a collo.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.Models
{
	[Serializable]
	[Table("LeasePackage")]
	[DataContract]
	public class LeasePackage : IORMRow, IComparable<LeasePackage>, ISqLiteItem
	{
		[PrimaryKey]
		[DataMember]
		public int Id { get; set; }
		[Ignore]
		int ISqLiteItem.autoValue { set => _autoValue = value; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		[Indexed]
		[DataMember]
		public string Code { get; set; }
		[MaxLength(50)]
		[Collation("NOCASE")]
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public int PackageLeaseId { get; set; } = -1;
		[DataMember]
		public int PackageProductId { get; set; } = -1;
		[DataMember]
		public bool IsBlackBox { get; set; }
		[DataMember]
		public DateTime DtLoad { get; set; } = DateTime.MinValue;
		[DataMember]
		public int Sequence { get; set; }
		[NotNull]
		[DataMember]
		public int ProjectId { get; set; }
		[DataMember]
		public int TransportId { get; set; }
		/// <summary>
		/// Stored foreign key behind the Collo navigation property; a value of 0 means the package
		/// is on no collo, which is what IsOnCollo tests.
		/// </summary>
		[DataMember]
		[ForeignKey(typeof(Collo))]
		public int ColloId { get; set; }
		private void Delete()
		{
			RowState = DataRowState.Deleted;
		}
		[Ignore]
		public DataRowState RowState { get; set; } = DataRowState.Unchanged;
		[ManyToOne]
		public Collo Collo { get; set; }

		/// <summary>
		/// Counter shared by every LeasePackage; the first durable instance gets -2.
		/// </summary>
		private static int _autoValue = -1;

		public LeasePackage()
		{

		}

		public LeasePackage(bool durable)
		{
			Id = --_autoValue;
			RowState = DataRowState.Added;
		}

		/// <summary>
		/// The BTS constructor copies leasePackageId unchanged as the key. Because fill sets
		/// Modified, the Added assignment has to come after it.
		/// </summary>
		public LeasePackage(BTSLeasePackage btsLeasePackage)
		{
			Id = btsLeasePackage.leasePackageId;
			fill(btsLeasePackage);
			RowState = DataRowState.Added;
		}

		public void fill(BTSLeasePackage btsLeasePackage)
		{
			Code = btsLeasePackage.code;
			Name = btsLeasePackage.name;
			ProjectId = btsLeasePackage.projectId;
			PackageLeaseId = btsLeasePackage.packageLeaseId;
			PackageProductId = btsLeasePackage.packageProductId;
			// Transport and colli ids pass through cDbBase.localDbId, while the package's own Id
			// is copied unchanged.
			TransportId = cDbBase.localDbId(btsLeasePackage.transportId);
			ColloId = cDbBase.localDbId(btsLeasePackage.colliId);
			IsBlackBox = btsLeasePackage.isBlackBox;
			Sequence = btsLeasePackage.sequence;
			RowState = DataRowState.Modified;
		}

		[Ignore]
		public bool Valid => Id != 0;

		[Ignore]
		public bool IsOnCollo => ColloId != 0;

		/// <summary>
		/// DtLoad is not set by fill and keeps its default of MinValue until assigned; that default
		/// shows as empty, and any other value shows as a short date in the current culture.
		/// </summary>
		[Ignore]
		public string SDtLoad => Valid && (DtLoad != DateTime.MinValue) ? DtLoad.ToString("d") : "";

		[Ignore]
		public bool IsPackable => !IsBlackBox;

		[Ignore]
		public string SCnt
		{
			get
			{
				if (!Valid)
					return "";
				// Loads every PackageProduct of this package, blocking on Result. With three rows
				// whose Cnt are 2, 1 and 5, the text reads "PI: 3 (8)".
				List<PackageProduct> packageProducts = FreshIOC.Container.Resolve<IPickingDb>().conn.Table<PackageProduct>().Where(pp => pp.LeasePackageId == Id).ToListAsync().Result;
				return String.Format("PI: {0} ({1})",
					packageProducts.Count(),
					packageProducts.Sum(pi => pi.Cnt));
			}
		}

		/// <summary>
		/// Packages already on a collo get a pale turquoise background.
		/// </summary>
		[Ignore]
		public Color ItemBackColor =>
			IsOnCollo ? Color.PaleTurquoise : Color.Transparent;


		/// <summary>
		/// Sorts by Sequence first, then by Code, ignoring case under the current culture.
		/// </summary>
		public int CompareTo(LeasePackage other)
		{
			if (Sequence < other.Sequence)
				return -1;
			else if (Sequence > other.Sequence)
				return 1;
			else
				return string.Compare(Code, other.Code, StringComparison.CurrentCultureIgnoreCase);
		}
	}

}
