// Part of the server stand-in: the PC program on the Bluetooth link (quality control and factory
// packing), answering from the factory data and changing it as the commands say.
using System;
using System.Collections.Generic;
using System.Linq;
using BELMEZA.Scan.Communication;
using Newtonsoft.Json;

namespace BelmezaServer
{
    sealed class PcProgram
    {
        readonly ServerData _data;
        readonly Dispatcher _dispatcher;
        Factory F => _data.factory;

        /// <summary>What the PC works on now: the last container or package selected.</summary>
        object _current;

        public PcProgram(ServerData data, Dispatcher dispatcher)
        {
            _data = data;
            _dispatcher = dispatcher;
        }

        public void Handle(Frames link, BTSCommand command, string json)
        {
            var requestType = cBtCommunication.typeByCommand(command);
            var request = json != null && requestType != null ? JsonConvert.DeserializeObject(json, requestType, cBtCommunication.JsonSettings) : null;
            object reply;
            lock (_data.Lock)
                reply = Answer(link, command, request);
            link.Write(command, JsonConvert.SerializeObject(reply, cBtCommunication.JsonSettings));
            if (command == BTSCommand.sendPhoto && reply is BTSBase sent && sent.result == BTSResult.OK)
            {
                var photo = (BTSSendPhoto)request;
                var content = link.ReadBytes(photo.sz);
                if (content != null)
                    _dispatcher.StoreUpload(new BTSItem { id = F.products.FindIndex(p => p.facProductName == photo.scannerCode), ot = FacProductObjectT.FacProduct }, photo.scannerCode + ".jpg", content);
            }
        }

        object Answer(Frames link, BTSCommand command, object request)
        {
            var code = (request as BTSGetObject)?.scannerCode;
            switch (command)
            {
                case BTSCommand.getDwProject:
                    return new BTSDwInfo { programName = _data.pc.programName, dwVersion = _data.pc.dwVersion, machineName = _data.pc.machineName, userName = _data.pc.userName };
                case BTSCommand.getStatus:
                    return GetStatus(code);
                case BTSCommand.selectFacContainer:
                    var container = Container(code);
                    if (container == null)
                        return new BTSFacContainer { msg = $"Unknown container {code}" };
                    _current = container;
                    return container;
                case BTSCommand.createPackageFromContainer:
                    return CreatePackage(((BTSCreateFacPackage)request).containerName);
                case BTSCommand.selectFacPackage:
                    var package = Package(code);
                    if (package == null)
                        return new BTSFacPackage { msg = $"Unknown package {code}" };
                    _current = package;
                    return PackageReply(package);
                case BTSCommand.getItemInfo:
                    return ItemInfo((BTSGetObject)request);
                case BTSCommand.getFacProductInfo:
                    return ProductReply(Product(code), code);
                case BTSCommand.packProduct:
                    return Pack(link, (BTSPackProductRequest)request);
                case BTSCommand.closeFacPackage:
                    var close = (BTSCloseFacPackage)request;
                    var toClose = Package(close.scannerCode);
                    if (toClose == null)
                        return new BTSFacPackage { result = BTSResult.Error, msg = $"Unknown package {close.scannerCode}" };
                    toClose.closed = close.close;
                    return PackageReply(toClose);
                case BTSCommand.unpackProduct:
                    var unpacked = Product(code);
                    if (unpacked != null)
                        unpacked.facPackageName = null;
                    return ProductReply(unpacked, code);
                case BTSCommand.setFacProductDescription:
                    var described = (BTSSetFacProductDescription)request;
                    var product = Product(described.scannerCode);
                    if (product != null)
                        product.facProductDescription = described.facProductDescription;
                    return ProductReply(product, described.scannerCode);
                case BTSCommand.printFacLabel:
                    if (Package(code) == null && Product(code) == null)
                        return new BTSBase { result = BTSResult.ObjectLookupFailed, msg = $"Unknown code {code}" };
                    F.printed.Add(code);
                    return new BTSBase();
                case BTSCommand.sendPhoto:
                    var photo = (BTSSendPhoto)request;
                    return Product(photo.scannerCode) == null || photo.sz <= 0
                        ? new BTSBase { result = BTSResult.ObjectLookupFailed, msg = $"Unknown product {photo.scannerCode}" }
                        : new BTSBase();
                default:
                    return new BTSBase { result = BTSResult.Error, msg = $"The command {command} is not served." };
            }
        }

        BTSFacContainer Container(string name) => F.containers.FirstOrDefault(c => string.Equals(c.facContainerName, name, StringComparison.OrdinalIgnoreCase));
        BTSFacPackage Package(string name) => F.packages.FirstOrDefault(p => string.Equals(p.facPackageName, name, StringComparison.OrdinalIgnoreCase));
        FacProductData Product(string name) => F.products.FirstOrDefault(p => string.Equals(p.facProductName, name, StringComparison.OrdinalIgnoreCase));

        BTSGetStatus GetStatus(string code)
        {
            var status = new BTSGetStatus { qsActive = F.qsActive };
            if (code == null)
            {
                status.facContainer = _current as BTSFacContainer;
                status.facPackage = _current is BTSFacPackage current ? PackageReply(current) : null;
            }
            else if (Product(code) is FacProductData product)
                status.facProduct = ProductReply(product, code);
            else if (Package(code) is BTSFacPackage package)
            {
                _current = package;
                status.facPackage = PackageReply(package);
            }
            else if (Container(code) is BTSFacContainer container)
                status.facContainer = (BTSFacContainer)(_current = container);
            else
                status.msg = $"Unknown code {code}";
            return status;
        }

        BTSFacPackage CreatePackage(string containerName)
        {
            var container = Container(containerName);
            if (container == null)
                return new BTSFacPackage { result = BTSResult.Error, msg = $"Unknown container {containerName}" };
            var package = new BTSFacPackage
            {
                facPackageName = $"{container.facContainerName}-P{F.packages.Count + 1:00}",
                projectCode = container.projectCode, projectName = container.projectName,
                productCode = container.productCode, productName = container.productName,
            };
            F.packages.Add(package);
            _current = package;
            return PackageReply(package);
        }

        BTSFacPackage PackageReply(BTSFacPackage package) => new BTSFacPackage
        {
            facPackageName = package.facPackageName, closed = package.closed, projectCode = package.projectCode, projectName = package.projectName,
            productCode = package.productCode, productName = package.productName,
            facPackageContent = F.products.Where(p => p.facPackageName == package.facPackageName).Select(p => ProductReply(p, p.facProductName)).ToList(),
        };

        static BTSFacProduct ProductReply(FacProductData product, string code) => product == null
            ? new BTSFacProduct { result = BTSResult.ObjectLookupFailed, msg = $"Unknown product {code}" }
            : new BTSFacProduct
            {
                facProductName = product.facProductName, status = product.status, productCode = product.productCode, productName = product.productName,
                facPackageName = product.facPackageName, facProductDescription = product.facProductDescription,
            };

        BTSIdOtCode ItemInfo(BTSGetObject request)
        {
            var allowed = request.allowedObjectTypes ?? new[] { FacProductObjectT.FacContainer, FacProductObjectT.FacPackage, FacProductObjectT.FacProduct };
            var candidates = new (int id, FacProductObjectT ot)[]
            {
                (F.products.FindIndex(p => string.Equals(p.facProductName, request.scannerCode, StringComparison.OrdinalIgnoreCase)), FacProductObjectT.FacProduct),
                (F.packages.FindIndex(p => string.Equals(p.facPackageName, request.scannerCode, StringComparison.OrdinalIgnoreCase)), FacProductObjectT.FacPackage),
                (F.containers.FindIndex(c => string.Equals(c.facContainerName, request.scannerCode, StringComparison.OrdinalIgnoreCase)), FacProductObjectT.FacContainer),
            };
            foreach (var (id, ot) in candidates)
                if (id >= 0 && allowed.Contains(ot))
                    return new BTSIdOtCode { scannerCode = request.scannerCode, id = id, ot = ot };
            return new BTSIdOtCode { scannerCode = request.scannerCode, msg = $"Unknown code {request.scannerCode}" };
        }

        /// <summary>
        /// Sets the product's status; Checked and Stored put it into the package, Failed takes it
        /// out. VerifyProject refuses a product of another project; a product the PC wants
        /// confirmed is asked about with a showDialog exchange first.
        /// </summary>
        BTSPackProductResponse Pack(Frames link, BTSPackProductRequest request)
        {
            var product = Product(request.scannerCode);
            if (product == null)
                return new BTSPackProductResponse { result = BTSResult.ObjectLookupFailed, msg = $"Unknown product {request.scannerCode}" };
            var package = Package(request.packageName);
            if (request.status != FacProductStatusT.Failed && request.packageName != null)
            {
                if (package == null)
                    return new BTSPackProductResponse { result = BTSResult.Error, msg = $"Unknown package {request.packageName}" };
                if (package.closed)
                    return new BTSPackProductResponse { result = BTSResult.Error, msg = $"The package {package.facPackageName} is closed." };
                if (request.flags.HasFlag(PackProductFlagsT.VerifyProject) && product.projectCode != package.projectCode)
                    return new BTSPackProductResponse { result = BTSResult.Error, msg = $"{product.facProductName} belongs to project {product.projectCode}, the package to {package.projectCode}." };
            }
            if (product.confirmBeforePacking != null && !Confirm(link, product.confirmBeforePacking))
                return new BTSPackProductResponse { result = BTSResult.Error, msg = $"{product.facProductName} was not packed." };

            product.status = request.status;
            product.facPackageName = request.status == FacProductStatusT.Failed ? null : request.packageName ?? product.facPackageName;
            var reply = ProductReply(product, product.facProductName);
            return new BTSPackProductResponse
            {
                facProductName = reply.facProductName, status = reply.status, productCode = reply.productCode, productName = reply.productName,
                facPackageName = reply.facPackageName, facProductDescription = reply.facProductDescription,
                packageProjectCode = package?.projectCode, packageProjectName = package?.projectName,
                facProductProjectCode = product.projectCode,
                flags = product.showDetails ? PackProductFlagsT.ShowProductDetails : PackProductFlagsT.None,
            };
        }

        /// <summary>Asks the person at the scanner and waits for the answer (Yes/No buttons).</summary>
        static bool Confirm(Frames link, string text)
        {
            link.Write(BTSCommand.showDialog, JsonConvert.SerializeObject(new BTSShowDialog
            {
                caption = "BELMEZA Factory", txt = text, buttons = BTSMessageBoxButtons.YesNo, buttonText = new[] { "Yes", "No" },
            }, cBtCommunication.JsonSettings));
            if (!link.Read(out var answerCommand, out var answer) || answerCommand != BTSCommand.showDialogResult)
                return false;
            return JsonConvert.DeserializeObject<BTSShowDialogResult>(answer).result == 0;
        }
    }
}
