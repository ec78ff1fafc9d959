using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;

/* Bluetooth command messages between Scanner and Smart Goggle, based on JSON format */

namespace BELMEZA.Scan.Communication
{
    /// <summary>
    /// Communication object and enum definition between bt scan device and Windows client (SmartGoggle) app
    /// </summary>
    public static class cBtCommunication
    {
        /// <summary>
        /// Sent as interfaceVersion by every request that carries that field. A non-null string is
        /// never dropped by JsonSettings, so the version always goes on the wire.
        /// </summary>
        public const string INTERFACE_VERSION = "3.00";

        /// <summary>
        /// Marks "no object". It is also the DefaultValue of many fields, so with JsonSettings a -1
        /// is left out of the JSON. The receiver then gets -1 back only where the field initializer
        /// sets NO_ID.
        /// </summary>
        public const int NO_ID = -1;

        /// <summary>
        /// Can be JSON serialized/deserialized objects per command
        /// </summary>
        public static Type typeByCommand(BTSCommand btsCommand)
        {
            // Maps a command to the payload type to deserialize. The seven lookup commands below
            // all share BTSGetObject. Any command not listed returns null, including Exit, Error,
            // getDwProject, showDialog and getPickingFailed.
            switch (btsCommand)
            {
                case BTSCommand.getStatus:
                case BTSCommand.selectFacContainer:
                case BTSCommand.selectFacPackage:
                case BTSCommand.getItemInfo:
                case BTSCommand.printFacLabel:
                case BTSCommand.unpackProduct:
                case BTSCommand.getFacProductInfo:
                    return typeof(BTSGetObject);
                case BTSCommand.createPackageFromContainer:
                    return typeof(BTSCreateFacPackage);
                case BTSCommand.packProduct:
                    return typeof(BTSPackProductRequest);
                case BTSCommand.closeFacPackage:
                    return typeof(BTSCloseFacPackage);
                case BTSCommand.setFacProductDescription:
                    return typeof(BTSSetFacProductDescription);
                case BTSCommand.sendPhoto:
                    return typeof(BTSSendPhoto);
                case BTSCommand.getScanProfileInfo:
                    return typeof(BTSGetScanProfileInfo);
                case BTSCommand.setScanProfile:
                    return typeof(BTSSetScanProfile);
                case BTSCommand.getTransportInfo:
                    return typeof(BTSGetTransportInfo);
                case BTSCommand.setTransportLoaded:
                    return typeof(BTSSetTransportLoaded);
                case BTSCommand.getTransportItemInfo:
                    return typeof(BTSGetTransportItemInfo);
                case BTSCommand.getLinks:
                    return typeof(BTSGetLinks);
                case BTSCommand.getLink:
                    return typeof(BTSGetLink);
                case BTSCommand.getLogo:
                    return typeof(BTSGetLogo);
                case BTSCommand.getProjectInfo:
                    return typeof(BTSGetProjectInfo);
                case BTSCommand.getLeasePackageInfo:
                    return typeof(BTSGetLeasePackageInfo);
                case BTSCommand.getColliInfo:
                    return typeof(BTSGetColliInfo);
                case BTSCommand.getPackagingProductInfo:
                    return typeof(BTSGetPackagingProductInfo);
                case BTSCommand.getColliTypeInfo:
                    return typeof(BTSGetColliTypeInfo);
                case BTSCommand.uploadPicking:
                    return typeof(BTSPicking);
                case BTSCommand.uploadGoodsIn:
                    return typeof(BTSGoodsIn);
                case BTSCommand.printWhLabel:
                    return typeof(BTSPrint);
                case BTSCommand.getOrderInfo:
                    return typeof(BTSGetOrderInfo);
                case BTSCommand.getIdFromCode:
                    return typeof(BTSGetIdFromCode);
                case BTSCommand.showDialogResult:
                    return typeof(BTSShowDialogResult);
                default:
                    // Callers must expect null here and treat the command as having no payload.
                    return null; // Result is empty here
            }
        }

        /// <summary>
        /// Both sides must use these settings. Nulls are omitted. Any member equal to its
        /// DefaultValue attribute, or to its CLR default when it has none (0, false, null), is also
        /// omitted. A field's initializer, not the sender, then supplies the value.
        /// </summary>
        public static JsonSerializerSettings JsonSettings { get; private set; } = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };
    }

    /// <summary>
    /// Prod definition
    /// </summary>
    [Serializable, DataContract]
    public struct BTSItem
    {
        /// <summary>
        /// default(BTSItem) gives id 0 and ot 0 (ProjectFolder), not "no item". Use Empty for that.
        /// </summary>
        [DataMember, DefaultValue(cBtCommunication.NO_ID)]
        public int id;
        [DataMember, DefaultValue(FacProductObjectT.None)]
        public FacProductObjectT ot;

        /// <summary>
        /// iOt is cast without a range check, so an undefined number is stored as an unnamed enum
        /// value.
        /// </summary>
        public BTSItem(int id, int iOt)
        {
            this.id = id;
            this.ot = (FacProductObjectT)iOt;
        }

        public BTSItem(int id, FacProductObjectT ot)
        {
            this.id = id;
            this.ot = ot;
        }

        /// <summary>
        /// This is a workaround for the HDT json parser which doesn't support enums...
        /// </summary>
        public int iOt
        {
            // Has no DataMember attribute. Because the struct is a DataContract, Newtonsoft
            // serializes only id and ot, never iOt.
            get { return (int)ot; }
            set { ot = (FacProductObjectT)value; }
        }

        /// <summary>
        /// Empty is NO_ID with None. It is the value to compare against, not default(BTSItem).
        /// </summary>
        public static readonly BTSItem Empty = new BTSItem() { id = cBtCommunication.NO_ID, ot = FacProductObjectT.None };
    }

    #region HDT Materials (Dates)

    /// <summary>
    /// Timeframe definition
    /// </summary>
    [Serializable, DataContract]
    public struct BTSDateRange
    {
        [DataMember]
        public DateTime dtStart;
        [DataMember]
        public DateTime dtEnd;

        public BTSDateRange(DateTime dtStart, DateTime dtEnd)
        {
            this.dtStart = dtStart;
            this.dtEnd = dtEnd;
        }

        /// <summary>
        /// Empty is an unbounded range, MinValue to MaxValue. default(BTSDateRange) differs: both
        /// ends are MinValue.
        /// </summary>
        public static readonly BTSDateRange Empty = new BTSDateRange() { dtStart = DateTime.MinValue, dtEnd = DateTime.MaxValue };
    }

    #endregion HDT Materials

    #region HDT Materials (Image size)

    /// <summary>
    /// Image resolution definition
    /// </summary>
    [Serializable, DataContract]
    public struct BTSSize
    {
        [DataMember]
        public int width;
        [DataMember]
        public int height;

        public BTSSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Parses the "width|height" form written by ToString. "640|480" gives 640x480. Anything
        /// that does not split into exactly two parts gives 0x0. An unparsable part stays 0,
        /// because TryParse writes 0 on failure. A null s throws.
        /// </summary>
        public BTSSize(string s)
        {
            this.width = 0; this.height = 0;

            string[] parts = s.Split(new char[] { '|' });
            if (parts.Length == 2)
            {
                int.TryParse(parts[0], out width);
                int.TryParse(parts[1], out height);
            }
        }

        /// <summary>
        /// True only when both are 0. A 0x480 size is not empty.
        /// </summary>
        public bool IsEmpty { get { return (width == 0 && height == 0); } }

        public override string ToString()
        {
            // Must stay in the format the string constructor parses, so that values round-trip.
            return $"{width}|{height}";
        }
    }

    #endregion HDT Materials

    #region HDT Order info

    /// <summary>
    /// Get order information
    /// </summary>
    public class BTSGetOrderInfo : BTSBase
    {
        /// <summary>
        /// Optional project id
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int projectId = cBtCommunication.NO_ID;

        /// <summary>
        /// Optional supplier company id
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int supplierCompanyId = cBtCommunication.NO_ID;

        public bool getDocuments;

        public bool getSuppliers;

        public bool includeLogo;

        public List<int> orderMasterIds;

        public string orderCode;

        /// <summary>
        /// Initialized so requests always report the version they were built against.
        /// </summary>
        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Response
    /// </summary>
    public class BTSOrderInfo : BTSBase
    {
        /// <summary>
        /// Null when the server sends none, because JsonSettings drops nulls on the sending side.
        /// </summary>
        public List<BTSDocument> documents;

        public List<BTSSupplier> suppliers;

        public BTSOrderInfo() { }
        /// <summary>
        /// Builds an error response. Result and msg come from the exception, and the lists stay
        /// null.
        /// </summary>
        public BTSOrderInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// BTSDocument
    /// </summary>
    public class BTSDocument
    {
        public int orderMasterId;
        public string orderCode;
        public string orderName;
        public string orderStatusName;
        public string orderTypeName;
        public string orderCategoryName;
        public int projectId;
        public string projectCode;
        public string projectName;
        public DateTime? documentDate;
        public int supplierCompanyId;
        public string refereeName;
    }

    /// <summary>
    /// BTSSupplier
    /// </summary>
    public class BTSSupplier
    {
        public int companyId;
        public string name;
        /// <summary>
        /// A byte[] is written by Newtonsoft as a base64 string.
        /// </summary>
        public byte[] logo;
        public string supplierCode;
        public string supplierCustCode;
    }

    #endregion HDT Order info

    #region HDT App support

    /// <summary>
    /// Application info, especially important for GUI service mode
    /// </summary>
    public class BTSDwInfo : BTSBase
    {
        public string userName;

        public string machineName;

        public string programName;
        public string dwVersion;

        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Exception with return status
    /// </summary>
    public class BTSException : Exception
    {
        /// <summary>
        /// Internal, so only this assembly reads it. BTSBase(Exception) copies it into the
        /// response.
        /// </summary>
        internal BTSResult result;

        public BTSException(string msg, BTSResult result) : base(msg)
        {
            this.result = result;
        }
    }

    /// <summary>
    /// Base class for request/result objects
    /// </summary>
    public class BTSBase
    {
        /// <summary>
        /// Defaults to OK (0). With JsonSettings an OK result is left out of the JSON and read back
        /// as OK.
        /// </summary>
        public BTSResult result;
        public string msg;

        public BTSBase() { }
        /// <summary>
        /// Copies only the status fields, not any derived-class data.
        /// </summary>
        public BTSBase(BTSBase other)
        {
            this.result = other.result;
            this.msg = other.msg;
        }
        public BTSBase(Exception ex)
        {
            // A BTSException keeps its own result. Any other exception becomes Error. Either way
            // msg takes the exception message.
            result = (ex is BTSException ? ((BTSException)ex).result : BTSResult.Error);
            msg = ex.Message;
        }
    }

    /// <summary>
    /// Generic method to change application behaviour
    /// </summary>
    public class BTSShowDialog
    {
        public BTSMessageBoxButtons buttons;
        public BTSDialogIcon icon;

        public string caption;
        public string txt;

        /// <summary>
        /// Detail is displayd in an on/off expanded area additionally to text/msg
        /// </summary>
        public string detail;

        /// <summary>
        /// One entry per button. The count must fit the buttons value, for example two for YesNo.
        /// </summary>
        public string[] buttonText;
    }

    /// <summary>
    /// Service mode dialog feedback
    /// </summary>
    public class BTSShowDialogResult
    {
        /// <summary>
        /// Values match System.Windows.Forms.DialogResult numbering.
        /// </summary>
        public BTSDialogResult result;
    }

    #endregion HDT App

    #region HDT FacProduct

    /// <summary>
    /// Request current fac picking status
    /// </summary>
    public class BTSGetStatus : BTSBase
    {
        public bool qsActive;

        public BTSFacContainer facContainer;
        public BTSFacPackage facPackage;
        public BTSFacProduct facProduct;

        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    public class BTSFacContainer : BTSBase
    {
        public string facContainerName;
        /// <summary>
        /// Plain int, unlike BTSFacProduct.status, which uses FacProductStatusT.
        /// </summary>
        public int status;

        /// <summary>
        /// This is the project or generic collo the container is referring to
        /// </summary>
        public string projectCode;
        public string projectName;
        public string productCode;
        public string productName;
    }

    public class BTSFacPackage : BTSBase
    {
        public string facPackageName;
        public bool closed;

        /// <summary>
        /// This is the project or generic collo the package is referring to
        /// </summary>
        public string projectCode;
        public string projectName;
        public string productCode;
        public string productName;

        /// <summary>
        /// Null when absent rather than an empty list, because nulls are not serialized.
        /// </summary>
        public List<BTSFacProduct> facPackageContent;
    }

    public class BTSFacProduct : BTSBase
    {
        public string facProductName;
        public FacProductStatusT status;

        /// <summary>
        /// This is the product/collo the product is referring to
        /// bPackageProject = false => product master data
        /// bPackageProject = true  => package master data - what is stored in this package
        /// </summary>
        public string productCode;
        public string productName;

        public string facPackageName;

        public string facProductDescription;
    }

    /// <summary>
    /// Create new package underneath a container by a (virtual) product within a package underneath the container
    /// </summary>
    public class BTSCreateFacPackage : BTSBase
    {
        public string containerName;
    }

    /// <summary>
    /// Message to be displayed in a box
    /// </summary>
    public class BTSMessage
    {
        public int severity;
        public string msg;
    }

    /// <summary>
    /// Container/package/product
    /// </summary>
    public class BTSGetObject : BTSBase
    {
        public string scannerCode;
        /// <summary>
        /// Restricts which object types a scanned code may resolve to. The commands mapped to
        /// BTSGetObject share this one shape.
        /// </summary>
        public FacProductObjectT[] allowedObjectTypes;
    }

    /// <summary>
    /// Warehouse code lookup: the reply (BTSIdOtCode) names the object type and id of the code
    /// </summary>
    public class BTSGetIdFromCode : BTSBase
    {
        public string code;
    }

    /// <summary>
    /// Release package by container
    /// </summary>
    public class BTSCloseFacPackage : BTSBase
    {
        public string scannerCode;
        public bool close;
    }

    /// <summary>
    /// Package product (ready)
    /// </summary>
    public class BTSPackProductRequest : BTSBase
    {
        public string scannerCode;
        public string packageName;
        public FacProductStatusT status;
        /// <summary>
        /// Echoed back in BTSPackProductResponse.flags.
        /// </summary>
        public PackProductFlagsT flags;
    }

    /// <summary>
    /// Response for BTSPackProductRequest, containing the registered product and the current context information
    /// </summary>
    public class BTSPackProductResponse : BTSFacProduct
    {
        /// <summary>
        /// This is the current working context information for parental package
        /// </summary>
        public string packageProjectCode;
        public string packageProjectName;

        /// <summary>
        /// This is the actual product project for the large item in facProduct
        /// </summary>
        public string facProductProjectCode;
        public string facProductProjectName;

        public PackProductFlagsT flags;

        /// <summary>
        /// Parameterless constructor so Newtonsoft can create the object.
        /// </summary>
        public BTSPackProductResponse(){} // Used for json deserialization

        /// <summary>
        /// Copies only the BTSFacProduct data fields. result, msg, flags and the project fields
        /// stay at their defaults and must be set separately.
        /// </summary>
        public BTSPackProductResponse(BTSFacProduct btsFacProduct)
        {
            facProductName = btsFacProduct.facProductName;
            status = btsFacProduct.status;
            productCode = btsFacProduct.productCode;
            productName = btsFacProduct.productName;
            facPackageName = btsFacProduct.facPackageName;
            facProductDescription = btsFacProduct.facProductDescription;
        }
    }

    /// <summary>
    /// Set description for product
    /// </summary>
    public class BTSSetFacProductDescription : BTSBase
    {
        public string scannerCode;
        public string facProductDescription;
    }

    /// <summary>
    /// Request product to be unpacked
    /// </summary>
    public class BTSIdOtCode : BTSBase
    {
        public string scannerCode;
        public int id = cBtCommunication.NO_ID;
        /// <summary>
        /// Both start as "none", so a request that sets neither sends no id and no type.
        /// </summary>
        public FacProductObjectT ot = FacProductObjectT.None;
    }

    /// <summary>
    /// Send photo
    /// </summary>
    public class BTSSendPhoto : BTSBase
    {
        public string scannerCode;
        public FacProductObjectT otParent;
        /// <summary>
        /// The image size in bytes is announced up front.
        /// </summary>
        public long sz; // Size of image in bytes
    }

    #endregion HDT FacProduct

    #region HDT Projects

    /// <summary>
    /// Get available projects
    /// </summary>
    public class BTSGetProjectInfo : BTSBase
    {
        public enum BTSProjectSelectionT
        {
            Picking = 1,
            GoodsIn = 2
        }

        /// <summary>
        /// Picking (1) is omitted on the wire and restored by the initializer. GoodsIn (2) is sent.
        /// </summary>
        [DefaultValue(BTSProjectSelectionT.Picking)]
        public BTSProjectSelectionT selectionType = BTSProjectSelectionT.Picking;

        /// <summary>
        /// Optional, select subset of projects
        /// </summary>
        public List<int> projectIds;

        /// <summary>
        /// Optional, select single project
        /// </summary>
        public string projectCode;

        /// <summary>
        /// By default only the filter on projects in progress is applied (dtPick, dtRuntime)
        /// </summary>
        public bool outgoingTransportOnly;

        /// <summary>
        /// Reserved/not active yet...
        /// </summary>
        public BTSDateRange? dtPickStart;

        /// <summary>
        /// Reserved/not active yet...
        /// </summary>
        public BTSDateRange? dtProjectRuntime;

        /// <summary>
        /// Optional, include project logo base64 strings (for e.g. offline material)
        /// </summary>
        public bool includeLogo;

        /// <summary>
        /// Optional, limit the number of project returned
        /// </summary>
        [DefaultValue(100)]
        public int maxProjects = 100;

        /// <summary>
        /// Always sent. See INTERFACE_VERSION.
        /// </summary>
        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// BTSProjectInfo
    /// </summary>
    public class BTSProjectInfo : BTSBase
    {
        public List<BTSProject> projects;

        /// <summary>
        /// In addition to the projects set above (max allowed number returned per response message)
        /// the total number of projects found is returned here.
        ///
        /// This is useful in case of the server has maxProjects restriction 
        /// But Scanner app doesn't really know how to handle potentially > maxProjects projects to be selected in app:
        /// Empty material error might happen after unintended scanning app...
        /// </summary>
        public int cntProjects;

        public BTSProjectInfo() { }
        public BTSProjectInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// Selection data of project for transport selection
    /// </summary>
    public class BTSProject
    {
        public int projectId;
        public string projectCode;
        public string projectName;
        public string projectStatusName;
        public string projectTypeName;

        /// <summary>
        /// Nullable, so a missing range stays null instead of becoming a MinValue range.
        /// </summary>
        public BTSDateRange? dtPick;
        public BTSDateRange? dtRuntime;

        public int cntTransport;
        public int cntColli;
        public int cntPackage;

        public byte[] logo;

        /// <summary>
        /// Null unless the server fills it in.
        /// </summary>
        public List<BTSTransport> transports;
    }

    #endregion HDT Projects
        
    #region HDT GoodsIn

    /// <summary>
    /// Change Log entry, serving as a base for the next step of uploading actually assigned new colli to...
    /// </summary>
    public class BTSChangeLog
    {
        /// <summary>
        /// Explicit numbers are part of the wire format and must not be renumbered.
        /// </summary>
        public enum BTSChangeT
        {
            CreateCollo = 1,
            CreateLeasePackage = 2,
            AssignLeasePackage = 3,
            Pack = 4,
            CreateBlackBoxPackage = 5
        }

        /// <summary>
        /// Other change entries point back to this Id through ChangeLogId.
        /// </summary>
        public int Id { get; set; }
        public BTSChangeT ChangeType { get; set; }
    }

    /// <summary>
    /// Base class for Change entries
    /// </summary>
    public abstract class BTSChangeBase
    {
        /// <summary>
        /// There is no parameterless constructor. Newtonsoft calls this one and matches the
        /// changeLogId parameter to the ChangeLogId property by name, so renaming either breaks
        /// deserialization.
        /// </summary>
        public BTSChangeBase(int changeLogId)
        {
            ChangeLogId = changeLogId;
        }

        public int Id { get; set; }
        public int ChangeLogId { get; set; }
    }

    /// <summary>
    /// Goods in request info
    /// </summary>
    public class BTSGoodsIn : BTSBase
    {
        public int projectId;

        public int transportId;

        /// <summary>
        /// Change entries in the lists below refer to these logs by ChangeLogId.
        /// </summary>
        public List<BTSChangeLog> changeLogs;

        public List<BTSChangeBlackBoxPackage> changeBlackBoxPackages;

        #region Change BTSChangeBlackBoxPackage
        /// <summary>
        /// Black box package
        /// </summary>
        public class BTSChangeBlackBoxPackage : BTSChangeBase
        {
            public BTSChangeBlackBoxPackage(int changeLogId) : base(changeLogId) { }

            public int LeasePackageId { get; set; }

            /// <summary>
            /// In store it might be unknown whether LeasePackageId/Code is already in use
            /// (Or is not yet known by the caller, which doesn't know whether another fac packages is running in scanner)
            /// In this case a new LeasePackage is created - and RequestedLeasePackage returns LeasePackageId/Code
            /// which is eager fetch upon upload, otherwise empty and is ignored...
            /// </summary>
            public string Code { get; set; }
            public bool AutoCode { get; set; }

            public string LeasePackageName { get; set; }
            public string SupplierPackageCode { get; set; }

            public double? WGross { get; set; }
            public double? HGross { get; set; }
            public double? LGross { get; set; }
            public double? VolGross { get; set; }
            public double? WeightGross { get; set; }

            public string LeasePackageDescription { get; set; }

            public int ProjectId { get; set; }
            public int TransportId { get; set; }
            public int PurchaseOrderMasterId { get; set; }

            public byte[] Logo { get; set; }

            /// <summary>
            /// Because the DefaultValue is true, only false is written. A missing value reads back
            /// as true through the initializer.
            /// </summary>
            [DefaultValue(true)]
            public bool Stackable { get; set; } = true;
        }
        #endregion Change BTSChangeBlackBoxPackage
    }

    /// <summary>
    /// Goods in response info
    /// </summary>
    public class BTSGoodsInResult : BTSBase
    {
        /// <summary>
        /// Needed e.g. to resolve Id = cBtCommunication.NO_ID after upload
        /// </summary>
        public Dictionary<int, (int leasePackageId, int transId)> leasePackageTransIdList;

        public bool transportPicking;

        public BTSGoodsInResult() { }
        public BTSGoodsInResult(Exception ex) : base(ex) { }

        /// <summary>
        /// Set only on failure. Null is omitted.
        /// </summary>
        public string failedFile { get; set; }
    }

    #endregion HDT GoodsIn

    #region HDT Picking

    /// <summary>
    /// Picking request info (packing)
    /// </summary>
    public class BTSPicking : BTSBase
    {
        public int projectId;

        // More specifi transport may not be fixed at app startup,
        // e.g. for Web App -> single scanner connected to multiple apps
        public int pickRequestId;

        public int transportId;

        /// <summary>
        /// Single assignments may be affected
        /// </summary>
        public List<BTSChangeLog> changeLogs;

        public List<BTSChangeCollo> changeCollos;

        public List<BTSChangeLeasePackage> changeLeasePackages;

        public List<BTSChangeMaterial> changeMaterials;

        /// <summary>
        /// This value is set if an auto collo code is requested (via Web App)
        /// </summary>
        public int colloId { get; set; }
        /// <summary>
        /// This value is set if an auto lease package code is requested (via Web App)
        /// </summary>
        public int leasePackageId { get; set; }

        #region Change BTSChangeCollo
        /// <summary>
        /// Colli
        /// </summary>
        public class BTSChangeCollo : BTSChangeBase
        {
            public BTSChangeCollo(int changeLogId) : base(changeLogId) { }

            public int ColloId { get; set; }
            public int ColloTypeId { get; set; }

            /// <summary>
            /// In store it might be unknown whether ColloId/Code is already in use
            /// (Or is not yet known by the caller, which doesn't know whether another fac packages is running in scanner)
            /// In this case a new Collo is created - and RequestedCollo returns ColloId/Code
            /// which is eager fetch upon upload, otherwise empty and is ignored...
            /// </summary>
            public string Code { get; set; }
            public bool AutoCode { get; set; }

            public string ColloName { get; set; }

            public double WInside { get; set; }
            public double HInside { get; set; }
            public double LInside { get; set; }
            public double WOutside { get; set; }
            public double HOutside { get; set; }
            public double LOutside { get; set; }
        }
        #endregion Change BTSChangeCollo

        #region Change BTSChangeLeasePackage
        /// <summary>
        /// Lease package
        /// </summary>
        public class BTSChangeLeasePackage : BTSChangeBase
        {
            public BTSChangeLeasePackage(int changeLogId) : base(changeLogId) { }

            public int LeasePackageId { get; set; }
            public int PackageProductId { get; set; }

            /// <summary>
            /// Leave it 0 if keeping project
            /// </summary>
            public int TransportId { get; set; }

            /// <summary>
            /// Leave it 0 if keeping project
            /// </summary>
            public int ColloId { get; set; }

            /// <summary>
            /// In store it might be unknown whether LeasePackageId/Code is already in use
            /// (Or is not yet known by the caller, which doesn't know whether another fac packages is running in scanner)
            /// In this case a new LeasePackage is created - and RequestedLeasePackage returns LeasePackageId/Code
            /// which is eager fetch upon upload, otherwise empty and is ignored...
            /// </summary>
            public string Code { get; set; }
            public bool AutoCode { get; set; }

            public string LeasePackageName { get; set; }
        }
        #endregion Change BTSChangeLeasePackage

        #region Change BTSChangeMaterial
        /// <summary>
        /// Material entry
        /// </summary>
        public class BTSChangeMaterial : BTSChangeBase
        {
            public BTSChangeMaterial(int changeLogId) : base(changeLogId) { }

            /// <summary>
            /// Core data to add/modify/delete Materials, needed for upload...
            /// </summary>
            public int SourceId { get; set; }
            /// <summary>
            /// Parent given as id plus object type. Use BTSItem.Empty, not default, for "no
            /// parent".
            /// </summary>
            public BTSItem SourceParent { get; set; }

            public int TargetId { get; set; }
            public BTSItem TargetParent { get; set; }

            /// <summary>
            /// With move, this is the origin, else 0
            /// </summary>
            public int LeaseId { get; set; }

            /// <summary>
            /// Quantity
            /// </summary>
            public double Cnt { get; set; }
        }

        #endregion Change BTSChangeMaterial
    }

    /// <summary>
    /// Picking result info
    /// </summary>
    public class BTSPickingResult : BTSBase
    {
        /// <summary>
        /// Needed e.g. to resolve Id = cBtCommunication.NO_ID after upload
        /// </summary>
        public Dictionary<int, int> leasePackageTransIdList;

        /// <summary>
        /// Needed e.g. to resolve Id = cBtCommunication.NO_ID after upload
        /// </summary>
        public Dictionary<int, int> colliTransIdList;

        public TransportNotPicking transportNotPicking;

        /// <summary>
        /// Server generated values, sent back to app...
        /// </summary>
        public int NewColloId { get; set; }
        public string NewColloCode { get; set; }
        public int NewLeasePackageId { get; set; }
        public string NewLeasePackageCode { get; set; }

        public string failedFile { get; set; }

        public BTSPickingResult() { }
        public BTSPickingResult(Exception ex) : base(ex) { }
    }

    #endregion HDT Picking

    #region HDT Transport ScanProfiles

    /// <summary>
    /// Get available scan profiles
    /// </summary>
    public class BTSGetScanProfileInfo : BTSBase
    {
        /// <summary>
        /// Optional, include profile logo, default false
        /// </summary>
        public bool includelogo;
    }

    /// <summary>
    /// Transport selection data
    /// </summary>
    public class BTSScanProfileInfo : BTSBase
    {
        public List<BTSScanProfile> profiles;

        public BTSScanProfileInfo() { }
        public BTSScanProfileInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// Selection data of profiles
    /// </summary>
    public class BTSScanProfile
    {
        public int Id;
        public string code;
        public string name;

        /// <summary>
        /// This is the profile logo
        /// </summary>
        public byte[] profileLogo;
        public string profileLogoHash;

        /// <summary>
        /// For display purpose on scanner app
        /// </summary>
        public int sequence;

        /// <summary>
        /// Scanner device name can be indiviually set for this profile (default is the same as Name)
        /// </summary>
        public string url;

        /// <summary>
        /// Features to be displayed in scanner app
        /// </summary>
        [DefaultValue(BTSActiveFeaturesT.All)]
        public BTSActiveFeaturesT activeFeatures = BTSActiveFeaturesT.All;
    }

    /// <summary>
    /// Flags: combine with |. All is 15, every feature bit.
    /// </summary>
    [Flags]
    public enum BTSActiveFeaturesT
    {
        None = 0,
        GoodsIn = 1,
        Picking = 2,
        LoadControl = 4,
        QualityControl = 8,
        All = GoodsIn | Picking | LoadControl | QualityControl
    }
    
    /// <summary>
    /// Response
    /// </summary>
    public class BTSScanProfileDetails : BTSBase
    {
        public bool autoColloCode;

        public bool autoPackageCode;

        public bool autoUpload;

        public bool autoPrintBlackBoxLabel;

        public bool transportPickingOnly;

        public bool compressImageBeforeUpload;

        public bool autoBlackBoxPackageCode;

        /// <summary>
        /// Nullable. Null means no size is set, which differs from a BTSSize of 0x0.
        /// </summary>
        public BTSSize? imageSize;

        [DefaultValue(BTSActiveFeaturesT.All)]
        public BTSActiveFeaturesT activeFeatures = BTSActiveFeaturesT.All;

        public BTSScanProfileDetails() { }
        public BTSScanProfileDetails(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// Device name is set individually per profile in scanner app and may differ from AppDevice.Url in BELMEZA database
    /// This program then updates the profile name according to this setting
    /// </summary>
    public class BTSSetScanProfile : BTSBase
    {
        /// <summary>
        /// Profile Id in BELMEZA database
        /// </summary>
        public int profileId;

        /// <summary>
        /// Device name for individual profile (which has to be set a priori)
        /// </summary>
        public string deviceName;
    }

    #endregion HDT Transport

    #region HDT Transport

    /// <summary>
    /// Get available transports specific to this project (GUI building/picking/goods in) or equipment (transport return)
    /// </summary>
    public class BTSGetTransportInfo : BTSBase
    {
        /// <summary>
        /// filter if not empty
        /// </summary>
        public List<int> transportIds;

        /// <summary>
        /// filter if not empty
        /// </summary>
        public string transportCode; // App more specific filtering, not displayed in transport list, per reference only
        public string tagNumber;

        /// <summary>
        /// By default filtering on project is not applied
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int projectId = cBtCommunication.NO_ID;

        /// <summary>
        /// by default only outgoing transport elements are listed
        /// </summary>
        [DefaultValue(BTSTristate.Yes)]
        public BTSTristate outgoing = BTSTristate.Yes;

        /// <summary>
        /// Flag to optional include list of transport items
        /// </summary>
        public bool includeItems;

        /// <summary>
        /// Flag to optional include list of material
        /// </summary>
        public bool includeMaterial;

        /// <summary>
        /// Optional includeMaterial with logos/hash value (for offline scanner)
        /// Hash values for not difficult to change materials (e.g. Material and Package, NOT Package content)
        /// to be concatenated with LogoHash as last substring: Material-Logo|xyzabc-Logo1;Material-Logo|xyzabc-Logo2
        /// (Item.iOt Material-Parent.iOt Material-Logo|LogoHash)
        /// </summary>
        [DefaultValue(BTSIncludeLogo.Hash)]
        public BTSIncludeLogo includeProductLogo = BTSIncludeLogo.Hash;

        /// <summary>
        /// Always sent. See INTERFACE_VERSION.
        /// </summary>
        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Get Transport Item Info
    /// </summary>
    public class BTSGetTransportItemInfo : BTSBase
    {
        /// <summary>
        /// Mandatory filter criteria
        /// </summary>
        public int transportId;

        /// <summary>
        /// Mandatory filter criteria
        /// </summary>
        public string transportItemCode;
    }

    /// <summary>
    /// Get available packaging labels CloudLPN
    /// </summary>
    public class BTSGetPackagingProductInfo : BTSBase
    {
        /// <summary>
        /// Filter criteria
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int projectId = cBtCommunication.NO_ID;

        /// <summary>
        /// Optional, no logo, logo, hash only (default)
        /// </summary>
        [DefaultValue(BTSIncludeLogo.Hash)]
        public BTSIncludeLogo includelogo = BTSIncludeLogo.Hash;

        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Get available packaging labels CloudLPN
    /// </summary>
    public class BTSGetColliTypeInfo : BTSBase
    {
        /// <summary>
        /// Filter criteria
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int ColloTypeId = cBtCommunication.NO_ID;

        /// <summary>
        /// Optional, no logo, logo, hash only (default)
        /// </summary>
        [DefaultValue(BTSIncludeLogo.Hash)]
        public BTSIncludeLogo includeProductLogo = BTSIncludeLogo.Hash;

        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Get available lease package info, get and set current one in this project
    /// </summary>
    public class BTSGetLeasePackageInfo : BTSBase
    {
        /// <summary>
        /// ALL lease histories are returned by default
        /// </summary>
        public List<int> leasePackageIds;

        /// <summary>
        /// ALL lease histories are returned by default
        /// </summary>
        public string leasePackageCode;

        /// <summary>
        /// Optional filter by transport
        /// </summary>
        public List<int> transportIds;

        /// <summary>
        /// Filter criteria
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int projectId = cBtCommunication.NO_ID;

        /// <summary>
        /// Flag to optional include list of material
        /// </summary>
        public bool includeMaterial;

        /// <summary>
        /// Optional, no logo, logo, hash only (default)
        /// </summary>
        [DefaultValue(BTSIncludeLogo.Hash)]
        public BTSIncludeLogo includeProductLogo = BTSIncludeLogo.Hash;

        /// <summary>
        /// By default, all lease packages are returned, with true only the packages belonging to given transport are returned (incl. empty ones)
        /// </summary>
        public bool emptyPackagesIfNoTransportOnly;

        /// <summary>
        /// By default, only lease packages themselves are returned - with this flag set, packages containing any material moved in given queried transport
        /// are returned, additionally they move is "pre-applied"
        /// </summary>
        public bool includeTransports;

        /// <summary>
        /// By default, only lease packages themselves are returned - with this flag set, packages containing ay material moved in given queried transport
        /// are returned, additionally they are jammed into list of colli and shipped with transport
        /// </summary>
        public bool includeColli;

        /// <summary>
        /// Always sent. See INTERFACE_VERSION.
        /// </summary>
        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Get available colli info
    /// </summary>
    public class BTSGetColliInfo : BTSBase
    {
        /// <summary>
        /// ALL colli are returned by default
        /// </summary>
        public List<int> colliIds;

        /// <summary>
        /// ALL colli are returned by default
        /// </summary>
        public string colliCode;

        /// <summary>
        /// Optional filter by transport
        /// </summary>
        public List<int> transportIds;

        /// <summary>
        /// Filter criteria
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int projectId = cBtCommunication.NO_ID;

        /// <summary>
        /// By default, only collo themselves are returned - with this flag set, related lease packages are included optionally
        /// </summary>
        public bool includeLeasePackages;

        /// <summary>
        /// Works only with transpordIds filter above, in this case, collo un material moved in this transport is pre-applied in the result
        /// </summary>
        public bool includeTransports;

        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Pring Label
    /// </summary>
    public class BTSPrint : BTSBase
    {
        /// <summary>
        /// Transport, Material, LeasePackage, Collo
        /// </summary>
        public BTSItem item;

        public string interfaceVersion = cBtCommunication.INTERFACE_VERSION;
    }

    /// <summary>
    /// Response
    /// </summary>
    public class BTSTransportInfo : BTSBase
    {
        public List<BTSTransport> transports;

        public BTSTransportInfo() { }
        public BTSTransportInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// Selection data of transport for customer facility picking
    /// </summary>
    public class BTSTransport
    {
        public int transportId;
        public string transportCode;
        public string transportName;

        public int projectId;
        public string projectCode;
        public string projectName;

        public string placeUnload;
        /// <summary>
        /// Non-nullable. An unset value is DateTime.MinValue, not missing.
        /// </summary>
        public DateTime dtLoad;
        /// <summary>
        /// Not nullable, unlike BTSProject.dtPick. An unset range is MinValue..MinValue, not
        /// BTSDateRange.Empty.
        /// </summary>
        public BTSDateRange dtPick;

        public bool outgoing;
        public bool picking;

        /// <summary>
        /// Simple counter
        /// </summary>
        public int cntColli;

        /// <summary>
        /// Simple counter
        /// </summary>
        public int cntPackage;

        /// <summary>
        /// Simple counter
        /// </summary>
        public int cntTransportProduct;

        /// <summary>
        /// List of loadable items, optional for goods in
        /// </summary>
        public List<BTSTransportItem> transportItems;

        /// <summary>
        /// Material description, optional for goods in
        /// </summary>
        public List<BTSMaterial> material;
    }

    /// <summary>
    /// Transport item info
    /// </summary>
    public class BTSTransportItem
    {
        public string code;
        public string name;
        public bool isLoaded;

        /// <summary>
        /// -1, if standalone field, not part of a colli or a lease package
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int colloId = cBtCommunication.NO_ID;

        /// <summary>
        /// Non standard element, not part of colli
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int leasePackageId = cBtCommunication.NO_ID;

        /// <summary>
        /// True if it's a splitted large package, consuming from the store
        /// </summary>
        public bool isBlackBox;
    }

    /// <summary>
    /// Material
    /// </summary>
    public class BTSMaterial
    {
        public int Id;
        public int parentId;
        public int leaseId;

        public double cnt;
        public double cntLoaded;

        public int productId;
        public string productCode;
        public string productName;
        public byte[] productLogo;
        public string productLogoHash;                  // For offline mode on site
        public string unitName;
        public string description;

        /// <summary>
        /// Display sequence of material entries in material list
        /// </summary>
        public int sequence;
        public int storeSequence;
        public string storeLocation;

        /// <summary>
        /// Initialized to Empty so an absent item reads as "no logo item" rather than id 0,
        /// ProjectFolder.
        /// </summary>
        public BTSItem productLogoItem = BTSItem.Empty;
    }

    /// <summary>
    /// Set 
    /// </summary>
    public class BTSSetTransportLoaded : BTSBase
    {
        /// <summary>
        /// Mandatory item to be set loaded
        /// </summary>
        public int transportId;
        public string transportCode;

        /// <summary>
        /// Mandatory, at least one TransportItem
        /// (will be completed by currently available TransportItem's)
        /// </summary>
        public List<BTSTransportItem> transportItems;
    }

    /// <summary>
    /// Response
    /// </summary>
    public class BTSColliInfo : BTSBase
    {
        public List<BTSColli> colli;
        public List<BTSTransport> transports;
        public List<BTSLeasePackage> leasePackages;
        /// <summary>
        /// Set when the collo belongs to a transport the request may not use; shown to the user
        /// </summary>
        public string invalidTransport;

        public BTSColliInfo() { }
        public BTSColliInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// Collo
    /// </summary>
    public class BTSColli
    {
        public int colliId;
        public string code;
        public string name;

        [DefaultValue(cBtCommunication.NO_ID)]
        public int transportId = cBtCommunication.NO_ID;
        public int projectId;
        public string projectCode;
        public string projectName;

        public int cntPackage;

        /// <summary>
        /// Cbm = m3 = Volume...
        /// </summary>
        public double wInside;
        public double hInside;
        public double lInside;
        public double wOutside;
        public double hOutside;
        public double lOutside;

        /// <summary>
        /// Display sequence
        /// </summary>
        public int sequence;
    }

    /// <summary>
    /// Lease package info
    /// </summary>
    public class BTSLeasePackageInfo : BTSBase
    {
        public List<BTSLeasePackage> leasePackages;
        public List<BTSTransport> transports;
        public List<BTSColli> colli;
        /// <summary>
        /// Set when the package belongs to a transport the request may not use; shown to the user
        /// </summary>
        public string invalidTransport;

        public BTSLeasePackageInfo() { }
        public BTSLeasePackageInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// Lease package
    /// </summary>
    public class BTSLeasePackage 
    {
        public int leasePackageId;
        public string name;
        public string code;

        /// <summary>
        /// Default -1, for assets...
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int packageLeaseId = cBtCommunication.NO_ID;
        [DefaultValue(cBtCommunication.NO_ID)]
        public int packageProductId = cBtCommunication.NO_ID;
        [DefaultValue(cBtCommunication.NO_ID)]
        public int colliId = cBtCommunication.NO_ID;
        [DefaultValue(cBtCommunication.NO_ID)]
        public int transportId = cBtCommunication.NO_ID;
        [DefaultValue(cBtCommunication.NO_ID)]
        public int projectId = cBtCommunication.NO_ID;

        public string projectCode;
        public string projectName;

        public int cntPackageProduct;

        /// <summary>
        /// True for product source (store), default false
        /// </summary>
        public bool isBlackBox;

        /// <summary>
        /// Display sequence
        /// </summary>
        public int sequence;

        /// <summary>
        /// The package contains a set of materials
        /// </summary>
        public List<BTSMaterial> material;
    }

    /// <summary>
    /// LabelInfo, replaces BELMEZA module PackagingProduct
    /// </summary>
    public class BTSPackagingProductInfo : BTSBase
    {
        public List<BTSPackagingProduct> packagingProducts;

        public BTSPackagingProductInfo() { }
        public BTSPackagingProductInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// LabelInfo, replaces BELMEZA module PackagingProduct
    /// </summary>
    public class BTSPackagingProduct
    {
        /// <summary>
        /// Selects label
        /// </summary>
        public int productId;
        public string productCode;
        public string productName;
        public string productDescription;
        public byte[] productLogo;
        public string productLogoHash;                  // For offline mode on site

        /// <summary>
        /// Starts as Empty for the same reason as BTSMaterial.productLogoItem.
        /// </summary>
        public BTSItem productLogoItem = BTSItem.Empty; // Workaround for json parser

        /// <summary>
        /// For entire referee...
        /// </summary>
        [DefaultValue(cBtCommunication.NO_ID)]
        public int projectId = cBtCommunication.NO_ID;

        /// <summary>
        /// Label dimensions
        /// </summary>
        public double wGross;
        public double hGross;
        public double lGross;
        public string statusName;
        public string typeName;
        public string groupName;

        /// <summary>
        /// Display sequence
        /// </summary>
        public int sequence;
        public int storeSequence;
        public string storeLocation;
    }

    /// <summary>
    /// LabelInfo, replaces BELMEZA module PackagingProduct
    /// </summary>
    public class BTSColliTypeInfo : BTSBase
    {
        public List<BTSColliType> colliTypes;

        public BTSColliTypeInfo() { }
        public BTSColliTypeInfo(Exception ex) : base(ex) { }
    }

    /// <summary>
    /// LabelInfo, replaces BELMEZA module PackagingProduct
    /// </summary>
    public class BTSColliType
    {
        /// <summary>
        /// Selects label
        /// </summary>
        public int colliTypeId;
        public string colliTypeCode;
        public string colliTypeName;
        public string colliTypeDescription;

        [DefaultValue(cBtCommunication.NO_ID)]
        public int productId = cBtCommunication.NO_ID;
        public string productCode;
        public string productName;
        public byte[] productLogo;
        public string productLogoHash;                  // For offline mode on site

        public BTSItem productLogoItem = BTSItem.Empty; // Workaround for json parser

        /// <summary>
        /// Outside measurement plus volume calculated from these values
        /// </summary>
        public double wInside;
        public double hInside;
        public double lInside;
        public double wOutside;
        public double hOutside;
        public double lOutside;

        /// <summary>
        /// Display sequence
        /// </summary>
        public int sequence;
    }

    #endregion HDT Transport
    #region HDT Links

    /// <summary>
    /// Parent is transport, lease package or collo
    /// </summary>
    public class BTSGetLinks : BTSBase
    {
        public int parentId;
        /// <summary>
        /// An object type given as an int. The numbers are those of FacProductObjectT.
        /// </summary>
        public int iOtParent;
        public string extensions;
        public string keywords;
        public bool createHash;
    }

    /// <summary>
    /// Link identify a web link or mail address with its protocol handler defined in the Smart Goggle...
    /// </summary>
    public class BTSGetLink : BTSBase
    {
        public int linkId;
        public int iLinkLevel;
        public string urlExpanded;
    }

    /// <summary>
    /// Link list information
    /// </summary>
    public class BTSLinkList : BTSBase
    {
        public List<BTSLink> linkInfo;
    }

    /// <summary>
    /// Link information
    /// </summary>
    public class BTSLink
    {
        public int linkId;
        public int iLinkLevel;
        public string linkName;
        public string urlExpanded;
        public string hash;
    }

    #endregion HDT Links
    #region HDT Logo

    /// <summary>
    /// Request logos by parent list
    /// </summary>
    public class BTSGetLogo : BTSBase
    {
        /// <summary>
        /// Each item pairs an id with an object type. BTSLogo.item echoes it back so responses can
        /// be matched to requests.
        /// </summary>
        public List<BTSItem> items;
    }

    /// <summary>
    /// Response
    /// </summary>
    public class BTSLogos : BTSBase
    {
        public List<BTSLogo> logos;
    }

    /// <summary>
    /// BTSLogo
    /// </summary>
    public class BTSLogo
    {
        public BTSItem item;
        public string hash;
        public byte[] logo;
    }

    #endregion HDT Logo

    #region Bluetooth Command enum
    /// <summary>
    /// Command definition
    /// </summary>
    public enum BTSCommand
    {
        /// <summary>
        /// Negative values are control codes. typeByCommand maps neither of them.
        /// </summary>
        Exit = -2,
        Error = -1,
        getDwProject = 1,
        showDialog = 2,
        showDialogResult = 3,
        /// <summary>
        /// 100 is also FacProductBase. Enum.ToString and parsing by name can pick either name for
        /// this value.
        /// </summary>
        getStatus = 100,
        createPackageFromContainer = 101, // FacProduct cmds base 101
        packProduct = 102,
        selectFacContainer = 103,
        closeFacPackage = 104,
        selectFacPackage = 105,
        getItemInfo = 106,
        printFacLabel = 107,
        setFacProductDescription = 108,
        unpackProduct = 109,
        getFacProductInfo = 110,
        sendPhoto = 111,
        getTransportInfo = 150,
        setTransportLoaded = 151,
        getTransportItemInfo = 152,
        getScanProfileInfo = 153,
        setScanProfile = 154,
        getProjectInfo = 160,
        getLeasePackageInfo = 161,
        getColliInfo = 162,
        getPackagingProductInfo = 163,
        getColliTypeInfo = 164,
        uploadPicking = 165,
        /// <summary>
        /// Still reserves 166. Do not reuse this number.
        /// </summary>
        getPickingFailed = 166, // obsolete....
        printWhLabel = 167,
        uploadGoodsIn = 168,
        // Additional essential commands
        getLinks = 170,
        getLink = 171,
        getLogo = 172,
        getIdFromCode = 173,
        getOrderInfo = 180,

        // Command base number for FacProduct commands that are not registered in BELMEZA FacProduct upon delivery (but might be not able to deliver...)
        FacProductBase = 100,
        FacProductMax = 199
    };
    #endregion Bluetooth Command enum

    /// <summary>
    /// Enum defining logo response type in request
    /// </summary>
    public enum BTSIncludeLogo : sbyte
    {
        No = 0,
        /// <summary>
        /// Hash is the DefaultValue of most request fields, so it is the value that goes unsent.
        /// </summary>
        Hash = 1,
        Logo = 2
    }

    /// <summary>
    /// BTSTristate
    /// </summary>
    public enum BTSTristate : sbyte
    {
        No = 0,
        /// <summary>
        /// Yes and True share -1, and No and False share 0. Names are aliases, so ToString can
        /// return either. DontCare is 1, not -1.
        /// </summary>
        Yes = -1,
        DontCare = 1,
        False = No,
        True = Yes
    }

    /// <summary>
    /// Enum defining possible object types to be create/delivered
    /// </summary>
    public enum FacProductObjectT
    {
        /// <summary>
        /// ProjectFolder through WhProduct take implicit values 0..3 after None = -1. Inserting a
        /// member before them changes their wire values.
        /// </summary>
        None = -1,
        ProjectFolder,
        Project,
        WhProductFolder,
        WhProduct,              // Direct product selection...
        WhTransport = 100,
        AssetSN = 170,          // Unpack packaged assets directly, user has to select container/package first...
        WhTransportProduct = 174,
        WhLeasePackage = 177,
        WhPackageProduct = 178,
        WhColli = 186,
        FacContainer = 196,
        FacPackage = 197,
        /// <summary>
        /// Declared out of numeric order. Only the explicit numbers matter on the wire.
        /// </summary>
        FacProduct = 190,
        PurchaseMaster = 116    // Goods in...
    }

    /// <summary>
    /// Enum defining possible object types to be create/delivered
    /// </summary>
    public enum FacProductStatusT
    {
        /// <summary>
        /// No product loaded (scanner side only).
        /// </summary>
        None = 0,
        Running = 1,		// Content must not be changed
        Cancel = 2,				// Unused
        Checked = 3,            // not used
        Q1 = 8,                 // Unused
        Q2 = 7,                 // Unused
        Failed = 4,             // For picked parts
        Shipped = 5,            // For picked parts
        Stored = 6,             // For large containers (Chests)

        Paused = 9,

        // Constants below are *not* written to db (FacProductStatusT enum)...
        New = 100,				// Content can be changed
        /// <summary>
        /// Takes implicit values 101..103 after New = 100. Inserting a member shifts them.
        /// </summary>
        StatusChangeFailed,		// Reported to caller in error message (e.g. "Pallet[xzy] closed")
        LoadProductOnly,		// Indicates that the packaged part *cannot* be transported (special device, tools...)
        RemoveFromPackage       // FacProduct is moved to next higher parent (removed from enclosed container)
    }

    /// <summary>
    /// Pre: proposed values - post: actual values
    /// </summary>
    public enum BTSResult
    {
        /// <summary>
        /// OK is 0, the CLR default, so a fresh BTSBase is OK until set otherwise.
        /// </summary>
        Unknown = -1,
        OK = 0,
        Error = 1,
        QSNotActive = 2,
        ObjectLookupFailed = 3,
        ScanProfileNotSelected = 4,
        DeviceNotLicensed = 5
    }

    public enum BTSMessageBoxButtons
    {
        /// <summary>
        /// Ordinals 0..5 follow System.Windows.Forms.MessageBoxButtons. The order must not change.
        /// </summary>
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel,
    }

    public enum BTSDialogIcon
    {
        None = 0,
        /// <summary>
        /// Values follow System.Windows.Forms.MessageBoxIcon. Hand, Stop and Error share 16,
        /// Exclamation and Warning share 48, and Asterisk and Information share 64.
        /// </summary>
        Hand = 0x00000010,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 0x00000030,
        Warning = 0x00000030,
        Asterisk = 0x00000040,
        Information = 64,
    }

    public enum BTSDialogResult
    {
        /// <summary>
        /// Values follow System.Windows.Forms.DialogResult numbering.
        /// </summary>
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
        /// <summary>
        /// Scanner-side answers outside the DialogResult range: no answer yet, shown on the PC
        /// only (no custom buttons), or no custom button chosen.
        /// </summary>
        Undefined = -1,
        MessageOnly = -2,
        NotSelected = -3,
    }
}
