/*
 * Database row and data-contract record of a change to a lease package, kept in the
 * ChangeLeasePackage SQLite table with the ids of its package product, transport and collo. Code
 * and LeasePackageName are capped at 50 characters and compared case-insensitively; every declared
 * property is a DataMember.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Database.Models;
using System;
using System.Runtime.Serialization;

namespace BELMEZA.Scan.Picking.Models
{
    [DataContract, Serializable, SQLite.Table("ChangeLeasePackage")]
    public class ChangeLeasePackage : ChangeBase
    {
        [DataMember]
        public int LeasePackageId { get; set; }
        [DataMember]
        public int PackageProductId { get; set; }
        [DataMember]
        public int TransportId { get; set; }
        [DataMember]
        public int ColloId { get; set; }
        [DataMember, SQLite.MaxLength(50), SQLite.Collation("NOCASE")]
        public string Code { get; set; }
        [DataMember]
        public bool AutoCode { get; set; }

        [DataMember, SQLite.MaxLength(50), SQLite.Collation("NOCASE")]
        public string LeasePackageName { get; set; }

        public ChangeLeasePackage() : base() { }
        public ChangeLeasePackage(int changeLogId) : base(changeLogId) { }
    }
}
