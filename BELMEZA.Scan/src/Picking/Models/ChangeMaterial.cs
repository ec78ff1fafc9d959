/*
 * Database row and data-contract record of a material change, kept in the ChangeMaterial SQLite
 * table: a source and a target, each with a parent given as an id plus an Ot value, a lease id and
 * a count. All id columns are NOT NULL, and LeaseId starts at -1 unless it is set.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Database.Models;
using System;
using System.Runtime.Serialization;

namespace BELMEZA.Scan.Picking.Models
{
    [DataContract, Serializable, SQLite.Table("ChangeMaterial")]
    public class ChangeMaterial : ChangeBase
    {
        [DataMember, SQLite.NotNull]
        public int SourceId { get; set; }
        [DataMember, SQLite.NotNull]
        public int SourceParentId { get; set; }
        [DataMember, SQLite.NotNull]
        public int SourceParentOt { get; set; }
        [DataMember, SQLite.NotNull]
        public int TargetId { get; set; }
        [DataMember, SQLite.NotNull]
        public int TargetParentId { get; set; }
        [DataMember, SQLite.NotNull]
        public int TargetParentOt { get; set; }
        [DataMember, SQLite.NotNull]
        public int LeaseId { get; set; } = -1;
        [DataMember]
        public double Cnt { get; set; }

        public ChangeMaterial() : base() {}
        public ChangeMaterial(int changeLogId) : base(changeLogId) { }

        /// <summary>
        /// Combines the two source parent columns into one sIdOt and splits it back on set; SQLite
        /// ignores it because the values already live in SourceParentId and SourceParentOt, and
        /// each get builds a new value.
        /// </summary>
        [SQLite.Ignore]
        public sIdOt SourceParent
        {
            get => new sIdOt( SourceParentId, SourceParentOt );
            set 
            {
                SourceParentId = value.id;
                SourceParentOt = value.iOt;
            }
        }

        /// <summary>
        /// Same pairing for the target parent columns, also left out of the table.
        /// </summary>
        [SQLite.Ignore]
        public sIdOt TargetParent
        {
            get => new sIdOt(TargetParentId, TargetParentOt);
            set
            {
                TargetParentId = value.id;
                TargetParentOt = value.iOt;
            }
        }
    }
}
