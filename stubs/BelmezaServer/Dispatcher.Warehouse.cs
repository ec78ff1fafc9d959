// Part of the server stand-in: the warehouse commands (projects, transports and their items,
// code lookup) answered from the data set.
using System;
using System.Collections.Generic;
using System.Linq;
using BELMEZA.Scan.Communication;

namespace BelmezaServer
{
    public sealed partial class Dispatcher
    {
        const int NoId = cBtCommunication.NO_ID;
        /// <summary>objectT.WhProduct: the item type of a product's logo.</summary>
        const FacProductObjectT ProductOt = FacProductObjectT.WhProduct;

        BTSProject ProjectOf(int projectId) => _data.projects.FirstOrDefault(p => p.projectId == projectId);

        BTSProjectInfo GetProjectInfo(BTSGetProjectInfo request)
        {
            var projects = _data.projects
                .Where(p => request.projectIds == null || request.projectIds.Contains(p.projectId))
                .Where(p => request.projectCode == null || string.Equals(p.projectCode, request.projectCode, StringComparison.OrdinalIgnoreCase))
                .Where(p => !request.outgoingTransportOnly || _data.transports.Any(t => t.projectId == p.projectId && t.outgoing))
                .Where(p => Overlaps(p.dtPick, request.dtPickStart) && Overlaps(p.dtRuntime, request.dtProjectRuntime))
                .ToList();
            return new BTSProjectInfo
            {
                cntProjects = projects.Count > request.maxProjects ? projects.Count : 0,
                projects = projects.Take(request.maxProjects).Select(p => new BTSProject
                {
                    projectId = p.projectId, projectCode = p.projectCode, projectName = p.projectName,
                    projectStatusName = p.projectStatusName, projectTypeName = p.projectTypeName, dtPick = p.dtPick, dtRuntime = p.dtRuntime,
                    cntTransport = _data.transports.Count(t => t.projectId == p.projectId),
                    cntColli = _data.colli.Count(c => c.projectId == p.projectId),
                    cntPackage = _data.leasePackages.Count(lp => lp.projectId == p.projectId),
                    logo = request.includeLogo ? _data.LogoOf(new BTSItem { id = p.projectId, ot = FacProductObjectT.Project }) : null,
                }).ToList()
            };
        }

        /// <summary>A missing range on either side does not filter.</summary>
        static bool Overlaps(BTSDateRange? range, BTSDateRange? filter)
            => range == null || filter == null || (range.Value.dtStart <= filter.Value.dtEnd && filter.Value.dtStart <= range.Value.dtEnd);

        BTSTransportInfo GetTransportInfo(BTSGetTransportInfo request)
        {
            var transports = _data.transports
                .Where(t => request.transportIds == null || request.transportIds.Contains(t.transportId))
                .Where(t => request.transportCode == null || string.Equals(t.transportCode, request.transportCode, StringComparison.OrdinalIgnoreCase))
                .Where(t => request.projectId == NoId || t.projectId == request.projectId)
                .Where(t => request.transportIds != null || request.transportCode != null || request.outgoing == BTSTristate.DontCare || t.outgoing == (request.outgoing == BTSTristate.Yes));
            return new BTSTransportInfo { transports = transports.Select(t => TransportReply(t, request.includeItems, request.includeMaterial, request.includeProductLogo)).ToList() };
        }

        BTSTransport TransportReply(BTSTransport t, bool includeItems, bool includeMaterial, BTSIncludeLogo includeLogo)
        {
            var project = ProjectOf(t.projectId);
            return new BTSTransport
            {
                transportId = t.transportId, transportCode = t.transportCode, transportName = t.transportName,
                projectId = t.projectId, projectCode = project?.projectCode, projectName = project?.projectName,
                placeUnload = t.placeUnload, dtLoad = t.dtLoad, dtPick = t.dtPick, outgoing = t.outgoing, picking = t.picking,
                cntColli = _data.colli.Count(c => c.transportId == t.transportId),
                cntPackage = _data.leasePackages.Count(lp => lp.transportId == t.transportId),
                cntTransportProduct = t.material?.Count ?? 0,
                transportItems = includeItems ? (t.transportItems ?? new List<BTSTransportItem>()).Select(Copy).ToList() : null,
                material = includeMaterial ? t.material?.Select(m => MaterialReply(m, t.transportId, includeLogo)).ToList() : null,
            };
        }

        static BTSTransportItem Copy(BTSTransportItem item) => new BTSTransportItem
        {
            code = item.code, name = item.name, isLoaded = item.isLoaded, colloId = item.colloId, leasePackageId = item.leasePackageId, isBlackBox = item.isBlackBox,
        };

        BTSMaterial MaterialReply(BTSMaterial m, int parentId, BTSIncludeLogo includeLogo)
        {
            var item = new BTSItem { id = m.productId, ot = ProductOt };
            var logo = includeLogo == BTSIncludeLogo.No ? null : _data.LogoOf(item);
            return new BTSMaterial
            {
                Id = m.Id, parentId = parentId, leaseId = m.leaseId, cnt = m.cnt, cntLoaded = m.cntLoaded,
                productId = m.productId, productCode = m.productCode, productName = m.productName, unitName = m.unitName,
                description = m.description, sequence = m.sequence, storeSequence = m.storeSequence, storeLocation = m.storeLocation,
                productLogo = includeLogo == BTSIncludeLogo.Logo ? logo : null,
                productLogoHash = logo == null ? null : ServerData.Hash(logo),
                productLogoItem = logo == null ? BTSItem.Empty : item,
            };
        }

        /// <summary>Records the loaded state of the items the scanner sends.</summary>
        BTSBase SetTransportLoaded(BTSSetTransportLoaded request)
        {
            var transport = _data.transports.FirstOrDefault(t => t.transportId == request.transportId)
                ?? _data.transports.FirstOrDefault(t => t.transportCode == request.transportCode);
            if (transport == null)
                return new BTSBase { result = BTSResult.Error, msg = $"Unknown transport {request.transportCode}" };
            foreach (var sent in request.transportItems ?? new List<BTSTransportItem>())
            {
                var item = (transport.transportItems ?? new List<BTSTransportItem>()).FirstOrDefault(ti =>
                    sent.colloId != NoId ? ti.colloId == sent.colloId : sent.leasePackageId != NoId ? ti.leasePackageId == sent.leasePackageId : ti.code == sent.code);
                if (item != null)
                    item.isLoaded = sent.isLoaded;
            }
            return new BTSBase();
        }

        /// <summary>The object a scanned code names: project, transport, collo, lease package or purchase document.</summary>
        BTSIdOtCode GetIdFromCode(BTSGetIdFromCode request)
        {
            bool Is(string code) => string.Equals(code, request.code?.Trim(), StringComparison.OrdinalIgnoreCase);
            var found = _data.projects.Where(p => Is(p.projectCode)).Select(p => (p.projectId, FacProductObjectT.Project))
                .Concat(_data.transports.Where(t => Is(t.transportCode)).Select(t => (t.transportId, FacProductObjectT.WhTransport)))
                .Concat(_data.colli.Where(c => Is(c.code)).Select(c => (c.colliId, FacProductObjectT.WhColli)))
                .Concat(_data.leasePackages.Where(lp => Is(lp.code)).Select(lp => (lp.leasePackageId, FacProductObjectT.WhLeasePackage)))
                .Concat(_data.documents.Where(d => Is(d.orderCode)).Select(d => (d.orderMasterId, FacProductObjectT.PurchaseMaster)))
                .Select(f => ((int id, FacProductObjectT ot)?)f)
                .FirstOrDefault();
            if (found == null)
                return new BTSIdOtCode { scannerCode = request.code, result = BTSResult.ObjectLookupFailed, msg = $"Unknown code {request.code}" };
            return new BTSIdOtCode { scannerCode = request.code, id = found.Value.id, ot = found.Value.ot };
        }
    }
}
