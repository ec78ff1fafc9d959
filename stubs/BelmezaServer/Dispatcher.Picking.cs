// Part of the server stand-in: picking (lease packages, colli, their types and packaging
// products, labels) and the upload that applies the scanner's change log to the data set.
using System;
using System.Collections.Generic;
using System.Linq;
using BELMEZA.Scan.Communication;

namespace BelmezaServer
{
    public sealed partial class Dispatcher
    {
        BTSLeasePackageInfo GetLeasePackageInfo(BTSGetLeasePackageInfo request)
        {
            var packages = _data.leasePackages
                .Where(lp => request.leasePackageIds == null || request.leasePackageIds.Contains(lp.leasePackageId))
                .Where(lp => request.leasePackageCode == null || string.Equals(lp.code, request.leasePackageCode, StringComparison.OrdinalIgnoreCase))
                .Where(lp => request.projectId == NoId || lp.projectId == request.projectId)
                // Packages of the asked transports; with emptyPackagesIfNoTransportOnly also the empty packages on no transport.
                .Where(lp => request.transportIds == null || request.transportIds.Contains(lp.transportId)
                    || (request.emptyPackagesIfNoTransportOnly && lp.transportId == NoId && (lp.material?.Count ?? 0) == 0))
                .ToList();
            return new BTSLeasePackageInfo
            {
                leasePackages = packages.Select(lp => LeasePackageReply(lp, request.includeMaterial, request.includeProductLogo)).ToList(),
                colli = request.includeColli ? _data.colli.Where(c => packages.Any(lp => lp.colliId == c.colliId)).Select(ColloReply).ToList() : null,
                transports = request.includeTransports ? _data.transports.Where(t => packages.Any(lp => lp.transportId == t.transportId)).Select(t => TransportReply(t, false, false, BTSIncludeLogo.No)).ToList() : null,
            };
        }

        BTSLeasePackage LeasePackageReply(BTSLeasePackage lp, bool includeMaterial, BTSIncludeLogo includeLogo)
        {
            var project = ProjectOf(lp.projectId);
            return new BTSLeasePackage
            {
                leasePackageId = lp.leasePackageId, code = lp.code, name = lp.name, packageLeaseId = lp.packageLeaseId, packageProductId = lp.packageProductId,
                colliId = lp.colliId, transportId = lp.transportId, projectId = lp.projectId, projectCode = project?.projectCode, projectName = project?.projectName,
                cntPackageProduct = lp.material?.Count ?? 0, isBlackBox = lp.isBlackBox, sequence = lp.sequence,
                material = includeMaterial ? lp.material?.Select(m => MaterialReply(m, lp.leasePackageId, includeLogo)).ToList() : null,
            };
        }

        BTSColliInfo GetColliInfo(BTSGetColliInfo request)
        {
            var colli = _data.colli
                .Where(c => request.colliIds == null || request.colliIds.Contains(c.colliId))
                .Where(c => request.colliCode == null || string.Equals(c.code, request.colliCode, StringComparison.OrdinalIgnoreCase))
                .Where(c => request.projectId == NoId || c.projectId == request.projectId)
                .Where(c => request.transportIds == null || request.transportIds.Contains(c.transportId))
                .ToList();
            return new BTSColliInfo
            {
                colli = colli.Select(ColloReply).ToList(),
                leasePackages = request.includeLeasePackages ? _data.leasePackages.Where(lp => colli.Any(c => c.colliId == lp.colliId)).Select(lp => LeasePackageReply(lp, false, BTSIncludeLogo.No)).ToList() : null,
                transports = request.includeTransports ? _data.transports.Where(t => colli.Any(c => c.transportId == t.transportId)).Select(t => TransportReply(t, false, false, BTSIncludeLogo.No)).ToList() : null,
            };
        }

        BTSColli ColloReply(BTSColli c)
        {
            var project = ProjectOf(c.projectId);
            return new BTSColli
            {
                colliId = c.colliId, code = c.code, name = c.name, transportId = c.transportId, projectId = c.projectId,
                projectCode = project?.projectCode, projectName = project?.projectName, cntPackage = _data.leasePackages.Count(lp => lp.colliId == c.colliId),
                wInside = c.wInside, hInside = c.hInside, lInside = c.lInside, wOutside = c.wOutside, hOutside = c.hOutside, lOutside = c.lOutside, sequence = c.sequence,
            };
        }

        BTSColliTypeInfo GetColliTypeInfo(BTSGetColliTypeInfo request)
        {
            return new BTSColliTypeInfo
            {
                colliTypes = _data.colliTypes.Where(ct => request.ColloTypeId == NoId || ct.colliTypeId == request.ColloTypeId).Select(ct =>
                {
                    var (logo, hash, item) = ProductLogo(ct.productId, request.includeProductLogo);
                    return new BTSColliType
                    {
                        colliTypeId = ct.colliTypeId, colliTypeCode = ct.colliTypeCode, colliTypeName = ct.colliTypeName, colliTypeDescription = ct.colliTypeDescription,
                        productId = ct.productId, productCode = ct.productCode, productName = ct.productName, productLogo = logo, productLogoHash = hash, productLogoItem = item,
                        wInside = ct.wInside, hInside = ct.hInside, lInside = ct.lInside, wOutside = ct.wOutside, hOutside = ct.hOutside, lOutside = ct.lOutside, sequence = ct.sequence,
                    };
                }).ToList()
            };
        }

        /// <summary>The common packaging products (project -1) and those of the asked project.</summary>
        BTSPackagingProductInfo GetPackagingProductInfo(BTSGetPackagingProductInfo request)
        {
            return new BTSPackagingProductInfo
            {
                packagingProducts = _data.packagingProducts.Where(pp => pp.projectId == NoId || pp.projectId == request.projectId).Select(pp =>
                {
                    var (logo, hash, item) = ProductLogo(pp.productId, request.includelogo);
                    return new BTSPackagingProduct
                    {
                        productId = pp.productId, productCode = pp.productCode, productName = pp.productName, productDescription = pp.productDescription,
                        productLogo = logo, productLogoHash = hash, productLogoItem = item, projectId = pp.projectId,
                        wGross = pp.wGross, hGross = pp.hGross, lGross = pp.lGross, statusName = pp.statusName, typeName = pp.typeName, groupName = pp.groupName,
                        sequence = pp.sequence, storeSequence = pp.storeSequence, storeLocation = pp.storeLocation,
                    };
                }).ToList()
            };
        }

        (byte[] logo, string hash, BTSItem item) ProductLogo(int productId, BTSIncludeLogo includeLogo)
        {
            var item = new BTSItem { id = productId, ot = ProductOt };
            var logo = includeLogo == BTSIncludeLogo.No ? null : _data.LogoOf(item);
            return logo == null ? (null, null, BTSItem.Empty) : (includeLogo == BTSIncludeLogo.Logo ? logo : null, ServerData.Hash(logo), item);
        }

        BTSBase PrintWhLabel(BTSPrint request)
        {
            var code = request.item.ot == FacProductObjectT.WhColli ? _data.colli.FirstOrDefault(c => c.colliId == request.item.id)?.code
                : request.item.ot == FacProductObjectT.WhLeasePackage ? _data.leasePackages.FirstOrDefault(lp => lp.leasePackageId == request.item.id)?.code
                : null;
            if (code == null)
                return new BTSBase { result = BTSResult.ObjectLookupFailed, msg = $"Nothing to print for {request.item.ot} {request.item.id}" };
            _data.factory.printed.Add(code);
            return new BTSBase();
        }

        /// <summary>
        /// Applies the change log in its order: new colli and packages get server ids and codes,
        /// packages are assigned, material counts move between transports and packages. A move of
        /// more than is left is cut to what is left and listed in the upload report (failedFile).
        /// </summary>
        BTSPickingResult UploadPicking(BTSPicking request)
        {
            var warnings = new List<string>();
            var colloIds = new Dictionary<int, int>();
            var packageIds = new Dictionary<int, int>();
            int Collo(int id) => colloIds.TryGetValue(id, out var serverId) ? serverId : id;
            int Package(int id) => packageIds.TryGetValue(id, out var serverId) ? serverId : id;
            string CodeOf(string code, bool auto, string prefix, int id, IEnumerable<string> used)
            {
                if (auto || string.IsNullOrWhiteSpace(code))
                    return $"{prefix}-{id}";
                if (used.Any(u => string.Equals(u, code.Trim(), StringComparison.OrdinalIgnoreCase)))
                    throw new InvalidOperationException($"The code {code} is already in use.");
                return code.Trim();
            }

            foreach (var log in request.changeLogs ?? new List<BTSChangeLog>())
            {
                switch (log.ChangeType)
                {
                    case BTSChangeLog.BTSChangeT.CreateCollo:
                        foreach (var change in (request.changeCollos ?? new List<BTSPicking.BTSChangeCollo>()).Where(c => c.ChangeLogId == log.Id))
                        {
                            var id = _data.colli.Select(c => c.colliId).DefaultIfEmpty(3000).Max() + 1;
                            var type = _data.colliTypes.FirstOrDefault(ct => ct.colliTypeId == change.ColloTypeId);
                            _data.colli.Add(new BTSColli
                            {
                                colliId = id, code = CodeOf(change.Code, change.AutoCode, "C", id, _data.colli.Select(c => c.code)), name = change.ColloName ?? type?.colliTypeName,
                                projectId = request.projectId, sequence = _data.colli.Count + 1,
                                wInside = type?.wInside ?? change.WInside, hInside = type?.hInside ?? change.HInside, lInside = type?.lInside ?? change.LInside,
                                wOutside = type?.wOutside ?? change.WOutside, hOutside = type?.hOutside ?? change.HOutside, lOutside = type?.lOutside ?? change.LOutside,
                            });
                            colloIds[change.ColloId] = id;
                        }
                        break;
                    case BTSChangeLog.BTSChangeT.CreateLeasePackage:
                    case BTSChangeLog.BTSChangeT.AssignLeasePackage:
                        foreach (var change in (request.changeLeasePackages ?? new List<BTSPicking.BTSChangeLeasePackage>()).Where(c => c.ChangeLogId == log.Id))
                        {
                            var package = _data.leasePackages.FirstOrDefault(lp => lp.leasePackageId == Package(change.LeasePackageId));
                            if (log.ChangeType == BTSChangeLog.BTSChangeT.CreateLeasePackage)
                            {
                                var id = _data.leasePackages.Select(lp => lp.leasePackageId).DefaultIfEmpty(4000).Max() + 1;
                                package = new BTSLeasePackage
                                {
                                    leasePackageId = id, code = CodeOf(change.Code, change.AutoCode, "LP", id, _data.leasePackages.Select(lp => lp.code)),
                                    name = change.LeasePackageName, packageProductId = change.PackageProductId, projectId = request.projectId, sequence = _data.leasePackages.Count + 1,
                                };
                                _data.leasePackages.Add(package);
                                packageIds[change.LeasePackageId] = id;
                            }
                            if (package == null)
                                throw new InvalidOperationException($"Unknown package {change.LeasePackageId}");
                            package.transportId = change.TransportId > 0 ? change.TransportId : NoId;
                            package.colliId = change.ColloId != 0 ? Collo(change.ColloId) : NoId;
                            var collo = _data.colli.FirstOrDefault(c => c.colliId == package.colliId);
                            if (collo != null && package.transportId != NoId)
                                collo.transportId = package.transportId;
                        }
                        break;
                    case BTSChangeLog.BTSChangeT.Pack:
                        foreach (var change in (request.changeMaterials ?? new List<BTSPicking.BTSChangeMaterial>()).Where(c => c.ChangeLogId == log.Id))
                            MoveMaterial(change, Package, warnings);
                        break;
                }
            }

            var notPicking = TransportNotPicking.None;
            if (request.pickRequestId > 0 && _data.transports.FirstOrDefault(t => t.transportId == request.pickRequestId)?.picking != true)
                notPicking |= TransportNotPicking.PickRequest;
            if (request.transportId > 0 && _data.transports.FirstOrDefault(t => t.transportId == request.transportId)?.picking != true)
                notPicking |= TransportNotPicking.Transport;
            var newCollo = request.colloId < 0 && colloIds.TryGetValue(request.colloId, out var newColloId) ? _data.colli.Single(c => c.colliId == newColloId) : null;
            var newPackage = request.leasePackageId < 0 && packageIds.TryGetValue(request.leasePackageId, out var newPackageId) ? _data.leasePackages.Single(lp => lp.leasePackageId == newPackageId) : null;
            return new BTSPickingResult
            {
                colliTransIdList = colloIds, leasePackageTransIdList = packageIds, transportNotPicking = notPicking,
                NewColloId = newCollo?.colliId ?? 0, NewColloCode = newCollo?.code,
                NewLeasePackageId = newPackage?.leasePackageId ?? 0, NewLeasePackageCode = newPackage?.code,
                failedFile = warnings.Count > 0 ? Report.Store(_data, "Picking upload", warnings) : null,
            };
        }

        List<BTSMaterial> MaterialOf(BTSItem parent, Func<int, int> package)
        {
            if (parent.ot == FacProductObjectT.WhTransport)
            {
                var transport = _data.transports.FirstOrDefault(t => t.transportId == parent.id) ?? throw new InvalidOperationException($"Unknown transport {parent.id}");
                return transport.material ??= new List<BTSMaterial>();
            }
            var leasePackage = _data.leasePackages.FirstOrDefault(lp => lp.leasePackageId == package(parent.id)) ?? throw new InvalidOperationException($"Unknown package {parent.id}");
            return leasePackage.material ??= new List<BTSMaterial>();
        }

        /// <summary>Moves Cnt of a material from its source parent to the target parent.</summary>
        void MoveMaterial(BTSPicking.BTSChangeMaterial change, Func<int, int> package, List<string> warnings)
        {
            var source = MaterialOf(change.SourceParent, package);
            var from = source.FirstOrDefault(m => m.Id == change.SourceId);
            if (from == null)
            {
                warnings.Add($"Material {change.SourceId} is no longer there; {change.Cnt} were not moved.");
                return;
            }
            var cnt = Math.Min(change.Cnt, from.cnt);
            if (cnt < change.Cnt)
                warnings.Add($"{from.productCode} {from.productName}: only {cnt} of {change.Cnt} {from.unitName} were left to move.");
            from.cnt -= cnt;
            if (from.cnt <= 0)
                source.Remove(from);
            var target = MaterialOf(change.TargetParent, package);
            var to = target.FirstOrDefault(m => m.Id == change.TargetId) ?? target.FirstOrDefault(m => m.productId == from.productId && m.leaseId == change.LeaseId);
            if (to == null)
            {
                var id = _data.transports.Where(t => t.material != null).SelectMany(t => t.material)
                    .Concat(_data.leasePackages.Where(lp => lp.material != null).SelectMany(lp => lp.material))
                    .Select(m => m.Id).DefaultIfEmpty(5000).Max() + 1;
                to = new BTSMaterial
                {
                    Id = id, leaseId = change.LeaseId, productId = from.productId, productCode = from.productCode, productName = from.productName,
                    unitName = from.unitName, description = from.description, sequence = from.sequence, storeSequence = from.storeSequence, storeLocation = from.storeLocation,
                };
                target.Add(to);
            }
            to.cnt += cnt;
        }
    }
}
