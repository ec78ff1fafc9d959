/*
 * Connects a page to the scanner resolved from the IoC container. It subscribes a handler to scan
 * events only while scanning is allowed and requested. It adds a "Scan" toolbar button when the
 * scanner is camera based. The allow flag and the beep choice are read from, and saved to, app
 * preferences.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;

using BELMEZA.Scan.Interfaces;

using FreshMvvm;
using System.Collections.ObjectModel;

using Acr.UserDialogs;

namespace BELMEZA.Scan.Models {
	public class ScannerHandler {
		public delegate void dlgScannedDataCollected(Barcode barcode);
		private IScanner _scanner;
		private bool _scannerActive;
		/// <summary>
		/// The handler actually subscribed to OnScanDataCollected. The delegate constructor points
		/// it at raiseScannedDataCollected.
		/// </summary>
		private EventHandler<StatusEventArgs> _scannedDataCollectedRaw;
		private FreshBasePageModel _pageModel;
		private dlgScannedDataCollected _scannedDataCollected;

		public bool AllowUseScanner { get; set; } = true;

		private bool _enableBeep = true;

		public ScannerHandler(EventHandler<StatusEventArgs> scannedDataCollected, FreshBasePageModel pageModel) {
			_scanner = FreshIOC.Container.Resolve<IScanner>();
			_scannedDataCollectedRaw = scannedDataCollected;
			AllowUseScanner = Preferences.Get("AllowUseScanner", true, "BELMEZA.scan");
			enableCameraScanner(pageModel);
		}

		/// <summary>
		/// Scanner handler with beep options.
		/// </summary>
		/// <param name="scannedDataCollected">Scanned data collected.</param>
		public ScannerHandler(dlgScannedDataCollected scannedDataCollected, FreshBasePageModel pageModel) {
			_scanner = FreshIOC.Container.Resolve<IScanner>();
			_scannedDataCollected = scannedDataCollected;
			// Scans reach the delegate as Barcode objects through the beep wrapper. Only this
			// constructor reads the beep preference.
			_scannedDataCollectedRaw = raiseScannedDataCollected;
			AllowUseScanner = Preferences.Get("AllowUseScanner", true, "BELMEZA.scan");
			_enableBeep = Preferences.Get("soundMsgScanner", true, "BELMEZA.scan");
			enableCameraScanner(pageModel);
		}

		private void enableCameraScanner(FreshBasePageModel pageModel) {
			_pageModel = pageModel;
			if (_pageModel != null && _scanner is CameraScanner) {
				// Creates the toolbar collection if the page has none, so Add cannot hit null.
				pageModel.ToolbarItems ??= new ObservableCollection<ToolbarItem>();

				var itmScan = new ToolbarItem("Scan", null, startScan, 0, 0);
				pageModel.ToolbarItems.Add(itmScan);
			}
		}

		public void globalAllowUseScanner(bool ena) {
			AllowUseScanner = ena;
			// Saved under the same key and store that the constructors read. An already active
			// scanner stays on until enableScanner is called.
			Preferences.Set("AllowUseScanner", ena, "BELMEZA.scan");
		}

		private void raiseScannedDataCollected(object sender, StatusEventArgs a_status) {
			// Beeping is turned on only if it is enabled and the dialog service implements
			// IDwUserDialogs; otherwise the cast gives null and no beep is changed.
			var useBeepEnviro = _enableBeep ? UserDialogs.Instance as IDwUserDialogs : null;
			try {
				if (useBeepEnviro != null)
					useBeepEnviro.EnableBeep = true;

				this._scannedDataCollected(new Barcode(a_status.Data, a_status.BarcodeType));
			}
			finally {
				// Runs even if the callback throws, so beeping is never left on after a scan.
				if (useBeepEnviro != null)
					useBeepEnviro.EnableBeep = false;
			}
		}

		public void enableScanner(bool ena) {
			// The _scannerActive flag stops a second Enable and a double subscription. Either flag
			// being false turns an active scanner off.
			if (AllowUseScanner & ena) {
				if (!this._scannerActive) {
					this._scanner.Enable();
					this._scanner.OnScanDataCollected += this._scannedDataCollectedRaw;
					this._scannerActive = true;
				}
			}
			else {
				if (this._scannerActive) {
					this._scanner.Disable();
					this._scanner.OnScanDataCollected -= this._scannedDataCollectedRaw;
					this._scannerActive = false;
				}
			}
		}

		public string EntryBarCodePlaceholder {
			get => AllowUseScanner ? rscMessages.QualityControlPage_EnterCode1 : rscMessages.QualityControlPage_EnterCode2;
		}

		public async void startScan() {
			// The page model is passed so the scanner can present its reading UI.
			await _scanner.Read(_pageModel);
		}
	}
}
