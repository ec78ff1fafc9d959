/*
 * Builds a read-only list of pending picking changes for display. Init creates the Changes
 * collection and runs fillChanges, which loads the change data from the picking database, caches
 * the most recent Transport and PickRequest, and sends each change log by its type to one of four
 * builders. Each builder formats an Info text from lookups on the database connection and appends
 * one ChangeDisplay to Changes. transportCode reads the cached transport and pick request, so they
 * must be loaded before any builder runs. The count text is refreshed once, after the whole list
 * is built.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BELMEZA.Scan.Casting;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database.Models;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Picking.Models;
using FreshMvvm;
using Xamarin.CommunityToolkit.ObjectModel;

namespace BELMEZA.Scan.Picking.PageModels {
    public class ChangeLogPageModel : FreshBasePageModel {

        private IDwUserDialogs _userDialogs;
        private IPickingDb _pickingDb;
        private ChangeDisplay _selectedChange;
        /// <summary>
        /// The most recent transport and pick request, cached by fillChanges so transportCode can
        /// resolve codes without further queries; either may be null.
        /// </summary>
        private Transport _transport;
        private PickRequest _pickRequest;

        /// <summary>
        /// Created in Init rather than in the constructor, so it is null until Init runs;
        /// ChangesLoadedText reads its Count.
        /// </summary>
        public DWObservableCollection<ChangeDisplay> Changes { get; private set; }

        public ChangeLogPageModel(IDwUserDialogs userDialogs, IPickingDb pickingDb) {
            _userDialogs = userDialogs;
            _pickingDb = pickingDb;
        }

        public override async void Init(object initData) {
            base.Init(initData);
            Changes = new DWObservableCollection<ChangeDisplay>();
            // Init is async void, so it returns to its caller at the first await and the list
            // fills in after the page model has been set up.
            await fillChanges();
        }

        /// <summary>
        /// Recomputed on each read, but its change notification is raised only at the end of
        /// fillChanges, not on each Add.
        /// </summary>
        public string ChangesLoadedText => string.Format(rscMessages.cntChangesLoaded, Changes.Count);

        public ChangeDisplay SelectedChange {
            get => _selectedChange;
            set {
                // A null selection is replaced by an empty ChangeDisplay, so SelectedChange is
                // never null once it has been set; the notification is raised even when the same
                // item is set again.
                if (value == null) {
                    _selectedChange = new ChangeDisplay();
                } else if (value != _selectedChange) {
                    _selectedChange = value;
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A new command instance is created on every read of this property.
        /// </summary>
        public IAsyncCommand<ChangeDisplay> ChangeTappedCommand => new AsyncCommand<ChangeDisplay>(async (change) => {
            await _userDialogs.AlertAsync("tapped");
        });

        private async Task fillChanges() {
            BTSPicking btsChanges = await _pickingDb.CreateBTSData(0, 0, 0, 0, 0);
            // When changeLogs is null, nothing is added and ChangesLoadedText is not re-raised.
            if (btsChanges.changeLogs != null) {
                // Loaded once before the loop because transportCode compares ids against these two
                // items.
                _transport = await _pickingDb.GetRecentItem<Transport>(ItemTypeT.Transport);
                _pickRequest = await _pickingDb.GetRecentItem<PickRequest>(ItemTypeT.PickRequest);
                foreach (var changeLog in btsChanges.changeLogs) {
                    // Each change log is matched to its detail record by ChangeLogId. First throws
                    // InvalidOperationException when no detail row matches, which ends
                    // fillChanges. Create and assign both read changeLeasePackages, and change
                    // types not listed here are skipped.
                    switch (changeLog.ChangeType) {
                    case BTSChangeLog.BTSChangeT.CreateCollo:
                        await addColloChange(btsChanges.changeCollos.First((cc) => cc.ChangeLogId == changeLog.Id));
                        break;
                    case BTSChangeLog.BTSChangeT.CreateLeasePackage:
                        await addCreateLeasePackageChange(btsChanges.changeLeasePackages.First((clp) => clp.ChangeLogId == changeLog.Id));
                        break;
                    case BTSChangeLog.BTSChangeT.AssignLeasePackage:
                        await addAssignLeasePackageChange(btsChanges.changeLeasePackages.First((clp) => clp.ChangeLogId == changeLog.Id));
                        break;
                    case BTSChangeLog.BTSChangeT.Pack:
                        await addPackChange(btsChanges.changeMaterials.First((clp) => clp.ChangeLogId == changeLog.Id));
                        break;
                    }
                }
                RaisePropertyChanged(nameof(ChangesLoadedText));
            }
        }

        /// <summary>
        /// Info gets the collo name when present and a collo type line. The type is looked up by id
        /// and falls back to the numeric id when no row is found, e.g. ColloTypeId 3 with no
        /// ColloType row gives "Collotyp: 3"; a zero id is shown as "--".
        /// </summary>
        private async Task addColloChange(BTSPicking.BTSChangeCollo bTSChangeCollo) {
            StringBuilder info = new StringBuilder();
            if (bTSChangeCollo.ColloName != null) {
                info.AppendLine(bTSChangeCollo.ColloName);
            }
            if (bTSChangeCollo.ColloTypeId != 0) {
                var colloType = await _pickingDb.conn.FindAsync<ColloType>(ct => ct.Id == bTSChangeCollo.ColloTypeId);
                info.appendLine("Collotyp: {0}", colloType?.ColloTypeName ?? bTSChangeCollo.ColloTypeId.ToString());
            } else {
                info.AppendLine("Collotyp: --");
            }
            Changes.Add(new ChangeDisplay() {
                Id = bTSChangeCollo.ChangeLogId,
                sChangeType = $"Neuer Collo [{bTSChangeCollo.ColloId}]",
                Code = bTSChangeCollo.Code,
                Info = info.ToString()
            });
        }

        /// <summary>
        /// Shows the packaging product's code and name when the id resolves, otherwise the raw id;
        /// a zero PackageProductId adds no product line at all.
        /// </summary>
        private async Task addCreateLeasePackageChange(BTSPicking.BTSChangeLeasePackage bTSChangeLeasePackage) {
            StringBuilder info = new StringBuilder();
            if (bTSChangeLeasePackage.LeasePackageName != null) {
                info.AppendLine(bTSChangeLeasePackage.LeasePackageName);
            }
            if (bTSChangeLeasePackage.PackageProductId != 0) {
                var pp = await _pickingDb.conn.FindAsync<PackagingProduct>(ct => ct.Id == bTSChangeLeasePackage.PackageProductId);
                if (pp != null) {
                    info.appendLine("{0} {1}", pp.ProductCode, pp.ProductName);
                } else {
                    info.appendLine("PackageProductId: {0}", bTSChangeLeasePackage.PackageProductId);
                }
            }
            Changes.Add(new ChangeDisplay() {
                Id = bTSChangeLeasePackage.ChangeLogId,
                sChangeType = $"Neues Packstück [{bTSChangeLeasePackage.LeasePackageId}]",
                Code = bTSChangeLeasePackage.Code,
                Info = info.ToString()
            });
        }

        /// <summary>
        /// Lists the target collo and transport, each only when its id is non-zero. A collo that is
        /// not found still prints its id in brackets, with an empty code.
        /// </summary>
        private async Task addAssignLeasePackageChange(BTSPicking.BTSChangeLeasePackage bTSChangeLeasePackage) {
            StringBuilder info = new StringBuilder();
            if (bTSChangeLeasePackage.LeasePackageName != null) {
                info.AppendLine(bTSChangeLeasePackage.LeasePackageName);
            }
            if (bTSChangeLeasePackage.ColloId != 0) {
                var collo = await _pickingDb.conn.FindAsync<Collo>(c => c.Id == bTSChangeLeasePackage.ColloId);
                info.appendLine("Collo {0} [{1}]", collo?.Code, bTSChangeLeasePackage.ColloId);
            }
            if (bTSChangeLeasePackage.TransportId != 0) {
                var transport = await _pickingDb.conn.FindAsync<Transport>(tr => tr.Id == bTSChangeLeasePackage.TransportId);
                // The text comes from transportCode, which resolves a code only against the cached
                // transport and pick request.
                info.appendLine("Transport {0}", transportCode(bTSChangeLeasePackage.TransportId));
            }
            Changes.Add(new ChangeDisplay() {
                Id = bTSChangeLeasePackage.ChangeLogId,
                sChangeType = "Packstück zuweisen",
                Code = bTSChangeLeasePackage.Code,
                Info = info.ToString()
            });
        }

        /// <summary>
        /// Returns "code [id]" when the id equals the cached transport's or pick request's id,
        /// using rscMessages.MissingCode for a null code, and only "[id]" otherwise; e.g. id 42
        /// matching neither cached item gives "[42]". A null cached item never matches. PickRequest
        /// is assignable to a Transport variable here.
        /// </summary>
        private string transportCode(int transportId) {
            Transport transport = null;
            if (transportId == _transport?.Id) {
                transport = _transport;
            } else if (transportId == _pickRequest?.Id) {
                transport = _pickRequest;
            }
            return transport != null ? $"{transport.Code ?? rscMessages.MissingCode} [{transportId}]" : $"[{transportId}]";
        }

        /// <summary>
        /// Info lists the quantity, then the source and target. A parent whose type is not
        /// WhTransport is treated as a lease package and shown by its code, falling back to its id.
        /// </summary>
        private async Task addPackChange(BTSPicking.BTSChangeMaterial bTSChangeMaterial) {
            StringBuilder info = new StringBuilder();
            info.appendLine("Menge: {0}", bTSChangeMaterial.Cnt);
            if (bTSChangeMaterial.SourceParent.ot != FacProductObjectT.WhTransport) {
                var lp = await _pickingDb.conn.FindAsync<LeasePackage>(lp => lp.Id == bTSChangeMaterial.SourceParent.id);
                info.appendLine("Von Packstück {0} [{1}]", lp?.Code ?? bTSChangeMaterial.SourceParent.id.ToString(), bTSChangeMaterial.SourceParent.id);
            } else {
                info.appendLine("Von Transport {0}", transportCode(bTSChangeMaterial.SourceParent.id));
            }
            if (bTSChangeMaterial.TargetParent.ot != FacProductObjectT.WhTransport) {
                var lp = await _pickingDb.conn.FindAsync<LeasePackage>(lp => lp.Id == bTSChangeMaterial.TargetParent.id);
                info.appendLine("An Packstück {0} [{1}]", lp?.Code ?? bTSChangeMaterial.TargetParent.id.ToString(), bTSChangeMaterial.TargetParent.id);
            } else {
                info.appendLine("An Transport {0}", transportCode(bTSChangeMaterial.TargetParent.id));
            }
            // The product is first looked up by the target product id, with the table chosen by the
            // target type.
            Material material = null;
            if (bTSChangeMaterial.TargetParent.ot == FacProductObjectT.WhTransport) {
                material = await _pickingDb.conn.FindAsync<TransportProduct>(tp => tp.Id == bTSChangeMaterial.TargetId);
            } else {
                material = await _pickingDb.conn.FindAsync<PackageProduct>(pp => pp.Id == bTSChangeMaterial.TargetId);
            }
            // Fallback when the id lookup finds nothing: the LeaseId is tried in TransportProduct
            // first, then in PackageProduct.
            if (material == null) {
                //find product by leaseid
                Material tp = await _pickingDb.conn.FindAsync<TransportProduct>(tp => tp.LeaseId == bTSChangeMaterial.LeaseId);
                if (tp == null) {
                    tp = await _pickingDb.conn.FindAsync<PackageProduct>(pp => pp.LeaseId == bTSChangeMaterial.LeaseId);
                }
                material = tp;
            }
            // Code joins product code and name and trims the result, so a missing part leaves no
            // stray space; when no product is found it shows the LeaseId instead.
            Changes.Add(new ChangeDisplay() {
                Id = bTSChangeMaterial.ChangeLogId,
                sChangeType = "Material zuweisen",
                Code = material != null ? (material.ProductCode + " " + material.ProductName).Trim() : $"LeaseId: {bTSChangeMaterial.LeaseId}",
                Info = info.ToString()
            });
        }

    }

}
