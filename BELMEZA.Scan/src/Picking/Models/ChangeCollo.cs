/*
 * Database row and data-contract record of a change to a collo, kept in the ChangeCollo SQLite
 * table together with its ChangeBase fields. Code and ColloName are capped at 50 characters and
 * compared case-insensitively by SQLite. The inside and outside W, H and L values lack DataMember,
 * so data-contract serialization skips them while SQLite still stores them.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Database.Models;
using System;
using System.Runtime.Serialization;

namespace BELMEZA.Scan.Picking.Models
{
    [DataContract, Serializable, SQLite.Table("ChangeCollo")]
    public class ChangeCollo : ChangeBase
    {
        [DataMember]
        public int ColloId { get; set; }
        [DataMember]
        public int ColloTypeId { get; set; }
        [DataMember, SQLite.MaxLength(50), SQLite.Collation("NOCASE")]
        public string Code { get; set; }
        [DataMember]
        public bool AutoCode { get; set; }

        [DataMember, SQLite.MaxLength(50), SQLite.Collation("NOCASE")]
        public string ColloName { get; set; }

        public double WInside { get; set; }
        public double HInside { get; set; }
        public double LInside { get; set; }

        public double WOutside { get; set; }
        public double HOutside { get; set; }
        public double LOutside { get; set; }

        public ChangeCollo(){ }

        public ChangeCollo(int changeLogId) : base(changeLogId) { }
    }
}
