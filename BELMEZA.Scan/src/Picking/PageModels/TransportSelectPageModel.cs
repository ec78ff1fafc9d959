/*
 * Loads the transports of one project from the server, keeps those whose pick date overlaps a
 * locally stored date range, and lets the user pick one by tapping it, typing its code or scanning
 * it. Init must run first, because it sets the ModelParam that supplies the project id, both role
 * ids, the page header and colour, and that also carries the result back. Every path to a choice
 * goes through the conflict check and then returnSelectedTransport. Filter changes queue reloads
 * behind the load started when the page appears, through the shared _loadTransports task.
 */
using Acr.UserDialogs;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Models;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELMEZA.Scan.Picking.Models;
using System.Linq;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Windows.Input;
using BELMEZA.Scan.Picking.Pages;

namespace BELMEZA.Scan.Picking.PageModels
{

    /// <summary>
    /// Lets staff choose a transport of the current project, warns when it clashes with the other
    /// side of the pick (transport versus pick request), and returns the result inside the
    /// ModelParam it was given.
    /// </summary>
    public class TransportSelectPageModel : FreshBasePageModel
    {
        private IDwUserDialogs _userDialogs;
        private IDwWcf _dwWcf;
        private ScannerHandler _scannerHandler;
        public DWObservableCollection<Transport> Transports { get; private set; }
        /// <summary>
        /// Kept on the device and applied in LoadTransports after the fetch; the server request
        /// itself carries no pick date.
        /// </summary>
        private sDateRange _dtPickFilter = sDateRange.Empty;
        private Transport _selectedTransport;
        /// <summary>
        /// Null until Init runs, and also null if the caller passed anything other than a
        /// ModelParam.
        /// </summary>
        private ModelParam _modelParam;
        public string EntryBarCodePlaceholder { get; set; } = rscMessages.scanTransportCodePlaceholder;
        private bool _infoVisible = true;
        private string _transportCode;
        /// <summary>
        /// Holds the last queued load and starts out completed, so the first reload chained onto it
        /// can run at once.
        /// </summary>
        private Task _loadTransports = Task.CompletedTask;

        /// <summary>
        /// The InfoVisible line assigns the field first, so the setter sees no change, writes no
        /// preference and only raises the event.
        /// </summary>
        public TransportSelectPageModel(IDwUserDialogs userDialogs, IDwWcf iDwWcf)
        {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;
            // Read in the constructor here, not in Init as on the project page.
            InfoVisible = _infoVisible = Preferences.Get("InfoVisibleTransportSelect", true, "BELMEZA.scan");
            Transports = new DWObservableCollection<Transport>(false);
            Transports.CollectionChanged += (s, e) => RaisePropertyChanged("TransportsLoadedText");
        }

        /// <summary>
        /// Builds the scanner handler here, so the appearing and disappearing handlers depend on
        /// Init having run.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
            // A ModelParam is required; anything else leaves null and later use of header, ids or
            // the returned result throws.
            _modelParam = initData as ModelParam;
            // Uses its own preference key, so this page and the project page keep separate date
            // ranges.
            _dtPickFilter.deSerializeRelativeRange(Preferences.Get("TransportSelectFilterPickDate", "-7|31", "BELMEZA.scan"));
        }

        /// <summary>
        /// LoadTransports catches its own exceptions, so this async void handler does not fail from
        /// the load.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            // Storing the task lets date changes made while this load runs wait for it.
            await (_loadTransports = LoadTransports());
            _scannerHandler.enableScanner(true);
            base.ViewIsAppearing(sender, e);
            if (SelectedTransport?.Valid ?? false)
                ((TransportSelectPage)CurrentPage).scrollTo(SelectedTransport);
        }

        /// <summary>
        /// Turning the scanner off here stops scans from reaching this page while it is hidden.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            _scannerHandler.enableScanner(false);
        }

        #region properties
        public bool InfoVisible
        {
            get => _infoVisible;
            set
            {
                // Passing the same value still raises the event but skips the preference write.
                if (_infoVisible != value)
                    Preferences.Set("InfoVisibleTransportSelect", value, "BELMEZA.scan");
                _infoVisible = value;
                RaisePropertyChanged(nameof(InfoVisible));
            }
        }

        /// <summary>
        /// Title and colour come from the caller, so one page serves both roles.
        /// </summary>
        public string PageHeader { get => _modelParam.header; }
        public Color PageBackColor { get => _modelParam.backColor; }

        public string ScannerCode
        {
            get => _transportCode;
            set
            {
                _transportCode = value;
                RaisePropertyChanged("ScannerCode");
            }
        }

        public DateTime DtPickStartFilter
        {
            get => _dtPickFilter.dtStart;
            set
            {
                // The range is reloaded whether or not trySetDtStart accepts the value, so the
                // list always matches the range that was kept.
                if(_dtPickFilter.dtStart != value)
                {
                    _dtPickFilter.trySetDtStart(value);
                    RaisePropertyChanged(nameof(DtPickStartFilter));
                    // Each date change fetches the whole transport list again, even though the
                    // filtering is done on the device.
                    applyFilter();
                }
            }
        }

        public DateTime DtPickEndFilter
        {
            get => _dtPickFilter.dtEnd;
            set
            {
                if (_dtPickFilter.dtEnd != value)
                {
                    _dtPickFilter.trySetDtEnd(value);
                    RaisePropertyChanged(nameof(DtPickEndFilter));
                    applyFilter();
                }
            }
        }

        private void applyFilter()
        {
            // Saved as a range relative to today rather than as fixed dates.
            Preferences.Set("TransportSelectFilterPickDate", _dtPickFilter.serializeRelativeRange(), "BELMEZA.scan");
            // Reloads run on the main thread, each after the one before.
            Device.BeginInvokeOnMainThread(() => _loadTransports = _loadTransports.ContinueWith(_ => LoadTransports(), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());
        }


        /// <summary>
        /// Assigning the current instance again changes nothing, but it still raises the event.
        /// </summary>
        public Transport SelectedTransport
        {
            get => _selectedTransport;
            set
            {
                if (value == null)
                    _selectedTransport = new Transport();
                else if(value != _selectedTransport)
                    _selectedTransport = value;
                RaisePropertyChanged("SelectedTransport");
            }
        }

        public string TransportsLoadedText
        {
            // Counts only the transports that passed the date filter, not all that the server
            // returned.
            get => string.Format( rscMessages.cntTransportsLoaded, Transports.Count);
        }
        #endregion

        /// <summary>
        /// Returns true only when the page was popped, and false when the transport was refused.
        /// </summary>
        private async Task<bool> returnSelectedTransport(Transport transport)
        {
            // With the "TransportPickingOnly" profile setting on, transports not in picking are
            // refused and the page stays open.
            if (!transport.IsPicking && Preferences.Get("TransportPickingOnly", false, "pickingProfile"))
            {
                // The refusal beeps, unlike the conflict confirmation, which is silent.
                await _userDialogs.AlertAsync(rscMessages.transportNotPicking, beep: true);
                return false;
            }
            // The caller's own ModelParam carries the choice back, keeping its other fields
            // unchanged.
            _modelParam.selectedTransport = transport;
            // The same ModelParam object the caller passed in goes back, now with the chosen
            // transport set.
            await CoreMethods.PopPageModel(_modelParam);
            return true;
        }

        #region commands
        public ICommand ToggleInfoCommand
        {
            get
            {
                return new Command(() =>
                {
                    InfoVisible = !_infoVisible;
                });
            }
        }

        public IAsyncCommand EntryCodeReturnCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // An empty entry does nothing; evalCode would also return false without a
                    // dialog.
                    if(!string.IsNullOrEmpty(ScannerCode))
                        await evalCode(ScannerCode);
                });
            }
        }

 
        /// <summary>
        /// Tapping goes through the same conflict check as a typed or scanned code, but it skips
        /// the server lookup because the transport is already loaded.
        /// </summary>
        public IAsyncCommand<Transport> TransportTappedCommand
        {   
            get
            {
                return new AsyncCommand<Transport>(async (transport) =>
                {
                    // A declined conflict warning leaves the selection unmade and the page open.
                    if (await checkTransportConflict(transport.Id))
                        await returnSelectedTransport(transport);
                });
            }
        }
        #endregion


        /// <summary>
        /// Async void so it can serve as the scanner callback; it catches every exception because
        /// none can reach a caller.
        /// </summary>
        private async void ScannedDataCollected(Barcode barcode)
        {
            try
            {
                // Shows the scanned text in the entry even when it is empty or unknown.
                ScannerCode = barcode.Data;
                if (!string.IsNullOrEmpty(barcode.Data))
                {
                    await evalCode(barcode.Data);
                }
            }
            catch (Exception e)
            {
                await _userDialogs.AlertAsync(e.Message, rscMessages.Error);
            }
        }



        /// <summary>
        /// barcode has been scanned
        /// </summary>
        private async Task<bool> evalCode(string code)
        {
            if (string.IsNullOrEmpty(code)) 
                return false;
            // Local match ignores case; transports with a null Code never match.
            string uCode = code.ToUpper();
            // Searches only the filtered list, so a transport outside the date range falls through
            // to the server. For example, the code "ab12" becomes "AB12" and matches a transport
            // whose Code is "Ab12".
            Transport transport = Transports.FirstOrDefault(tr => tr.Code?.ToUpper() == uCode);
            // A local match needs no loading indicator and no server call.
            if (transport != null)
            {
                if (await checkTransportConflict(transport.Id))
                    return await returnSelectedTransport(transport);
            }
            else
            {                
                try
                {
                    if (!string.IsNullOrEmpty(code))
                    {
                        _userDialogs.ShowLoading(rscMessages.BT_btCommunication);

                        // The lookup is by code only, so the result may belong to another project,
                        // which is checked next.
                        BTSTransportInfo transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>(BTSCommand.getTransportInfo,
                             new BTSGetTransportInfo() { transportCode = code, includeItems = false });      
                        if (transportInfo?.transports?.Count > 0)
                        {
                            // Only the first entry is used when the server returns several.
                            BTSTransport btsTransport = transportInfo.transports.First();
                            // A code found on the server but belonging to another project is
                            // refused, naming that project.
                            if (btsTransport.projectId != _modelParam.ProjectId)
                            {
                                await _userDialogs.AlertAsync(string.Format(rscMessages.TransportSelectPage_invalidProject, btsTransport.projectCode, btsTransport.projectName), rscMessages.Error);
                                return false;
                            }
                            // The new Transport is built from the same first entry whose id was
                            // just checked.
                            if (await checkTransportConflict(btsTransport.transportId))
                                return await returnSelectedTransport(new Transport(transportInfo.transports.First()));
                        }
                        else
                            await _userDialogs.AlertAsync(string.Format(rscMessages.TransportSelectPage_unknownTransportCode, code), rscMessages.Error);
                    }
                }
                catch (Exception e)
                {
                    await _userDialogs.AlertAsync(e.Message, rscMessages.Error);
                }
                finally
                {
                    _userDialogs.HideLoading();
                }
            }
            // Reached after a declined conflict, an unknown code, a server error, or a conflict
            // check that returned false for id 0.
            return false;
        }


        /// <summary>
        /// Returns false for id 0 without a dialog; otherwise true unless a clash is found and the
        /// user declines the confirmation.
        /// </summary>
        private async Task<bool> checkTransportConflict(int selectedTransportId)
        {
            if (selectedTransportId == 0)
                return false;
            string warningMessage = null;
            // Any other role value leaves the warning null, so the transport is accepted without
            // asking.
            switch (_modelParam.Instance)
            {
                case PickPageModel.ModelParamBase.InstanceT.Transport:
                    // In Transport mode the clash is choosing the id already used as pick request,
                    // and in PickRequest mode the reverse.
                    if (selectedTransportId == _modelParam.PickRequestId)
                        warningMessage = rscMessages.TransportSelectPageModel_selectedPickRequestIsTransport;
                    break;
                case PickPageModel.ModelParamBase.InstanceT.PickRequest:
                    if (selectedTransportId == _modelParam.TransportId)
                        warningMessage = rscMessages.TransportSelectPageModel_selectedTransportIsPickRequest;
                    break;
            }
            if (warningMessage != null)
            {
                // Answering no keeps the page open; answering yes allows the same transport in
                // both roles.
                if (!await _userDialogs.ConfirmAsync(warningMessage, beep: false, title: rscMessages.Warning))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the list before the request, so a failed call leaves it empty, and the selection
        /// keeps its previous value.
        /// </summary>
        private async Task LoadTransports()
        {
            try
            {
                Transports.Clear();
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                // Asks for transports of the caller's project in either direction (DontCare),
                // without items or material.
                BTSTransportInfo transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>(BTSCommand.getTransportInfo,
                    new BTSGetTransportInfo() { projectId = _modelParam.ProjectId, outgoing = BTSTristate.DontCare, includeItems = false, includeMaterial = false });
                // Hidden here so that the later alerts are not covered by the indicator; the
                // finally block covers the exception path.
                _userDialogs.HideLoading();
                // The overlap test keeps a transport whose pick range touches the filter at any
                // point. With a filter from the 1st to the 10th, a transport picked from the 9th
                // to the 12th stays, because 9 ≤ 10 and 1 ≤ 12.
                if (transportInfo?.transports?.Count > 0)
                {
                    // The request takes no pick date, so the filter is applied here; transports
                    // without a pick date stay in the list.
                    Transports.AddRange(from t in transportInfo.transports
                                        let transport = new Transport(t)
                                        where !transport.HasDtPick || (transport.DtPick.dtStart <= _dtPickFilter.dtEnd && _dtPickFilter.dtStart <= transport.DtPick.dtEnd)
                                        select transport, false);
                    // Preselects the transport matching the id of the role being chosen.
                    int transportId = _modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest 
                        ? _modelParam.PickRequestId : _modelParam.TransportId;
                    // An id of -1, or an id filtered out of the list, yields null, which the
                    // setter turns into an empty Transport. For example, in PickRequest mode a
                    // PickRequestId of 42 preselects the transport with Id 42 only if it passed
                    // the filter.
                    SelectedTransport = transportId != -1 ? Transports.FirstOrDefault(p => p.Id == transportId) : null;
                }
            }
            catch (Exception e)
            {
                await _userDialogs.AlertAsync(e.Message, rscMessages.Error);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
            // Raised on every outcome, including failure and an empty result.
            RaisePropertyChanged("Transports");
        }

        /// <summary>
        /// Carries the caller's base parameters plus page styling, and on return the chosen
        /// transport.
        /// </summary>
        internal class ModelParam: PickPageModel.ModelParamBase
        {
            /// <summary>
            /// Set by the caller and read by PageHeader and PageBackColor.
            /// </summary>
            internal string header;
            internal Color backColor;
            /// <summary>
            /// Left as the caller set it until this page writes the choice just before popping.
            /// </summary>
            internal Transport selectedTransport;

            internal ModelParam(PickPageModel.ModelParamBase source) : base(source) {}
        }
    }
}
