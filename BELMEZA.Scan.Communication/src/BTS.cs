/*
 * Declares field-only classes that carry scanner codes, ids, object types and product counts; two
 * of them derive from BTSBase, and none has behaviour of its own.
 */
using BELMEZA.Scan;

namespace BELMEZA.Scan.Communication {
    public class BTSSetObject : BTSBase {
        public string scannerCode;
        public FacProductObjectT[] allowedObjectTypes;
    }

    public class BTSIdOt : BTSBase {
        public string scannerCode;
        /// <summary>
        /// Starts as the NO_ID constant, and ot as None, until a value is assigned.
        /// </summary>
        public int id = cBtCommunication.NO_ID;
        public FacProductObjectT ot = FacProductObjectT.None;
    }

    public class BTSTransportProduct {
        public int id;
        public int transportId;
        public int leaseId;
        /// <summary>
        /// Counts are doubles, so fractional quantities survive, and cntLoaded is stored apart from
        /// cnt.
        /// </summary>
        public double cnt;
        public double cntLoaded;
        public int productId;
    }

    public class BTSPackageProduct {
        public int id;
        public int leasePackageId; 
        public int leaseId;
        public int productId;
        public double cnt;
    }

}
