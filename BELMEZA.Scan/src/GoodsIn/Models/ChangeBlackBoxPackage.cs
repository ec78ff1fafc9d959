/*
 * Records a change to a package as a SQLite row and data contract. The change log id goes to
 * ChangeBase. The fields mirror BlackBoxPackage, plus LeasePackageId and the AutoCode flag.
 */
namespace BELMEZA.Scan.GoodsIn.Models
{
    using System;
    using System.Runtime.Serialization;
    using BELMEZA.Scan.Database;
    using BELMEZA.Scan.Database.Models;
    using SQLite;
    using Xamarin.Forms;

    [Serializable()]
    [DataContract()]
    [Table("ChangeBlackBoxPackage")]
    public class ChangeBlackBoxPackage : ChangeBase, IORMRow, ISqLiteItem
    {

        public ChangeBlackBoxPackage() { }

        public ChangeBlackBoxPackage(int changeLogId) : base(changeLogId) { }


        #region Database fields
        /// <summary>
        /// Indexed so that queries filtering changes by this column do not scan the whole table.
        /// </summary>
        [DataMember, Indexed]
        public int LeasePackageId { set; get; }

        [DataMember, MaxLength(50), Collation("NOCASE"), Indexed]
        public string Code { get; set; }

        [DataMember]
        public bool AutoCode { set; get; }

        [DataMember, MaxLength(50), Collation("NOCASE")]
        public string LeasePackageName { set; get; }

        [DataMember, MaxLength(50), Collation("NOCASE")]
        public string SupplierPackageCode { get; set; }

        /// <summary>
        /// Sequence, the dimensions, the weight and Stackable have no DataMember, so they are
        /// stored in SQLite but dropped from DataContract serialization.
        /// </summary>
        public int Sequence { set; get; }

        public double? WGross { set; get; }

        public double? HGross { set; get; }

        public double? LGross { set; get; }

        public double? VolGross { set; get; }

        public double? WeightGross { set; get; }

        public bool Stackable { get; set; } = true;

        [DataMember, MaxLength(512), Collation("NOCASE")]
        public string LeasePackageDescription { get; set; }

        [DataMember]
        public int TransportId { set; get; }

        [DataMember]
        public int PurchaseOrderMasterId { set; get; }

        [DataMember]
        public string LogoPath { get; set; }

        #endregion
    }
}
