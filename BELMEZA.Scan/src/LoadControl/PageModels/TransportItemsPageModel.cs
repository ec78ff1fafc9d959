/*
 * Shows the items of the transport passed to Init and marks them loaded from scanner input, a
 * typed code or a tap on the list. Every marking goes through setLoaded, which sets the item's
 * state, stores the item through ITransportDb and rebuilds the visible list. TransportItems is
 * only a filtered and sorted view. refreshItems rebuilds it from SelectedTransport.TransportItems
 * whenever the transport, the hide loaded filter or an item's state changes. The scanner is on
 * while the page is showing and off once it disappears.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Models;

namespace BELMEZA.Scan.LoadControl.PageModels
{
    /// <summary>
    /// The items of one transport: a scanned or typed code marks its item loaded, matched by
    /// collo first, then by lease package.
    /// </summary>
    public class TransportItemsPageModel : FreshBasePageModel
    {
        private readonly IDwUserDialogs _userDialogs;
        private readonly ITransportDb _dwScanDb;
        private ScannerHandler _scannerHandler;
        private bool _infoVisible = true;
        private bool _hideLoaded;
        private string _scannerCode;
        /// <summary>
        /// Never null, because the setter replaces null with an empty Transport, so code that reads
        /// SelectedTransport needs no null check on the transport itself.
        /// </summary>
        private Transport _selectedTransport = new Transport();
        private TransportItem _selectedTransportItem;

        public TransportItemsPageModel(IDwUserDialogs userDialogs, ITransportDb dwScanDb)
        {
            _userDialogs = userDialogs;
            _dwScanDb = dwScanDb;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // The handler must exist before ViewIsAppearing enables the scanner.
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
            // Read straight into the field, so the stored value is not written back by the setter.
            _infoVisible = Preferences.Get("InfoVisibleTransportItems", true, "BELMEZA.scan");
            // A null or non-Transport initData leaves an empty transport; the setter also fills
            // the list for the first time.
            SelectedTransport = initData as Transport;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            _scannerHandler.enableScanner(true);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            _scannerHandler.enableScanner(false);
        }

        public string EntryBarCodePlaceholder { get; private set; }

        public string ScannerCode
        {
            get => _scannerCode;
            set
            {
                _scannerCode = value;
                RaisePropertyChanged();
            }
        }

        public Transport SelectedTransport
        {
            get => _selectedTransport;
            set
            {
                _selectedTransport = value ?? new Transport();
                RaisePropertyChanged();
                refreshItems();
            }
        }

        /// <summary>
        /// Created sorted, but refreshItems fills it with items that OrderBy has already sorted by
        /// their default order, and raises one reset for them.
        /// </summary>
        public DWObservableCollection<TransportItem> TransportItems { get; } = new DWObservableCollection<TransportItem>(true);

        public string ItemsInTransportText => SelectedTransport.SCnt;

        public TransportItem SelectedTransportItem
        {
            get => _selectedTransportItem;
            set
            {
                _selectedTransportItem = value;
                RaisePropertyChanged();
            }
        }

        public bool InfoVisible
        {
            get => _infoVisible;
            set
            {
                // The preference is written only on a real change, but the notification is raised
                // either way.
                if (_infoVisible != value)
                {
                    Preferences.Set("InfoVisibleTransportItems", value, "BELMEZA.scan");
                }
                _infoVisible = value;
                RaisePropertyChanged();
            }
        }

        public ICommand ToggleInfoCommand => new Command(() => InfoVisible = !_infoVisible);

        /// <summary>
        /// Shows or hides the items that are loaded already.
        /// </summary>
        public ICommand ToggleHideLoaded => new Command(() =>
        {
            // Flipping the flag takes effect only through the rebuild; with 5 items of which 2 are
            // loaded, hiding leaves 3 rows.
            _hideLoaded = !_hideLoaded;
            refreshItems();
        });

        public IAsyncCommand EntryCodeReturnCommand => new AsyncCommand(async () =>
        {
            if (!string.IsNullOrEmpty(ScannerCode))
            {
                await evalCode(ScannerCode);
            }
        });

        public IAsyncCommand<TransportItem> TransportItemSelectedCommand => new AsyncCommand<TransportItem>(async (transportItem) =>
        {
            if (transportItem != null && !transportItem.IsLoaded)
            {
                await setLoaded(transportItem);
            }
        });

        /// <summary>
        /// async void, so nothing awaits it; each exception from the lookup or from storing is
        /// caught here and shown instead.
        /// </summary>
        private async void ScannedDataCollected(Barcode barcode)
        {
            try
            {
                // The scanned text is shown in the entry even when it is empty, replacing what was
                // typed.
                ScannerCode = barcode.Data;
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

        private async Task evalCode(string code)
        {
            var items = SelectedTransport.TransportItems;
            // A collo match wins: when a collo and a lease package share a code, the collo is the
            // one selected and marked.
            var item = items.FirstOrDefault(ti => ti.IsCollo && ti.Code == code)
                ?? items.FirstOrDefault(ti => ti.IsPackage && ti.Code == code);
            if (item == null)
            {
                await _userDialogs.AlertAsync(rscMessages.UnknownScan, true, rscMessages.Warning);
                return;
            }
            SelectedTransportItem = item;
            // An item that is already loaded is only selected, and is not stored again.
            if (!item.IsLoaded)
            {
                await setLoaded(item);
            }
        }

        private async Task setLoaded(TransportItem transportItem)
        {
            // The state is set and stored before the list is rebuilt; if UpdateTransportItem
            // throws, the item stays marked in memory, the list is not refreshed and the exception
            // goes to the caller.
            transportItem.setIsLoaded(true);
            await _dwScanDb.UpdateTransportItem(transportItem);
            refreshItems();
        }

        private void refreshItems()
        {
            TransportItems.Clear();
            // Passing false gives a single Reset instead of one notification per item; with hide
            // loaded on, only items not yet loaded are added.
            TransportItems.AddRange(SelectedTransport.TransportItems.Where(ti => !_hideLoaded || !ti.IsLoaded).OrderBy(ti => ti), false);
            // The count text is derived from the transport, so it is raised on every rebuild.
            RaisePropertyChanged(nameof(ItemsInTransportText));
        }
    }
}
