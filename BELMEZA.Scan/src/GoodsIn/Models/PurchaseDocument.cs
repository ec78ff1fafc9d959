/*
 * Holds a purchase order header as a SQLite row. It is built either empty with a temporary
 * negative id from a shared static counter, or from a BTSDocument together with a list of supplier
 * records. fill copies the header fields and resolves the supplier name and logo by company id.
 * The Has* properties and the logo ImageSource exist for UI binding and are ignored by SQLite.
 * CompareTo orders documents by Sequence and then by supplier name.
 */
namespace BELMEZA.Scan.GoodsIn.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using BELMEZA.Scan.Communication;
    using BELMEZA.Scan.Database;
    using SQLite;
    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Forms;

    [Serializable()]
    [DataContract()]
    [Table("PurchaseDocument")]
    public class PurchaseDocument : IORMRow, IComparable<PurchaseDocument>, ISqLiteItem
    {
        private static int _autoValue = -1;

        public PurchaseDocument() { }

        public PurchaseDocument(bool durable)
        {
            Id = --_autoValue;
            RowState = DataRowState.Added;
        }

        /// <summary>
        /// The id comes from the server's order master id. fill sets the state to Modified, so
        /// Added has to be assigned after it for a new row to count as added.
        /// </summary>
        public PurchaseDocument(BTSDocument btsDocument, List<BTSSupplier> supplierInfo)
        {
            Id = btsDocument.orderMasterId;
            fill(btsDocument, supplierInfo);
            RowState = DataRowState.Added;
        }

        public void fill(BTSDocument btsDocument, List<BTSSupplier> btsSupplierInfos)
        {
            Code = btsDocument.orderCode;
            OrderName = btsDocument.orderName;
            OrderStatusName = btsDocument.orderStatusName;
            OrderTypeName = btsDocument.orderTypeName;
            OrderCategoryName = btsDocument.orderCategoryName;
            RefereeName = btsDocument.refereeName;
            // A missing date becomes DateTime.MinValue, which HasDocumentDate later reports as no
            // date.
            DocumentDate = btsDocument.documentDate != null ? btsDocument.documentDate.Value : DateTime.MinValue;
            ProjectId = btsDocument.projectId;

            // The supplier lookup is skipped for NO_ID. If the list is null or has no matching
            // company, the earlier supplier name and logo stay in place.
            if (btsDocument.supplierCompanyId != cBtCommunication.NO_ID)
            {
                var supplier = btsSupplierInfos?.FirstOrDefault(si => si.companyId == btsDocument.supplierCompanyId);
                if (supplier != null)
                {
                    SupplierCompanyName = supplier.name;
                    SupplierCompanyLogo = supplier.logo;
                }
            }
            // Calling fill on an existing row marks it as changed.
            RowState = DataRowState.Modified;
        }

        [PrimaryKey, DataMember]
        public int Id { get; set; }

        [Ignore]
        int ISqLiteItem.autoValue { set { _autoValue = value; } }

        [DataMember, MaxLength(50), Collation("NOCASE"), Indexed]
        public string Code { get; set; }

        [DataMember, Collation("NOCASE")]
        public string OrderName { get; set; }

        [DataMember, Collation("NOCASE")]
        public string OrderStatusName { get; set; }

        [DataMember, Collation("NOCASE")]
        public string OrderTypeName { get; set; }

        [DataMember, Collation("NOCASE")]
        public string OrderCategoryName { get; set; }

        [DataMember, Collation("NOCASE")]
        public string SupplierCompanyName { get; set; }

        [DataMember]
        public byte[] SupplierCompanyLogo { get; set; }

        [DataMember, Collation("NOCASE")]
        public string RefereeName { get; set; }

        [DataMember]
        public DateTime DocumentDate { get; set; }

        [DataMember]
        public int ProjectId { set; get; }

        public int Sequence { set; get; }

        [Ignore]
        public DataRowState RowState { get; set; } = DataRowState.Unchanged;

        [Ignore]
        public bool Valid => Id != 0;

        /// <summary>
        /// Any date before 1 January 2000, including the MinValue set by fill, counts as absent.
        /// </summary>
        [Ignore]
        public bool HasDocumentDate => DocumentDate >= new DateTime(2000, 1, 1);

        [Ignore]
        public bool HasOrderName => !string.IsNullOrEmpty(OrderName);

        [Ignore]
        public bool HasOrderStatus => !string.IsNullOrEmpty(OrderStatusName);

        [Ignore]
        public bool HasOrderCategory => !string.IsNullOrEmpty(OrderCategoryName);

        [Ignore]
        public bool HasSupplierCompanyName => !string.IsNullOrEmpty(SupplierCompanyName);

        [Ignore]
        public bool HasSupplierCompanyLogo => SupplierCompanyLogo != null;

        [Ignore]
        public ImageSource SupplierCompanyLogoImage
        {
            // Every get creates a new ImageSource, and its stream factory wraps the byte array in
            // a fresh MemoryStream each time the image is loaded.
            get => SupplierCompanyLogo != null ? ImageSource.FromStream(() => new MemoryStream(SupplierCompanyLogo)) : null;
        }

        [Ignore]
        public bool HasRefereeName => !string.IsNullOrEmpty(RefereeName);
        /// <summary>
        /// Sequence decides first; ties fall back to a culture-aware, case-insensitive compare of
        /// supplier names, where a null name sorts before any text.
        /// </summary>
        public int CompareTo(PurchaseDocument other)
        {
            // first comparison to create stack order
            if (Sequence < other.Sequence)
                return -1;
            if (Sequence > other.Sequence)
                return 1;
            // second comparison to create sort order
            return string.Compare(SupplierCompanyName, other.SupplierCompanyName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
