// Part of the server stand-in: goods-in (purchase documents, suppliers, black-box packages).
using System;
using System.Collections.Generic;
using System.Linq;
using BELMEZA.Scan.Communication;

namespace BelmezaServer
{
    public sealed partial class Dispatcher
    {
        /// <summary>objectT.whBlackBoxDetail: the item a black-box package's photo is uploaded for.</summary>
        public const FacProductObjectT BlackBoxDetailOt = (FacProductObjectT)203;
        /// <summary>objectT.AddrCompany: the item type of a supplier's logo.</summary>
        const FacProductObjectT CompanyOt = (FacProductObjectT)43;

        BTSOrderInfo GetOrderInfo(BTSGetOrderInfo request)
        {
            // A supplier id of 0 (all suppliers) does not filter, like NO_ID.
            var documents = _data.documents
                .Where(d => request.orderMasterIds == null || request.orderMasterIds.Contains(d.orderMasterId))
                .Where(d => request.orderCode == null || string.Equals(d.orderCode, request.orderCode, StringComparison.OrdinalIgnoreCase))
                .Where(d => request.projectId == NoId || d.projectId == request.projectId)
                .Where(d => request.supplierCompanyId <= 0 || d.supplierCompanyId == request.supplierCompanyId)
                .ToList();
            return new BTSOrderInfo
            {
                documents = request.getDocuments ? documents.Select(d =>
                {
                    var project = ProjectOf(d.projectId);
                    return new BTSDocument
                    {
                        orderMasterId = d.orderMasterId, orderCode = d.orderCode, orderName = d.orderName, orderStatusName = d.orderStatusName,
                        orderTypeName = d.orderTypeName, orderCategoryName = d.orderCategoryName, projectId = d.projectId,
                        projectCode = project?.projectCode, projectName = project?.projectName, documentDate = d.documentDate,
                        supplierCompanyId = d.supplierCompanyId, refereeName = d.refereeName,
                    };
                }).ToList() : null,
                suppliers = request.getSuppliers || request.getDocuments
                    ? _data.suppliers.Where(s => documents.Any(d => d.supplierCompanyId == s.companyId)).Select(s => new BTSSupplier
                    {
                        companyId = s.companyId, name = s.name, supplierCode = s.supplierCode,
                        logo = request.includeLogo ? _data.LogoOf(new BTSItem { id = s.companyId, ot = CompanyOt }) : null,
                    }).ToList()
                    : null,
            };
        }

        /// <summary>
        /// Creates the black-box packages of the upload; the reply maps each local package id to
        /// its server package id and the id its photo is uploaded for. A package whose code is in
        /// use already is not created and is listed in the upload report (failedFile).
        /// </summary>
        BTSGoodsInResult UploadGoodsIn(BTSGoodsIn request)
        {
            var transport = _data.transports.FirstOrDefault(t => t.transportId == request.transportId);
            var result = new BTSGoodsInResult { leasePackageTransIdList = new Dictionary<int, (int, int)>(), transportPicking = transport?.picking == true };
            var failed = new List<string>();
            foreach (var change in request.changeBlackBoxPackages ?? new List<BTSGoodsIn.BTSChangeBlackBoxPackage>())
            {
                var code = change.AutoCode || string.IsNullOrWhiteSpace(change.Code) ? null : change.Code.Trim();
                if (code != null && _data.leasePackages.Any(lp => string.Equals(lp.code, code, StringComparison.OrdinalIgnoreCase)))
                {
                    failed.Add($"{code}: the package code is already in use, the package was not created.");
                    continue;
                }
                var id = _data.leasePackages.Select(lp => lp.leasePackageId).DefaultIfEmpty(4000).Max() + 1;
                var transId = _data.blackBoxes.Select(bb => bb.transId).DefaultIfEmpty(9000).Max() + 1;
                _data.leasePackages.Add(new BTSLeasePackage
                {
                    leasePackageId = id, code = code ?? $"BB-{id}", name = change.LeasePackageName, isBlackBox = true,
                    projectId = change.ProjectId, transportId = change.TransportId > 0 ? change.TransportId : NoId,
                });
                _data.blackBoxes.Add(new BlackBox
                {
                    leasePackageId = id, transId = transId, code = code ?? $"BB-{id}", name = change.LeasePackageName, supplierPackageCode = change.SupplierPackageCode,
                    wGross = change.WGross, hGross = change.HGross, lGross = change.LGross, volGross = change.VolGross, weightGross = change.WeightGross,
                    stackable = change.Stackable, description = change.LeasePackageDescription, purchaseOrderMasterId = change.PurchaseOrderMasterId,
                });
                if (transport != null)
                    (transport.transportItems ??= new List<BTSTransportItem>()).Add(new BTSTransportItem { code = code ?? $"BB-{id}", name = change.LeasePackageName, leasePackageId = id, isBlackBox = true });
                result.leasePackageTransIdList[change.LeasePackageId] = (id, transId);
            }
            if (failed.Count > 0)
                result.failedFile = Report.Store(_data, "Goods-in upload", failed);
            return result;
        }
    }
}
