/*
 * Lets the user pick a collo for the calling page and hands it back through the shared ModelParam.
 * Init wires a ScannerHandler and reads the caller's ModelParam. Each time the view appears, the
 * colli are reloaded from the local picking database and scanning is enabled; scanning is disabled
 * again when the view disappears. A scanned or typed code goes through evalCode, which prefers a
 * locally loaded collo and otherwise asks the server, checks the project and any foreign
 * transports, and stores the result locally. Each path that yields a collo, including a tap or a
 * newly created collo returned via ReverseInit, ends in returnSelectedCollo, which pops this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BELMEZA.Scan.Casting;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database.Models;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.Pages;
using FreshMvvm;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Essentials;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Interfaces;

namespace BELMEZA.Scan.Picking.PageModels {

    public class ColloSelectPageModel : FreshBasePageModel {

        private IDwUserDialogs _userDialogs;
        private IDwWcf _dwWcf;
        private IPickingDb _pickingDb;
        private ScannerHandler _scannerHandler;

        private Collo _selectedCollo;
        private bool _infoVisible = true;
        private ModelParam _modelParam;
        private const string prefixColloCache = "collo_";

        public DWObservableCollection<Collo> Colli { get; private set; }
        public string EntryBarCodePlaceholder { get; set; } = rscMessages.scanColloCodePlaceholder;

        public ColloSelectPageModel(IDwUserDialogs userDialogs, IDwWcf iDwWcf, IPickingDb pickingDb) {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;
            _pickingDb = pickingDb;
            Colli = new DWObservableCollection<Collo>();
            // Keeps the count text in step with every Clear, Add or AddRange on Colli.
            Colli.CollectionChanged += (_, _) => RaisePropertyChanged(nameof(ColliLoadedText));
        }

        public override void Init(object initData) {
            base.Init(initData);
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
            // Restores the info panel state saved by the InfoVisible setter; defaults to true when
            // nothing is stored.
            InfoVisible = _infoVisible = Preferences.Get("InfoVisibleColloSelect", true, "BELMEZA.scan");
            // Must be a ModelParam, because PageHeader, evalCode and returnSelectedCollo read its
            // members; the as cast yields null for any other type.
            _modelParam = initData as ModelParam;
        }

        /// <summary>
        /// Runs when CreateColloPageModel pops back. A newly created collo is passed straight on to
        /// this page's caller, so both pages close in turn.
        /// </summary>
        public override async void ReverseInit(object returnedData) {
            base.ReverseInit(returnedData);
            if (returnedData is CreateColloPageModel.ModelParam mp) {
                var newColloItem = mp.NewCollo;
                if (newColloItem != null) {
                    await returnSelectedCollo(newColloItem);
                }
            }
        }

        /// <summary>
        /// Colli are reloaded before scanning is enabled, so a scan is matched against the current
        /// list. The list is then scrolled to the previous selection if that selection is valid.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e) {
            await LoadColli();
            _scannerHandler.enableScanner(true);
            base.ViewIsAppearing(sender, e);
            if (SelectedCollo?.Valid ?? false) {
                ((ColloSelectPage)CurrentPage).scrollTo(SelectedCollo);
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e) {
            base.ViewIsDisappearing(sender, e);
            _scannerHandler.enableScanner(false);
        }

        public bool InfoVisible {
            get => _infoVisible;
            set {
                // The preference is written only when the value actually changes, but the
                // notification is raised regardless.
                if (_infoVisible != value) {
                    Preferences.Set("InfoVisibleColloSelect", value, "BELMEZA.scan");
                }
                _infoVisible = value;
                RaisePropertyChanged();
            }
        }

        public string PageHeader => _modelParam.Header;

        private string _colloCode;

        public string ScannerCode {
            get => _colloCode;
            set {
                _colloCode = value;
                RaisePropertyChanged();
            }
        }

        public Collo SelectedCollo {
            get => _selectedCollo;
            set {
                // A null value becomes an empty Collo, so SelectedCollo?.Valid in ViewIsAppearing
                // checks an empty collo rather than null.
                if (value == null) {
                    _selectedCollo = new Collo();
                } else if (value != _selectedCollo) {
                    _selectedCollo = value;
                }
                RaisePropertyChanged();
            }
        }

        public string ColliLoadedText => string.Format(rscMessages.cntColliLoaded, Colli.Count);

        /// <summary>
        /// Writes the choice into the shared ModelParam and pops with it, so the caller receives it
        /// in its ReverseInit.
        /// </summary>
        private async Task returnSelectedCollo(Collo collo) {
            //save collo
            _modelParam.SelectedCollo = collo;
            await CoreMethods.PopPageModel(_modelParam);
        }

        public System.Windows.Input.ICommand ToggleInfoCommand => new Xamarin.Forms.Command(() => {
            InfoVisible = !_infoVisible;
        });

        /// <summary>
        /// Handles a code typed into the entry and confirmed; empty input is ignored.
        /// </summary>
        public IAsyncCommand EntryCodeReturnCommand => new AsyncCommand(async () => {
            if (!string.IsNullOrEmpty(ScannerCode)) {
                await evalCode(ScannerCode);
            }
        });

        public IAsyncCommand<Collo> ColloTappedCommand => new AsyncCommand<Collo>(async (Collo collo) => {
            await returnSelectedCollo(collo);
        });

        /// <summary>
        /// The new ModelParam copies this page's parameters, and the created collo comes back
        /// through ReverseInit.
        /// </summary>
        public IAsyncCommand CreateColloCommand => new AsyncCommand(async () => {
            await CoreMethods.PushPageModel<CreateColloPageModel>(new CreateColloPageModel.ModelParam(_modelParam));
        });

        /// <summary>
        /// Scanner callback. The scanned text is mirrored into the entry, and any exception is
        /// shown as an alert because an async void method cannot pass it to a caller.
        /// </summary>
        private async void ScannedDataCollected(Barcode barcode) {
            try {
                ScannerCode = barcode.Data;
                if (!string.IsNullOrEmpty(barcode.Data)) {
                    await evalCode(barcode.Data);
                }
            } catch (Exception ex) {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
        }

        /// <summary>
        /// Returns true only when a collo was handed back. Matching against the loaded colli
        /// ignores case, e.g. "ab12" finds a collo coded "AB12"; only codes not found locally
        /// trigger a server request.
        /// </summary>
        private async ValueTask<bool> evalCode(string code) {
            if (string.IsNullOrEmpty(code)) {
                return false;
            }
            var uCode = code.ToUpper();
            var collo = Colli.FirstOrDefault(lp => lp.Code?.ToUpper() == uCode);
            if (collo != null) {
                await returnSelectedCollo(collo);
                return true;
            } else {
                try {
                    _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                    var colloInfo = await _dwWcf.AppDataRequest<BTSColliInfo>(BTSCommand.getColliInfo, new BTSGetColliInfo() {
                        colliCode = code,
                        includeLeasePackages = true
                    });
                    var colliInfo = colloInfo?.colli?.FirstOrDefault();
                    if (colliInfo != null) {
                        // A collo belonging to another project is rejected outright.
                        if (colliInfo.projectId != _modelParam.ProjectId) {
                            await _userDialogs.AlertAsync(string.Format(rscMessages.ColloSelectPage_invalidProject, colliInfo.projectCode, colliInfo.projectName), rscMessages.Error);
                            return false;
                        }
                        // Collects the distinct transport ids of the collo's lease packages that
                        // are neither the current transport nor the pick request; e.g. packages on
                        // transports 5, 5 and 7 with TransportId 5 and PickRequestId 9 give [7].
                        var foreignLeaseIds = colloInfo.leasePackages?.Select((lp) => lp.transportId).Distinct().Where((lpId) => lpId != _modelParam.TransportId && lpId != _modelParam.PickRequestId)
                            .toListNull();
                        // When that yields a list, the user is shown the codes and names of those
                        // transports and must confirm before the collo is taken.
                        if (foreignLeaseIds != null) {
                            StringBuilder msg = new StringBuilder(rscMessages.ColloSelectPage_foreignTransports);
                            msg.AppendLine();
                            var foreignTransports = await _dwWcf.AppDataRequest<BTSTransportInfo>(BTSCommand.getTransportInfo, new BTSGetTransportInfo() {
                                transportIds = foreignLeaseIds,
                                includeItems = false
                            });
                            foreignTransports?.transports?.ForEach((tr) => msg.appendLine("{0}-{1}", tr.transportCode, tr.transportName));
                            if (!await _userDialogs.ConfirmAsync(msg.ToString().TrimEnd(), true, rscMessages.Warning, rscMessages.OK, rscMessages.Cancel)) {
                                return false;
                            }
                        }
                        // The server collo is saved locally before being returned, so it is in
                        // Colli on the next reload.
                        var foreignCollo = new Collo(colloInfo.colli.First());
                        await _pickingDb.UpsertItem(foreignCollo);
                        await returnSelectedCollo(foreignCollo);
                        return true;
                    } else {
                        await _userDialogs.AlertAsync(string.Format(rscMessages.ColloSelectPage_unknownColloCode, code), rscMessages.Error);
                    }
                } catch (Exception ex) {
                    await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                } finally {
                    // The finally block runs on every exit from the server path, including the
                    // early returns, so the loading indicator shown above is hidden each time.
                    _userDialogs.HideLoading();
                }
                return false;
            }
        }

        /// <summary>
        /// Replaces the whole list with all locally stored colli; a failing database read leaves
        /// the list empty and is shown as an alert.
        /// </summary>
        private async Task LoadColli() {
            try {
                Colli.Clear();
                Colli.AddRange(await _pickingDb.GetAllItems<Collo>());
            } catch (Exception ex) {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            } finally {
                _userDialogs.HideLoading();
            }
            RaisePropertyChanged(nameof(Colli));
        }

        /// <summary>
        /// Carries the caller's base parameters plus the header for this page and, on return, the
        /// chosen collo.
        /// </summary>
        internal class ModelParam : PickPageModel.ModelParamBase {
            internal string Header;
            internal Collo SelectedCollo;
            internal ModelParam(PickPageModel.ModelParamBase source) : base(source) { }
        }

    }

}
