/*
 * Maps a package record to a SQLite table, holding its codes, gross dimensions, weight and logo.
 * Rows created with the durable constructor take temporary negative ids from one static counter
 * shared by all instances, and the storage layer can reset that counter through the explicit
 * ISqLiteItem.autoValue setter. setVolume derives the gross volume from the three dimensions.
 * CompareTo orders packages by Sequence and then by Code. HasEditableData reports whether any
 * user-facing field differs from a blank row.
 */
using System;
using SQLite;
using System.Runtime.Serialization;
using BELMEZA.Scan.Database;
using Xamarin.CommunityToolkit.ObjectModel;

namespace BELMEZA.Scan.GoodsIn.Models
{
    using Xamarin.Forms;
    using static BELMEZA.Scan.GoodsIn.Models.PurchaseDocument;

    [Serializable()]
    [DataContract()]
    [Table("BlackBoxPackage")]
    public class BlackBoxPackage : IORMRow, IComparable<BlackBoxPackage>, ISqLiteItem
    {
        /// <summary>
        /// Each durable construction decrements the counter before using it, so the first new row
        /// gets -2, the next -3, and so on.
        /// </summary>
        private static int _autoValue = -1;

        public BlackBoxPackage() { }

        /// <summary>
        /// The flag itself is never read; choosing this overload is what assigns a temporary id and
        /// marks the row Added.
        /// </summary>
        public BlackBoxPackage(bool durable)
        {
            Id = --_autoValue;
            RowState = DataRowState.Added;
        }

        [PrimaryKey, DataMember]
        public int Id { get; set; }

        [Ignore]
        int ISqLiteItem.autoValue { set { _autoValue = value; } }

        [DataMember, MaxLength(50), Collation("NOCASE"), Indexed]
        public string Code { get; set; }

        [DataMember, MaxLength(50), Collation("NOCASE")]
        public string LeasePackageName { set; get; }

        [DataMember, MaxLength(50), Collation("NOCASE")]
        public string SupplierPackageCode { get; set; }

        /// <summary>
        /// Properties without DataMember, such as Sequence, the dimensions and the logo, are still
        /// SQLite columns, but DataContract serialization leaves them out.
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

        [NotNull, DataMember]
        public int ProjectId { set; get; }

        [DataMember]
        public int PurchaseOrderMasterId { set; get; }

        [DataMember]
        public int TransportId { set; get; }

        public byte[] Logo { get; set; }

        public string LogoPath { get; set; }

        [Ignore]
        public DataRowState RowState { get; set; } = DataRowState.Unchanged;

        /// <summary>
        /// An id of 0 is what the parameterless constructor leaves behind, so such a row counts as
        /// invalid.
        /// </summary>
        [Ignore]
        public bool Valid => Id != 0;

        /// <summary>
        /// Returns true only when the stored volume actually changes. With 2, 3 and 4 it stores 24.
        /// If any dimension is null or not positive, the lifted comparison is false, VolGross is
        /// left as it was, and the method returns false.
        /// </summary>
        public bool setVolume()
        {
            if (WGross > 0 && HGross > 0 && LGross > 0)
            {
                var volGross = WGross.Value * HGross.Value * LGross.Value;
                if (volGross != VolGross)
                {
                    VolGross = volGross;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sequence decides first; equal sequences fall back to a culture-aware, case-insensitive
        /// comparison of Code.
        /// </summary>
        public int CompareTo(BlackBoxPackage other)
        {
            // first comparison to create stack order
            if (Sequence < other.Sequence)
                return -1;
            if (Sequence > other.Sequence)
                return 1;
            // second comparison to create sort order
            return string.Compare(Code, other.Code, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// True once any listed field differs from its blank value. Stackable counts as blank while
        /// it is true, its default. Ids, Sequence and the Logo bytes are not checked.
        /// </summary>
        [Ignore]
        public bool HasEditableData
        {
            get
            {
                return (!(Code == null && LeasePackageName == null && SupplierPackageCode == null && LeasePackageDescription == null && WGross == null &&
                        HGross == null && LGross == null && VolGross == null && WeightGross == null && Stackable == true && LogoPath == null));
            }
        }
    }
}
