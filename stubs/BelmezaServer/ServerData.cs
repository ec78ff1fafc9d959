// Part of the server stand-in: the data set it serves, loaded from a JSON file (data.json beside
// it); uploads and commands change it in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using BELMEZA.Scan.Communication;
using Newtonsoft.Json;

namespace BelmezaServer
{
    public class User
    {
        public string name;
        public string password;
    }

    /// <summary>What GetDwInfo and the PC program's getDwProject report about themselves.</summary>
    public class ProgramInfo
    {
        public string programName;
        public string dwVersion;
        public string machineName;
        public string userName;
    }

    /// <summary>A document attached to an item, served from the files folder.</summary>
    public class Link
    {
        public BTSItem parent;
        public int linkId;
        public string linkName;
        public string file;
    }

    /// <summary>An item's logo, served from the files folder.</summary>
    public class Logo
    {
        public BTSItem item;
        public string file;
    }

    /// <summary>A file sent with BeginUpLogo/UploadChunk/EndUpLogo or sendPhoto, stored for an item.</summary>
    public class Upload
    {
        public BTSItem item;
        public string fileName;
        public string path;
    }

    /// <summary>A black-box package booked at goods-in, with its details; its photo is uploaded for (transId, whBlackBoxDetail).</summary>
    public class BlackBox
    {
        public int leasePackageId;
        public int transId;
        public string code;
        public string name;
        public string supplierPackageCode;
        public double? wGross, hGross, lGross, volGross, weightGross;
        public bool stackable;
        public string description;
        public int purchaseOrderMasterId;
    }

    /// <summary>A factory product on the PC; its project is checked when it is packed.</summary>
    public class FacProductData : BTSFacProduct
    {
        public string projectCode;
        /// <summary>The PC asks before it packs this product (e.g. a part that failed an earlier check).</summary>
        public string confirmBeforePacking;
        /// <summary>The PC wants the product page shown when the product is packed.</summary>
        public bool showDetails;
    }

    /// <summary>The PC program's factory data: containers, packages, products.</summary>
    public class Factory
    {
        public bool qsActive = true;
        public List<BTSFacContainer> containers = new List<BTSFacContainer>();
        public List<BTSFacPackage> packages = new List<BTSFacPackage>();
        public List<FacProductData> products = new List<FacProductData>();
        /// <summary>The labels printed, by object name.</summary>
        public List<string> printed = new List<string>();
    }

    public class ServerData
    {
        public List<User> users = new List<User>();
        public ProgramInfo server = new ProgramInfo();
        public ProgramInfo pc = new ProgramInfo();
        public List<BTSScanProfile> profiles = new List<BTSScanProfile>();
        public List<BTSProject> projects = new List<BTSProject>();
        public List<BTSTransport> transports = new List<BTSTransport>();
        public List<BTSColli> colli = new List<BTSColli>();
        public List<BTSLeasePackage> leasePackages = new List<BTSLeasePackage>();
        public List<BTSColliType> colliTypes = new List<BTSColliType>();
        public List<BTSPackagingProduct> packagingProducts = new List<BTSPackagingProduct>();
        public List<BTSDocument> documents = new List<BTSDocument>();
        public List<BTSSupplier> suppliers = new List<BTSSupplier>();
        public List<Link> links = new List<Link>();
        public List<Logo> logos = new List<Logo>();
        public List<Upload> uploads = new List<Upload>();
        public List<BlackBox> blackBoxes = new List<BlackBox>();
        public Factory factory = new Factory();

        /// <summary>The folder of the data file: shipped files are looked up there, uploads stored below it.</summary>
        [JsonIgnore] public string BaseDir;
        [JsonIgnore] public string UploadDir;

        /// <summary>Upload reports (PDF) by the path handed out as failedFile.</summary>
        [JsonIgnore] public readonly Dictionary<string, byte[]> reports = new Dictionary<string, byte[]>();

        /// <summary>Every command and upload works on the data under this lock.</summary>
        [JsonIgnore] public readonly object Lock = new object();

        public static ServerData Load(string file)
        {
            var data = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(file));
            data.BaseDir = Path.GetDirectoryName(Path.GetFullPath(file));
            data.UploadDir = Path.Combine(Path.GetTempPath(), "belmeza-server", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data.UploadDir);
            return data;
        }

        public string FilePath(string file) => Path.Combine(BaseDir, file);

        public static string Hash(byte[] content)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(content).Select(b => b.ToString("x2")));
        }

        public static bool Same(BTSItem a, BTSItem b) => a.id == b.id && a.ot == b.ot;

        /// <summary>The logo of an item: its last uploaded one, else the shipped one.</summary>
        public byte[] LogoOf(BTSItem item)
        {
            var upload = uploads.LastOrDefault(u => Same(u.item, item));
            if (upload != null)
                return File.ReadAllBytes(upload.path);
            var logo = logos.FirstOrDefault(l => Same(l.item, item));
            return logo == null ? null : File.ReadAllBytes(FilePath(logo.file));
        }
    }
}
