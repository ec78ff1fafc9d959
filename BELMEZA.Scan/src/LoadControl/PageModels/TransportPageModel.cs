/*
 * Lists warehouse transports kept in the local transport store, lets the user pick one by tapping
 * or by entering or scanning its code, and keeps each transport and its items in step with the web
 * service. Scanned or typed codes go through evalCode, which fetches the transport with its items
 * and merges it into the in-memory list and the store through updateTransport and fillItems.
 * Requery does the same for every loaded transport at once. Other commands unload, remove or open
 * the documents of the selected transport, which the setter keeps non-null after Init. The scanner
 * is turned on each time the view appears and off when it disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.ObjectModel;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Rg.Plugins.Popup.Services;
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Models;

namespace BELMEZA.Scan.LoadControl.PageModels
{
    public partial class TransportPageModel : FreshBasePageModel
    {
        IDwUserDialogs _userDialogsInstance;
        /// <summary>
        /// Resolved from the FreshIOC container on first access and cached in the backing field, so
        /// later calls reuse the same instance; the other three service properties below follow the
        /// same pattern.
        /// </summary>
        private IDwUserDialogs _userDialogs
        {
            get
            {
                return _userDialogsInstance ?? (_userDialogsInstance = FreshIOC.Container.Resolve<IDwUserDialogs>());
            }
        }

        IDwWcf _dwWcfInstance;
        private IDwWcf _dwWcf
        {
            get
            {
                return _dwWcfInstance ?? (_dwWcfInstance = FreshIOC.Container.Resolve<IDwWcf>());
            }
        }

        IDocumentCache _documentCacheInstance;
        private IDocumentCache _documentCache 
        {
            get
            {
                return _documentCacheInstance ?? (_documentCacheInstance = FreshIOC.Container.Resolve<IDocumentCache>());
            }
        }

        ITransportDb _dwScanDbInstance;
        private ITransportDb _dwScanDb
        {
            get
            {
                return _dwScanDbInstance ?? (_dwScanDbInstance = FreshIOC.Container.Resolve<ITransportDb>());
            }
        }

        public TransportPageModel()
        {
        }

        /// <summary>
        /// Created in Init with ScannedDataCollected as its callback, so Init must run before the
        /// view appears and the scanner is enabled.
        /// </summary>
        ScannerHandler _scannerHandler;

        private string _projectName = null;
        private string _entryBarCodePlaceholder;
        /// <summary>
        /// Set by editTransport after the items page is pushed, and consumed by the next
        /// ViewIsAppearing to refresh the selection on return.
        /// </summary>
        private bool _pagePushed = false;

        public override void Init(object initData)
        {
            base.Init(initData);

            // Hardware scans reach this model only through this handler, which calls
            // ScannedDataCollected with each barcode.
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

            Transports = new DWObservableCollection<Transport>();
            // TransportsLoadedText is computed from the count, so every add, remove or clear must
            // re-notify it.
            Transports.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(TransportsLoadedText));

            // Goes through the setter, which swaps null for an empty Transport, so
            // SelectedTransport is never null from here on and commands can read its Valid flag
            // without checks.
            SelectedTransport = null;
        }

        // Does affect being called again if a view is revisited. This is only called once per custom back navigation
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
        }

        private async Task LoadTransports()
        {
            // Exceptions are not caught here; they reach ViewIsAppearing, which shows them. The
            // finally block still hides the loading indicator.
            try
            {
                _userDialogs.ShowLoading();

                // Clearing first keeps a reload from duplicating entries already in the list.
                Transports.Clear();
                Transports.AddRange(await _dwScanDb.GetAllTransports(), false);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            RaisePropertyChanged(nameof(Transports));
        }

        // Will be called whenever the view is visited. Even through back navigation
        private bool _viewAppeared = false;

        private bool _infoVisible = true;

        /// <summary>
        /// Runs on every appearance, so credentials and the scan profile are refreshed each time,
        /// while the transport list is loaded from the store only once.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            try
            {
                await _dwWcf.getCredentials(this);
                await _dwWcf.setScanProfile();

                // The right-hand assignment sets the backing field first, so the InfoVisible
                // setter sees no change and does not write the value it just read back to
                // Preferences; it only raises the change notification.
                InfoVisible = _infoVisible = Preferences.Get("InfoVisibleTransport", true, "BELMEZA.scan");

                if (!_viewAppeared)
                {
                    _viewAppeared = true;
                    await LoadTransports();
                }
                else if (_pagePushed)
                {
                    _pagePushed = false;
                    var transport = _selectedTransport;
                    _selectedTransport = null;
                    SelectedTransport = transport;
                }

                // Not reached if any earlier step throws; the alert is shown and the scanner is
                // left as it was.
                _scannerHandler.enableScanner(true);
            }
            catch (Exception exc)
            {
                await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
            }

            base.ViewIsAppearing(sender, e);
        }

        // Will be called when the user goes away from an existing view WITHOUT reverse navigation
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            // Keeps scans from reaching this model while another page, such as the items page, is
            // on top.
            _scannerHandler.enableScanner(false);
        }

        private string _transportCode;
        public string ScannerCode
        {
            get { return _transportCode; }
            set
            {
                _transportCode = value;
                RaisePropertyChanged(nameof(ScannerCode));
            }
        }

        private Transport _selectedTransport;
        /// <summary>
        /// Always raises PropertyChanged, even when the same instance is set again; that is what
        /// ViewIsAppearing and unloadTransport use to force a rebind.
        /// </summary>
        public Transport SelectedTransport
        {
            get => _selectedTransport;
            set
            {
                if (value == null)
                {
                    _selectedTransport = new Transport();
                }
                else if (!ReferenceEquals(value, _selectedTransport))
                {
                    _selectedTransport = value;
                }

                RaisePropertyChanged(nameof(SelectedTransport));
            }
        }

        public bool InfoVisible
        {
            get => _infoVisible;
            // Persists the flag under "InfoVisibleTransport" in the "BELMEZA.scan" preference
            // store only when it differs from the current value; the notification is raised either
            // way.
            set
            {
                if (_infoVisible != value)
                {
                    Preferences.Set("InfoVisibleTransport", value, "BELMEZA.scan");
                }
                _infoVisible = value;
                RaisePropertyChanged(nameof(InfoVisible));
            }
        }

        public string ProjectName
        {
            get => _projectName;
            set
            {
                _projectName = value;
                RaisePropertyChanged(nameof(ProjectName));
            }
        }

        public DWObservableCollection<Transport> Transports { get; private set; }

        public string TransportsLoadedText => string.Format(rscMessages.cntTransportsLoaded, Transports.Count);

        /// <summary>
        /// Raises no change notification; it is set once in Init from the scanner handler.
        /// </summary>
        public string EntryBarCodePlaceholder
        {
            get => _entryBarCodePlaceholder;
            set => _entryBarCodePlaceholder = value;
        }

        /// <summary>
        /// The setter ignores the assigned value and only raises the notification, so the getter
        /// re-reads Valid from the current selection.
        /// </summary>
        public bool ValidTransport
        {
            get { return SelectedTransport.Valid; }
            set
            {
                RaisePropertyChanged(nameof(ValidTransport));
            }
        }

        /// <summary>
        /// Each of these expression-bodied command properties builds a new command object every
        /// time it is read. evalCode catches its own errors, so this command needs no try block.
        /// </summary>
        public IAsyncCommand EntryCodeReturnCommand => new AsyncCommand(async () =>
            {
                if (!string.IsNullOrEmpty(ScannerCode))
                {
                    await evalCode(ScannerCode);
                }
            });

        public ICommand TransportPressCommand => new Command<Transport>((transport) => SelectedTransport = transport);

        /// <summary>
        /// Selects the pressed transport before editing, so the selection is already set when the
        /// user comes back from the items page.
        /// </summary>
        public IAsyncCommand<Transport> TransportLongPressCommand => new AsyncCommand<Transport>(async (transport) =>
            {
                if (transport != null)
                {
                    SelectedTransport = transport;
                    await editTransport(transport);
                }
            });

        public IAsyncCommand EditTransportCommand => new AsyncCommand(async () =>
            {
                await editTransport(SelectedTransport);
            });

        public IAsyncCommand TransportRequery => new AsyncCommand(async () =>
            {
                await requeryTransports();
            });

        public IAsyncCommand UnloadTransport => new AsyncCommand(async () =>
            {
                try
                {
                    if (!SelectedTransport.Valid)
                    {
                        await _userDialogs.AlertAsync(rscMessages.selectedTransport);
                        return;
                    }

                    // The user confirms with the transport code shown; declining leaves the items
                    // untouched.
                    if (await _userDialogs.ConfirmAsync(string.Format(rscMessages.unloadTransportWarning, SelectedTransport.Code)))
                    {
                        await unloadTransport(SelectedTransport);
                    }
                }
                catch (Exception exc)
                {
                    await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
                }
            });

        public IAsyncCommand LoadDocuments => new AsyncCommand(async () =>
            {
                try
                {
                    if (!SelectedTransport.Valid)
                    {
                        await _userDialogs.AlertAsync(rscMessages.selectedTransport);
                        return;
                    }

                    // Documents are keyed by transport Id and the WhTransport object type, the
                    // same key TransportRemove uses to delete them.
                    await _documentCache.ShowDocumentList(new sIdOt(SelectedTransport.Id, objectT.WhTransport), SelectedTransport.Code);
                }
                catch (Exception exc)
                {
                    await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
                }
            });

        public ICommand ToggleInfoCommand => new Command(() =>
         {
             InfoVisible = !_infoVisible;
         });

        public IAsyncCommand TransportSave => new AsyncCommand(async () =>
            {
                if (!SelectedTransport.Valid)
                {
                    await _userDialogs.AlertAsync(rscMessages.selectedTransport);
                    return;
                }

                await uploadTransport(SelectedTransport);
            });

        /// <summary>
        /// Uploads only transports whose items are modified, one after another with a toast for
        /// each. When an upload returns false the remaining transports are skipped. An exception
        /// only shows an alert, and the loop moves on to the next transport.
        /// </summary>
        public IAsyncCommand TransportSaveAll => new AsyncCommand(async () =>
            {
                foreach (var transport in Transports.Where(t => t.ItemsModified))
                {
                    try
                    {
                        var toastConfirm = new ToastConfig(string.Format(rscMessages.toastUpload, transport.Code))
                        {
                            Position = ToastPosition.Bottom
                        };
                        _userDialogs.Toast(toastConfirm);

                        if (!await uploadTransport(transport))
                        {
                            break;
                        }
                    }
                    catch (Exception exc)
                    {
                        await _userDialogs.AlertAsync(exc.Message, "Upload error");
                    }
                }
            });

        public IAsyncCommand TransportRemove => new AsyncCommand(async () =>
            {
                if (!SelectedTransport.Valid)
                {
                    return;
                }

                // Here delete means "stop". With no modified items it stays false and removal goes
                // ahead without a prompt. With modified items, confirming yields false and removal
                // proceeds; declining yields true and the command returns.
                bool delete = SelectedTransport.TransportItems.Any(ti => ti.IsModified);

                if (delete)
                {
                    delete = !await _userDialogs.ConfirmAsync(rscMessages.TransportContainsUnsavedData + "\n" + rscMessages.TransportsDeleteWarning);
                }

                if (delete)
                {
                    return;
                }

                // The Id is captured before the store delete and list removal so the cached
                // documents can still be found afterwards.
                var transportId = SelectedTransport.Id;
                await _dwScanDb.DeleteTransport(SelectedTransport);

                Transports.Remove(SelectedTransport);
                // Moves the selection to the first remaining transport, or to an empty placeholder
                // when the list is now empty.
                SelectedTransport = Transports.FirstOrDefault();

                await _documentCache.RemoveDocuments(new sIdOt(transportId, objectT.WhTransport));
            });

        public IAsyncCommand TransportRemoveAll => new AsyncCommand(async () =>
            {
                // Transports whose item list is null are skipped so SelectMany does not fail on
                // them; the prompt logic below matches TransportRemove.
                bool delete = Transports.Where(t => t.TransportItems != null).SelectMany(t => t.TransportItems).Any(ti => ti.IsModified);

                if (delete)
                {
                    delete = !await _userDialogs.ConfirmAsync(rscMessages.TransportsContainsUnsavedData + "\n" + rscMessages.TransportsDeleteWarning);
                }

                if (delete)
                {
                    return;
                }

                // The null filter and null Id remove every transport and all cached transport
                // documents, not just the ones in the list.
                await _dwScanDb.DeleteTransportAll(null);
                Transports.Clear();
                SelectedTransport = null;

                await _documentCache.CleanupDocuments(null, objectT.WhTransport);
            });

        /// <summary>
        /// async void because the scanner handler calls it as a callback; errors have to be caught
        /// here, since nothing awaits this method.
        /// </summary>
        private async void ScannedDataCollected(BELMEZA.Scan.Models.Barcode barcode)
        {
            try
            {
                if (!string.IsNullOrEmpty(barcode.Data))
                {
                    await evalCode(barcode.Data);
                }
            }
            catch (Exception exc)
            {
                await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
            }
        }

        /// <summary>
        /// Returns true only when the service knows the code and the transport was merged and
        /// selected. An empty code, an unknown transport or an exception returns false after any
        /// alert.
        /// </summary>
        private async Task<bool> evalCode(string transportCode)
        {
            if (string.IsNullOrEmpty(transportCode))
            {
                return false;
            }

            try
            {
                // The loading text switches from communication to updating data once the reply
                // arrives, and the finally block hides whichever is showing.
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);

                // first get the transport from the webservice
                var transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>(
                    BTSCommand.getTransportInfo,
                    new BTSGetTransportInfo { transportCode = transportCode, includeItems = true });

                _userDialogs.HideLoading();
                _userDialogs.ShowLoading(rscMessages.waitUpdateData);

                var btsTransport = transportInfo?.transports?.FirstOrDefault();

                // A missing reply, an empty transports list or an Id of 0 all count as an unknown
                // transport.
                if ((btsTransport != null) && (btsTransport.transportId != 0))
                {
                    // Create new transport or update existing one. 
                    var transport = await updateTransport(btsTransport);
                    if (transport != null)
                    {
                        SelectedTransport = transport;
                        // The merge may only change items inside an existing transport, so the
                        // collection is re-announced to refresh the list and the loaded count.
                        Transports.RaiseOnCollectionChanged();
                    }

                    // Replaces the entered text with the transport's own code.
                    ScannerCode = SelectedTransport.Code;

                    return true;
                }
                else
                {
                    await _userDialogs.AlertAsync(rscMessages.InvalidTransport);
                }
            }
            catch (Exception exc)
            {
                await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            return false;
        }

        /// <summary>
        /// Add new transport or update an existing transport.
        /// </summary>
        private async Task<Transport> updateTransport(BTSTransport btsTransport, bool resetModified = false)
        {
            Transport loadedTransport = Transports.FirstOrDefault(t => t.Id == btsTransport.transportId);
            if (loadedTransport != null)
            {
                loadedTransport.fill(btsTransport);
                await _dwScanDb.UpdateTransport(loadedTransport);
            }
            else
            {
                loadedTransport = new Transport(btsTransport);
                await _dwScanDb.CreateTransport(loadedTransport);

                Transports.Add(loadedTransport);
            }

            await fillItems(loadedTransport, btsTransport.transportItems, resetModified);

            return loadedTransport;
        }

        /// <summary>
        /// With a null list from the service, items are deleted from the store: all of them when
        /// resetModified is true, otherwise only unmodified ones. Otherwise the service list is
        /// merged with the local items and the result goes to the store in a single
        /// SaveTransportItems call.
        /// </summary>
        public async Task fillItems(Transport loadedTransport, List<BTSTransportItem> btsTransportItems, bool resetModified)
        {
            if (btsTransportItems == null)
            {
                await _dwScanDb.DeleteTransportItemsAll(loadedTransport, resetModified ? null : new Func<TransportItem, bool>(ti => !ti.IsModified));
            }
            else 
            {
                // Starts as a copy of all local items; each match is taken out, so whatever is
                // left at the end was not sent by the service and is deleted, modified or not.
                var deleteItems = new List<TransportItem>(loadedTransport.TransportItems);
                var saveItems = new List<TransportItem>();

                foreach (var btsItem in btsTransportItems)
                {
                    TransportItem loadedItem = null;

                    // Items are matched by collo Id when set, otherwise by lease package Id. An
                    // item with neither is never matched and is always added as new.
                    if (btsItem.colloId != cBtCommunication.NO_ID)
                    {
                        loadedItem = deleteItems.FirstOrDefault(ti => ti.ColloId == btsItem.colloId);
                    }
                    else if (btsItem.leasePackageId != cBtCommunication.NO_ID)
                    {
                        loadedItem = deleteItems.FirstOrDefault(ti => ti.LeasePackageId == btsItem.leasePackageId);
                    }

                    if (loadedItem == null)
                    {
                        loadedItem = new TransportItem(loadedTransport.Id, btsItem);
                        
                        saveItems.Add(loadedItem);
                    }
                    else 
                    {
                        // Local edits win unless resetModified is set. Example: local collo 5
                        // (modified) and collo 7; service sends collo 5 and 9. Collo 5 is kept
                        // unchanged, 9 is created, and 7 is deleted.
                        if (resetModified || !loadedItem.IsModified)
                        {
                            if (resetModified)
                            {
                                loadedItem.IsModified = false;
                            }

                            loadedItem.fill(btsItem);
                            saveItems.Add(loadedItem);
                        }
                        
                        // Removed even when skipped as modified, so the local edit is kept rather
                        // than deleted.
                        deleteItems.Remove(loadedItem);
                    }
                }

                await _dwScanDb.SaveTransportItems(loadedTransport, saveItems, deleteItems);
            }
        }

        private async Task<bool> requeryTransports()
        {
            // A null result is treated as nothing to requery and counts as success.
            var transportIds = Transports.Select(t => t.Id).toListNull();
            if (transportIds == null)
            {
                return true;
            }
            
            try
            {
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);

                var transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>(
                    BTSCommand.getTransportInfo,
                new BTSGetTransportInfo
                {
                    transportIds = transportIds,
                    includeItems = true
                });

                _userDialogs.HideLoading();
                _userDialogs.ShowLoading(rscMessages.waitUpdateData);

                // Only the transports in the reply are merged; loaded transports the service
                // leaves out keep their current data.
                foreach (BTSTransport btsTransport in transportInfo.transports)
                {
                    await updateTransport(btsTransport);
                }

                Transports.RaiseOnCollectionChanged();

                return true;
            }
            catch (Exception exc)
            {
                await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            return false;
        }

        private async Task editTransport(Transport transport)
        {
            // The items page opens only for a valid transport that is picking; otherwise the
            // matching alert is shown instead.
            if (transport?.Valid ?? false)
            {
                if (transport.IsPicking)
                {
                    await CoreMethods.PushPageModel<TransportItemsPageModel>(transport);
                    // Set after the push returns, so the next ViewIsAppearing reselects this
                    // transport.
                    _pagePushed = true;
                }
                else
                {
                    await _userDialogs.AlertAsync(rscMessages.transportNotPicking);
                }
            }
            else
            {
                await _userDialogs.AlertAsync(rscMessages.selectedTransport);
            }
        }

        private async Task unloadTransport(Transport transport)
        {
            var saveItems = new List<TransportItem>();

            // Only items currently loaded are reset and saved; the null delete list leaves all
            // other items in the store as they are.
            foreach (var item in transport.TransportItems.Where(ti => ti.IsLoaded))
            {
                item.setIsLoaded(false);
                saveItems.Add(item);
            }

            await _dwScanDb.SaveTransportItems(transport, saveItems, null);

            // Both notifications are raised so the list and the bound selection show the unloaded
            // state.
            Transports.RaiseOnCollectionChanged();
            
            RaisePropertyChanged(nameof(SelectedTransport));
        }
    }
}
