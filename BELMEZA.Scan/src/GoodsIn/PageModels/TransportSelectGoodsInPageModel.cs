/*
 * Lets the user pick a transport for goods-in and returns it to the calling page model. Init must
 * run before the page appears, because it stores the incoming ModelParam and creates the scanner
 * handler. Each appearance reloads the project's transports from the server, enables the scanner
 * and scrolls to the preselected transport. Codes arrive by scan or manual entry and go through
 * evalCode. It matches the loaded list first and only then queries the server. A chosen transport
 * is written into the shared ModelParam, and the page is popped with it.
 */
namespace BELMEZA.Scan.GoodsIn.PageModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using BELMEZA.Scan.GoodsIn.Pages;
    using BELMEZA.Scan.Models;
    using BELMEZA.Scan.Pages;
    using FreshMvvm;
    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class TransportSelectGoodsInPageModel : FreshBasePageModel
    {
        private bool _infoVisible = true;

        private Interfaces.IDwUserDialogs _userDialogs;
        private DwWcf.IDwWcf _dwWcf;
        private ScannerHandler _scannerHandler;        

        private LoadControl.Models.Transport _selectedTransport = null;
        private ModelParam _modelParam;
        private string _scannerCode;

        public DWObservableCollection<LoadControl.Models.Transport> Transports { get; private set; }
       
        public TransportSelectGoodsInPageModel(Interfaces.IDwUserDialogs userDialogs, DwWcf.IDwWcf iDwWcf)
        {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;

            // The field is set before the property, so the setter sees no change and does not
            // write the stored value back, but it still raises PropertyChanged.
            InfoVisible = _infoVisible = Preferences.Get("InfoVisibleTransportSelect", true, "goodsInProfile");

            Transports = new DWObservableCollection<LoadControl.Models.Transport>();
            // TransportsLoadedText is computed from Count, so every collection change has to
            // announce it again.
            Transports.CollectionChanged += (s, e) =>
            {
                // refresh observable binding
                RaisePropertyChanged(nameof(TransportsLoadedText));
            };
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Scans are delivered to ScannedDataCollected; the scanner stays off until
            // ViewIsAppearing enables it.
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

            _modelParam = initData as ModelParam;
        }

        /// <summary>
        /// Transports load before the scanner is enabled, so scans cannot be evaluated against a
        /// list that is only half built. The scroll comes last, because LoadTransports is what sets
        /// the preselection.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            await LoadTransports();
            _scannerHandler.enableScanner(true);
            base.ViewIsAppearing(sender, e);
            if (SelectedTransport?.Valid == true)
            {
                ((TransportSelectGoodsInPage)CurrentPage).scrollTo(SelectedTransport);
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            _scannerHandler.enableScanner(false);
        }

        public bool InfoVisible
        {
            get => _infoVisible;
            set
            {
                // Only a real change is persisted, but bindings are notified on every assignment.
                if (_infoVisible != value)
                    Preferences.Set("InfoVisibleTransportSelect", value, "goodsInProfile");
                _infoVisible = value;
                RaisePropertyChanged(nameof(InfoVisible));
            }
        }

        public string ScannerCode
        {
            get
            {
                return _scannerCode;
            }
            set
            {
                _scannerCode = value;
                RaisePropertyChanged(nameof(ScannerCode));
            }
        }

        public LoadControl.Models.Transport SelectedTransport
        {
            get
            {
                return _selectedTransport;
            }
            set
            {
                // Assigning null stores a new default Transport instead. After any assignment the
                // getter returns an object; it is null only before the first load.
                if (value == null)
                    _selectedTransport = new LoadControl.Models.Transport();
                else
                if (!ReferenceEquals(value, _selectedTransport))
                {
                    _selectedTransport = value;
                }
                RaisePropertyChanged(nameof(SelectedTransport));
            }
        }

        public string TransportsLoadedText => string.Format(rscMessages.cntTransportsLoaded, Transports.Count);

        public string EntryBarCodePlaceholder { get; set; } = rscMessages.scanTransportCodePlaceholder;

        /// <summary>
        /// For a transport that is being picked, the user must confirm first, and declining returns
        /// false and keeps the page open. Otherwise the result goes into the shared _modelParam,
        /// which is passed back as the pop data.
        /// </summary>
        private async Task<bool> returnSelectedTransport(LoadControl.Models.Transport transport)
        {
            if (transport.IsPicking)
            {
                if (!await _userDialogs.ConfirmAsync(rscMessages.transportPicking, true, rscMessages.Warning))
                    return false;
            }

            _modelParam.selectedTransport = transport;
            await CoreMethods.PopPageModel(_modelParam, false, true);

            return true;
        }

        /// <summary>
        /// Each read of these command properties builds a new command instance.
        /// </summary>
        public ICommand ToggleInfoCommand => new Command(() => { InfoVisible = !_infoVisible; });


        public IAsyncCommand EntryCodeReturnCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (!string.IsNullOrEmpty(ScannerCode))
                    {
                        await evalCode(ScannerCode);
                    }
                });
            }
        }

        public IAsyncCommand<LoadControl.Models.Transport> TransportTappedCommand
        {
            get
            {
                return new AsyncCommand<LoadControl.Models.Transport>(async (transport) =>
                {
                    await returnSelectedTransport(transport);
                });
            }
        }

        /// <summary>
        /// Runs as an async void callback, so every exception is caught here and shown, and none
        /// escapes into the scanner handler. The scanned text is mirrored into the entry field.
        /// </summary>
        async void ScannedDataCollected(Barcode barcode)
        {
            try
            {
                ScannerCode = barcode.Data;

                if (!string.IsNullOrEmpty(barcode.Data))
                {
                    await evalCode(barcode.Data);
                }

            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
        }
        private async Task<bool> evalCode(string code)
        {
            if (string.IsNullOrEmpty(code))
                return false;

            // Both sides are upper-cased, so "tr-12" matches a loaded "TR-12" without a server
            // round-trip.
            var uCode = code.ToUpper();
            // is transport available ?
            var transport = Transports.FirstOrDefault(tr => tr.Code?.ToUpper() == uCode);
            if (transport != null)
            {
                return await returnSelectedTransport(transport);
            }

            try
            {
                if (!string.IsNullOrEmpty(code))
                {
                    _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                    var transportInfo = await _dwWcf.AppDataRequest<Communication.BTSTransportInfo>(Communication.BTSCommand.getTransportInfo,
                        new Communication.BTSGetTransportInfo() { transportCode = code, includeItems = false, includeMaterial = false });
                    // Hidden before any alert or confirm can show; the finally repeats it.
                    _userDialogs.HideLoading();

                    if (transportInfo?.transports?.Count > 0)
                    {
                        var btsTransport = transportInfo.transports.First();
                        // A transport the server finds under another project is rejected with an
                        // error naming that project.
                        if (btsTransport.projectId != _modelParam.ProjectId)
                        {
                            await _userDialogs.AlertAsync(string.Format(rscMessages.TransportSelectPage_invalidProject, btsTransport.projectCode, btsTransport.projectName), rscMessages.Error);
                            return false;
                        }

                        return await returnSelectedTransport(new LoadControl.Models.Transport(transportInfo.transports.First()));
                    }
                    // Reached when the server returns no transport for the code.
                    await _userDialogs.AlertAsync(string.Format(rscMessages.TransportSelectPage_unknownTransportCode, code), rscMessages.Error);
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            // False covers a rejected, unknown or cancelled selection as well as a failed request.
            return false;
        }

        private async Task LoadTransports()
        {
            try
            {
                // The list is cleared before the request, so a failed load leaves it empty and not
                // stale.
                Transports.Clear();

                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                var transportInfo = await _dwWcf.AppDataRequest<Communication.BTSTransportInfo>(Communication.BTSCommand.getTransportInfo,
                    new Communication.BTSGetTransportInfo() { projectId = _modelParam.ProjectId, outgoing = Communication.BTSTristate.DontCare, includeItems = false, includeMaterial = false });

                _userDialogs.HideLoading();

                if (transportInfo?.transports?.Count > 0)
                {
                    Transports.AddRange(transportInfo.transports.Select(t => new LoadControl.Models.Transport(t)), false);

                    // preselect transport
                    var transportId = _modelParam.TransportId;
                    // A TransportId of -1, or an id missing from the list, ends up as null, which
                    // the setter turns into an empty Transport.
                    SelectedTransport = (transportId == -1) ? null : Transports.FirstOrDefault(p => p.Id == transportId);
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
            finally
            {
                // Hiding again here covers the exception path, where the HideLoading call after
                // the request never runs.
                _userDialogs.HideLoading();
            }

            RaisePropertyChanged(nameof(Transports));
        }


        /// <summary>
        /// Carries the base goods-in parameters to this page and the chosen transport back to the
        /// caller.
        /// </summary>
        internal class ModelParam : GoodsInPageModel.ModelParamBase
        {
            internal LoadControl.Models.Transport selectedTransport;
            internal ModelParam(GoodsInPageModel.ModelParamBase source) : base(source)
            {
            }
        }
    }
}
