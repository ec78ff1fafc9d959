// Part of the server stand-in: answers the BTSCommands of both transports from the data set and
// the request; uploads change the data set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BELMEZA.Scan.Communication;
using Newtonsoft.Json;

namespace BelmezaServer
{
    public sealed partial class Dispatcher
    {
        /// <summary>objectT.ScannerProfile: the item type of a profile's logo.</summary>
        const FacProductObjectT ScannerProfileOt = (FacProductObjectT)201;

        readonly ServerData _data;

        public Dispatcher(ServerData data)
        {
            _data = data;
        }

        /// <summary>The reply (JSON) to a command with its request (JSON, may be null).</summary>
        public string Handle(BTSCommand command, string json)
        {
            var requestType = cBtCommunication.typeByCommand(command);
            var request = json != null && requestType != null ? JsonConvert.DeserializeObject(json, requestType, cBtCommunication.JsonSettings) : null;
            object reply;
            try
            {
                lock (_data.Lock)
                    reply = Answer(command, request);
            }
            catch (Exception ex)
            {
                reply = new BTSBase { result = BTSResult.Error, msg = ex.Message };
            }
            return JsonConvert.SerializeObject(reply, cBtCommunication.JsonSettings);
        }

        object Answer(BTSCommand command, object request)
        {
            switch (command)
            {
                case BTSCommand.getScanProfileInfo:
                    return GetScanProfileInfo((BTSGetScanProfileInfo)request);
                case BTSCommand.setScanProfile:
                    // The device licence stays in force: this device is never licensed.
                    return new BTSScanProfileDetails { result = BTSResult.DeviceNotLicensed, msg = $"The device {((BTSSetScanProfile)request)?.deviceName} has no licence." };
                case BTSCommand.getProjectInfo:
                    return GetProjectInfo((BTSGetProjectInfo)request);
                case BTSCommand.getTransportInfo:
                    return GetTransportInfo((BTSGetTransportInfo)request);
                case BTSCommand.setTransportLoaded:
                    return SetTransportLoaded((BTSSetTransportLoaded)request);
                case BTSCommand.getOrderInfo:
                    return GetOrderInfo((BTSGetOrderInfo)request);
                case BTSCommand.uploadGoodsIn:
                    return UploadGoodsIn((BTSGoodsIn)request);
                case BTSCommand.getLeasePackageInfo:
                    return GetLeasePackageInfo((BTSGetLeasePackageInfo)request);
                case BTSCommand.getColliInfo:
                    return GetColliInfo((BTSGetColliInfo)request);
                case BTSCommand.getColliTypeInfo:
                    return GetColliTypeInfo((BTSGetColliTypeInfo)request ?? new BTSGetColliTypeInfo());
                case BTSCommand.getPackagingProductInfo:
                    return GetPackagingProductInfo((BTSGetPackagingProductInfo)request ?? new BTSGetPackagingProductInfo());
                case BTSCommand.printWhLabel:
                    return PrintWhLabel((BTSPrint)request);
                case BTSCommand.uploadPicking:
                    return UploadPicking((BTSPicking)request);
                case BTSCommand.getLinks:
                    return GetLinks((BTSGetLinks)request);
                case BTSCommand.getLink:
                    return GetLink((BTSGetLink)request);
                case BTSCommand.getLogo:
                    return GetLogo((BTSGetLogo)request);
                case BTSCommand.getIdFromCode:
                    return GetIdFromCode((BTSGetIdFromCode)request);
                default:
                    return new BTSBase { result = BTSResult.Error, msg = $"The command {command} is not served." };
            }
        }

        BTSScanProfileInfo GetScanProfileInfo(BTSGetScanProfileInfo request)
        {
            return new BTSScanProfileInfo
            {
                profiles = _data.profiles.Select(p =>
                {
                    var logo = request?.includelogo == true ? _data.LogoOf(new BTSItem { id = p.Id, ot = ScannerProfileOt }) : null;
                    return new BTSScanProfile
                    {
                        Id = p.Id, code = p.code, name = p.name, sequence = p.sequence, url = p.url, activeFeatures = p.activeFeatures,
                        profileLogo = logo, profileLogoHash = logo == null ? null : ServerData.Hash(logo),
                    };
                }).ToList()
            };
        }

        /// <summary>Stores an uploaded file (logo or photo) as the item's newest upload.</summary>
        public void StoreUpload(BTSItem item, string fileName, byte[] content)
        {
            lock (_data.Lock)
            {
                var path = Path.Combine(_data.UploadDir, $"{_data.uploads.Count + 1}-{Path.GetFileName(fileName)}");
                File.WriteAllBytes(path, content);
                _data.uploads.Add(new Upload { item = item, fileName = fileName, path = path });
            }
        }
    }
}
