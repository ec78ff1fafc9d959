/*
 * Maps a transport to a SQLite table row that can also be serialized as a data contract, and fills
 * it from a BTSTransport received from outside. The BTSTransport constructor takes the Id and
 * copies everything else through fill, which callers can also run again later to refresh an
 * existing row. RowState records in memory whether the row was added, modified or deleted and is
 * never stored in the table. Read-only properties format the load date, pick date and counts for
 * display, and SCnt compares loaded items against the expected totals.
 */
using BELMEZA.Scan.Database;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SQLiteNetExtensions.Attributes;
using BELMEZA.Scan.Communication;
using static SQLite.SQLite3;
using SQLiteNetExtensions.Attributes;

namespace BELMEZA.Scan.LoadControl.Models {
    [SQLite.Table("Transport")]
    [DataContract]
    [Serializable]
    public class Transport : IORMRow, IComparable<Transport>, ISqLiteItem {
        [PrimaryKey]
        [DataMember]
        public int Id { get; set; }
        [Ignore]
        int ISqLiteItem.autoValue { set => throw new NotImplementedException("autovalue handling not implemented on Transport"); }
        [DataMember]
        [MaxLength(50)]
        public string Code { get; set; }
        [DataMember]
        [MaxLength(50)]
        public string TransportName { get; set; }
        [DataMember]
        public int ProjectId { get; set; }
        [DataMember]
        [MaxLength(50)]
        public string ProjectCode { get; set; }
        [DataMember]
        [MaxLength(50)]
        [NotNull]
        public string ProjectName { get; set; }
        [DataMember]
        [MaxLength(50)]
        public string PlaceUnload { get; set; }
        /// <summary>
        /// DateTime.MinValue means no load date is set; HasDtLoad and SDtLoad test for this value.
        /// </summary>
        [DataMember]
        public DateTime DtLoad { get; set; } = DateTime.MinValue;
        [DataMember]
        public int CntColli { get; set; }
        [DataMember]
        public int CntPackage { get; set; }
        [DataMember]
        public int CntMaterial { get; set; }
        [DataMember]
        public bool IsPicking { get; set; }
        /// <summary>
        /// Ignore keeps this range out of the table, so only serialization carries it; a row read
        /// back from SQLite holds the empty default.
        /// </summary>
        [DataMember]
        [Ignore]
        public sDateRange DtPick { get; set; } = sDateRange.Empty;
        /// <summary>
        /// Cascading lets SQLiteNetExtensions save, read and delete the items together with their
        /// transport.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<TransportItem> TransportItems { get; set; } = new List<TransportItem>();
        [Ignore]
        public DataRowState RowState { get; set; } = DataRowState.Unchanged;

        public Transport() { }

        /// <summary>
        /// fill sets RowState to Modified, so Added must be assigned after it for a new row to be
        /// marked as an insert.
        /// </summary>
        public Transport(BTSTransport btsTransport) {
            Id = btsTransport.transportId;
            fill(btsTransport);
            RowState = DataRowState.Added;
        }
        /// <summary>
        /// Overwrites every mapped field except Id and TransportItems; CntMaterial comes from the
        /// transport product count.
        /// </summary>
        public void fill(BTSTransport btsTransport) {
            Code = btsTransport.transportCode;
            TransportName = btsTransport.transportName;
            ProjectId = btsTransport.projectId;
            ProjectCode = btsTransport.projectCode;
            ProjectName = btsTransport.projectName;
            PlaceUnload = btsTransport.placeUnload;
            DtLoad = btsTransport.dtLoad;
            CntColli = btsTransport.cntColli;
            CntPackage = btsTransport.cntPackage;
            CntMaterial = btsTransport.cntTransportProduct;
            IsPicking = btsTransport.picking;
            DtPick = sDateRange.FromBTSDateRange(btsTransport.dtPick);
            RowState = DataRowState.Modified;
        }

        /// <summary>
        /// An Id of zero marks a transport that is not set, and both count strings are then empty.
        /// </summary>
        [Ignore]
        public bool Valid => Id != 0;
        [Ignore]
        public bool HasDtLoad => DtLoad != DateTime.MinValue;
        [Ignore]
        public string SDtLoad => DtLoad != DateTime.MinValue ? DtLoad.ToString("d") : "";
        [Ignore]
        public bool HasDtPick => !DtPick.isEmpty;
        [Ignore]
        public string SDtPick => DtPick.ToString("d");
        [Ignore]
        public bool HasPlaceUnload => !string.IsNullOrEmpty(PlaceUnload);
        [Ignore]
        public string SCntWithMaterial => Valid ? string.Format("C: {0}   P: {1}   M: {2}", CntColli, CntPackage, CntMaterial) : "";
        [Ignore]
        public string SCnt {
            get {
                if (!Valid) {
                    return "";
                }
                // If toListNull returns null, only the expected totals are shown; otherwise 3
                // loaded colli of 5 and 1 loaded package of 2 give "C: 3/5   P: 1/2".
                var loadedItems = TransportItems.Where(ti => ti.IsLoaded).toListNull();
                if (loadedItems == null) {
                    return string.Format("C: {0}   P: {1}", CntColli, CntPackage);
                }
                return $"C: {loadedItems.Count(ti => ti.IsCollo)}/{CntColli}   P: {loadedItems.Count(ti => ti.IsPackage)}/{CntPackage}";
            }
        }
        [Ignore]
        public bool ItemsModified => TransportItems.Any(ti => ti.IsModified);

        private void Delete() {
            RowState = DataRowState.Deleted;
        }

        /// <summary>
        /// Sorts by Code, ignoring case, using the current culture's rules.
        /// </summary>
        public int CompareTo(Transport other) => string.Compare(Code, other.Code, StringComparison.CurrentCultureIgnoreCase);
    }
}
