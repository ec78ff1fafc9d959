/*
 * Shows one factory product on a scanner device and lets the user change its status, its package
 * membership, its description, its label and its photo. A product name arrives from the hardware
 * scanner through ScannerHandler or from manual entry. Each lookup or change is sent as a request
 * over IBt, and an OK reply is merged into the shared _facProduct by setFacProductData, which
 * refreshes the bound properties and the status label. Init must run before any property is read,
 * because most accessors dereference _facProduct or the scanner handler. Status None marks the
 * empty page.
 */
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Windows.Input;
using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.PageModels
{
	/// <summary>
	/// FreshMvvm creates this model with both services passed to the constructor, then passes an
	/// InitParam to Init.
	/// </summary>
	public class FacProductPageModel : FreshMvvm.FreshBasePageModel
	{
		/// <summary>
		/// Navigation argument for Init. A null facPackageName means no package is open, which
		/// keeps the Checked button disabled. A null facProduct opens the page empty.
		/// </summary>
		public class InitParam
		{
			public string facPackageName;
			public FacProduct facProduct;
		}
		private IDwUserDialogs _userDialogs;
		private IBt _bt;
		private ScannerHandler _scannerHandler;
		/// <summary>
		/// Starts true, but Init overwrites it with the stored preference.
		/// </summary>
		private bool _infoVisible = true;
		private string _facPackageName;
		private FacProduct _facProduct;
		private string _entryBarCodePlaceholder;
		private string _facProductStatusName;
		private string _facProductDescription;

		/// <summary>
		/// All four button flags start enabled until init, a lookup or setStatusName recomputes
		/// them.
		/// </summary>
		private bool _statusCheckedEnabled = true;
		private bool _statusStoredEnabled = true;
		private bool _statusFailedEnabled = true;
		private bool _statusRemoveEnabled = true;

		private Color _statusTextColor;
		private string _photoPath;

		public FacProductPageModel(IDwUserDialogs userDialogs, IBt bt)
		{
			_userDialogs = userDialogs;
			_bt = bt;
		}

		#region overrides
		public override void Init(object initData)
		{
			base.Init(initData);

			// The handler must exist before the lifecycle overrides or AllowEnterName run, because
			// they call enableScanner on it.
			_scannerHandler = new ScannerHandler(ScannedDataCollected, this);
			EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

			// Assignment runs right to left: the field takes the stored value first, so the
			// InfoVisible setter sees no change and skips the preference write, but it still
			// notifies the view.
			InfoVisible = _infoVisible = Preferences.Get("InfoVisibleFacProduct", true, "BELMEZA.scan");

			// Init requires an InitParam; any other argument fails at this cast.
			var arg = (InitParam)initData;
			FacPackageName = arg.facPackageName;
			var fp = arg.facProduct;
			// Status None marks "no product loaded". AllowEnterName and the status buttons
			// derive from it.
			if (fp == null)
			{
				fp = new FacProduct();
				fp.Status = FacProductStatusT.None;
			}

			init(fp);
		}

		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);

			// The scanner is switched on only while no product is loaded, so a scan cannot replace
			// a product being edited.
			if (AllowEnterName)
				_scannerHandler.enableScanner(true);
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			base.ViewIsDisappearing(sender, e);
			_scannerHandler.enableScanner(false);
		}
		#endregion

		#region CompletionHandlers
		/// <summary>
		/// init swaps in an empty None product without notifying the product fields. The explicit
		/// AllowEnterName assignment re-enables the scanner, and raisePropertyChangedAll refreshes
		/// the entries.
		/// </summary>
		public ICommand ChangeProductCommand => new Command(() =>
		{
			init(new FacProduct(){Status = FacProductStatusT.None});

			AllowEnterName = true;

			raisePropertyChangedAll();
		});

		/// <summary>
		/// Manual entry path: once the name resolves to a product, the scanner is switched off and
		/// AllowEnterName is re-raised.
		/// </summary>
		public ICommand EntryFacProductNameReturnCommand => new Command(async () =>
		{
			if (FacProductName.IsNotNullOrEmpty())
				if (await applyScannedCode(FacProductName))
					AllowEnterName = false;
		});

		/// <summary>
		/// Reloads the current product from the server. If the lookup fails, applyScannedCode has
		/// already cleared the name, and the page is reset to empty.
		/// </summary>
		public ICommand RequeryCommand => new Command(async () =>
		{
			if (FacProductName.IsNotNullOrEmpty())
				if (!await applyScannedCode(FacProductName))
					ChangeProductCommand.Execute(null);
		});

		public ICommand PrintProductLabelCommand => new Command(async () =>
		{
			if (FacProductName.IsNotNullOrEmpty())
				await printProductLabel();
			else
				await _userDialogs.AlertAsync(rscMessages.selectFacProduct);
		});

		/// <summary>
		/// The InfoVisible setter persists the toggled value.
		/// </summary>
		public ICommand ToggleInfoCommand => new Command(() => InfoVisible = !_infoVisible);

		/// <summary>
		/// Each status button goes through packProduct with the open package name; an empty product
		/// name returns false without sending a request.
		/// </summary>
		public ICommand setStatusCheckedCommand => new Command(async () =>
			await packProduct(FacProductName, FacProductStatusT.Checked));

		public ICommand SetStatusStoredCommand => new Command(async () =>
			await packProduct(FacProductName, FacProductStatusT.Stored));

		public ICommand SetStatusFailedCommand => new Command(async () =>
			await packProduct(FacProductName, FacProductStatusT.Failed));

		public ICommand UnPackCommand => new Command(async () =>
			await unpackProduct(FacProductName));

		public ICommand TxtDescriptionCompleted => new Command(async () =>
		{
			var newInput = this.FacProductDescription.Trim();
			// Compares the description entry field against the product's stored description; when
			// they are equal, no request is sent.
			if (_facProductDescription == _facProduct.FacProductDescription)
				return;

			// Sends the trimmed text. On an OK reply, the product and the entry field are reloaded
			// from the response; otherwise the edited text stays in the entry.
			var btsFacProduct = await _bt.requestEx<BTSFacProduct>(BTSCommand.setFacProductDescription,
				new BTSSetFacProductDescription()
				{
					scannerCode = this.FacProductName,
					facProductDescription = newInput
				});
			if (btsFacProduct != null && btsFacProduct.result == BTSResult.OK)
			{
				setFacProductData(btsFacProduct);
			}
		});

		public ICommand TakePhotoCommand => new Command(async () =>
		{
			if (FacProductName.IsNotNullOrEmpty())
				await TakePhotoCreateLink();
		});
		#endregion

		/// <summary>
		/// Scanner callback; it takes the same path as manual entry.
		/// </summary>
		private async void ScannedDataCollected(Barcode barcode)
		{
			if (await applyScannedCode(barcode.Data))
				AllowEnterName = false;
		}

		/// <summary>
		/// Scanned code soll als FacProduct behandelt werden
		/// </summary>
		/// <param name="scannedCode"></param>
		/// <returns>true wenn Code als FacProduct identifiziert wurde und bearbeitet werden soll</returns>
		private async Task<bool> applyScannedCode(String scannedCode)
		{
			// getFacProductInfo lookup: a null reply or any result other than OK counts as not
			// found.
			var btsFacProduct = await _bt.requestEx<BTSFacProduct>(BTSCommand.getFacProductInfo, new BTSGetObject() { scannerCode = scannedCode });
			if (btsFacProduct != null && btsFacProduct.result == BTSResult.OK)
			{
				setFacProductData(btsFacProduct);

				// Checked needs an open package, but Stored and Failed are enabled for every
				// product found.
				StatusCheckedEnabled = _facPackageName != null;
				StatusStoredEnabled = true;
				StatusFailedEnabled = true;

				return true;
			}

			// Writes null into _facProduct.Name and notifies the entry.
			FacProductName = null;
			return false;
		}

		/// <summary>
		/// Asks the server to set the product's status within FacPackageName. On an OK reply it
		/// reloads the page from the returned product and returns true. Button enablement is not
		/// recomputed here.
		/// </summary>
		private async Task<bool> packProduct(String facProductName, FacProductStatusT newFacProductStatus)
		{
			if (String.IsNullOrEmpty(facProductName))
				return false;

			var btsFacProduct = await _bt.requestEx<BTSFacProduct>(BTSCommand.packProduct, new BTSPackProductRequest()
			{
				scannerCode = facProductName,
				packageName = FacPackageName,
				status = newFacProductStatus
			});
			if (btsFacProduct != null && btsFacProduct.result == BTSResult.OK)
			{
				setFacProductData(btsFacProduct);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Asks the server to remove the product from its package, reloading the page on an OK
		/// reply; returns whether that happened.
		/// </summary>
		private async Task<bool> unpackProduct(String facProductName)
		{
			if (String.IsNullOrEmpty(facProductName))
				return false;

			var btsFacProduct = await _bt.requestEx<BTSFacProduct>(BTSCommand.unpackProduct, new BTSGetObject() { scannerCode = facProductName });
			if (btsFacProduct != null && btsFacProduct.result == BTSResult.OK)
			{
				setFacProductData(btsFacProduct);
				return true;
			}

			return false;
		}

		private async Task printProductLabel()
		{
			// The name is copied once, so the same value is both tested and sent.
			var facProductName = FacProductName;
			if (String.IsNullOrEmpty(facProductName))
				return;

			try
			{
				// The reply is not inspected. Only an exception from the request alerts the user
				// and resets the page.
				await _bt.requestEx<BTSBase>(BTSCommand.printFacLabel, new BTSGetObject()
				{
					scannerCode = facProductName,
					allowedObjectTypes = new FacProductObjectT[] { FacProductObjectT.FacProduct }
				});
			}
			catch (Exception ex)
			{
				await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
				// An empty product resets the page; init dereferences its argument, so it takes no
				// null.
				init(new FacProduct());
			}
		}

		/// <summary>
		/// Replaces the product object and recomputes the buttons, but raises no change
		/// notification for the product fields. Example: a None product disables all three status
		/// buttons; a Stored product with no open package enables Stored and Failed and disables
		/// Checked.
		/// </summary>
		private void init(FacProduct facProduct)
		{
			_facProduct = facProduct;
			_facProductDescription = _facProduct.FacProductDescription;

			var scannedDataValid = _facProduct.Status != FacProductStatusT.None;

			StatusCheckedEnabled = scannedDataValid && _facPackageName != null;
			StatusStoredEnabled = scannedDataValid;
			StatusFailedEnabled = scannedDataValid;

			setStatusName();
		}

		/// <summary>
		/// Maps the status to a localized label and a colour. Checked is green, Failed red, Stored
		/// brown, and Q1, Q2 and Shipped dark gray. Any other value shows its enum name in dark
		/// gray.
		/// </summary>
		private void setStatusName()
		{
			Color statusTextColor = Color.DarkGray;
			if (_facProduct == null)
				FacProductStatusName = null;
			else
			{
				switch (_facProduct.Status)
				{
					case FacProductStatusT.Checked:
						FacProductStatusName = rscMessages.FacProductStatus_Checked;
						statusTextColor = Color.Green;
						break;
					case FacProductStatusT.Q1:
						FacProductStatusName = rscMessages.FacProductStatus_Q1;
						break;
					case FacProductStatusT.Q2:
						FacProductStatusName = rscMessages.FacProductStatus_Q2;
						break;
					case FacProductStatusT.Failed:
						FacProductStatusName = rscMessages.FacProductStatus_Failed;
						statusTextColor = Color.Red;
						break;
					case FacProductStatusT.Shipped:
						FacProductStatusName = rscMessages.FacProductStatus_Shipped;
						break;
					case FacProductStatusT.Stored:
						FacProductStatusName = rscMessages.FacProductStatus_Stored;
						statusTextColor = Color.Brown;
						break;
					default:
						FacProductStatusName = _facProduct.Status.ToString();
						break;
				}
			}

			// Remove is offered only when the product already belongs to a package.
			StatusRemoveEnabled = _facProduct.FacPackageName != null;

			StatusTextColor = statusTextColor;
		}

		#region accessors
		/// <summary>
		/// Reads and writes straight through to _facProduct, so it needs Init to have run.
		/// </summary>
		public string FacProductName
		{
			get => _facProduct.Name;
			set
			{
				_facProduct.Name = value;
				RaisePropertyChanged(nameof(FacProductName));
			}
		}

		public String EntryBarCodePlaceholder
		{
			set => _entryBarCodePlaceholder = value;
			get => _entryBarCodePlaceholder;
		}

		public Boolean InfoVisible
		{
			set
			{
				// The preference is written only when the value changes, but the view is always
				// notified.
				if (_infoVisible != value)
					Preferences.Set("InfoVisibleFacProduct", value, "BELMEZA.scan");

				_infoVisible = value;
				RaisePropertyChanged(nameof(InfoVisible));
			}
			get => _infoVisible;
		}

		public String FacProductPackageName
		{
			get => _facProduct.FacPackageName;
			set
			{
				_facProduct.FacPackageName = value;
				RaisePropertyChanged(nameof(FacProductPackageName));
			}
		}

		public String FacProductDescription
		{
			get => _facProductDescription;
			set
			{
				_facProductDescription = value;
				RaisePropertyChanged(nameof(FacProductDescription));
			}
		}

		/// <summary>
		/// Derived from FacPackageName. The FacPackageName setter raises no change notification for
		/// this property or for LblChangeText.
		/// </summary>
		public Boolean HasCurrentPackage
		{
			get => FacPackageName != null;
		}

		public string FacPackageName
		{
			set
			{
				_facPackageName = value;
				RaisePropertyChanged(nameof(FacPackageName));
			}
			get => _facPackageName;
		}

		public Color StatusTextColor
		{
			get => _statusTextColor;
			set
			{
				_statusTextColor = value;
				RaisePropertyChanged(nameof(StatusTextColor));
			}
		}

		///<summary>Auf der Page sichtbare Daten</summary> 
		public FacProduct FacProduct
		{
			get => _facProduct;
			set
			{
				_facProduct = value;
				RaisePropertyChanged();
			}
		}

		public String ProductCode
		{
			get => _facProduct.ProductCode;
		}


		public String ProductName
		{
			get => _facProduct.ProductName;
		}


		public Boolean AllowEnterName
		{
			// The getter is derived from status, and the setter only switches the scanner.
			// Assigning false while status is None still leaves name entry enabled in the UI.
			get => _facProduct.Status == FacProductStatusT.None;
			set
			{
				_scannerHandler.enableScanner(value);
				RaisePropertyChanged(nameof(AllowEnterName));
			}
		}

		public String FacProductStatusName
		{
			get => _facProductStatusName;
			set
			{
				_facProductStatusName = value;
				RaisePropertyChanged(nameof(FacProductStatusName));
			}
		}

		public String LblChangeText
		{
			get => HasCurrentPackage ? rscMessages.lblCurrentPackage : rscMessages.lblChange;
		}

		///<summary>Verwalten, ob der Status auf checked(geprüft) gesetzt werden darf</summary> 
		public Boolean StatusCheckedEnabled
		{
			get => _statusCheckedEnabled;
			set
			{
				_statusCheckedEnabled = value;
				RaisePropertyChanged(nameof(StatusCheckedEnabled));
			}
		}

		///<summary>Verwalten, ob der Status auf stored(gelagert) gesetzt werden darf</summary> 
		public Boolean StatusStoredEnabled
		{
			get => _statusStoredEnabled;
			set
			{
				_statusStoredEnabled = value;
				RaisePropertyChanged(nameof(StatusStoredEnabled));
			}
		}

		///<summary>Verwalten, ob der Status auf failed(nicht OK) gesetzt werden darf</summary> 
		public Boolean StatusFailedEnabled
		{
			get => _statusFailedEnabled;
			set
			{
				_statusFailedEnabled = value;
				RaisePropertyChanged(nameof(StatusFailedEnabled));
			}
		}

		///<summary>Verwalten, ob wieder aus dem Lieferschein entfernt werden darf</summary> 
		public Boolean StatusRemoveEnabled
		{
			get => _statusRemoveEnabled;
			set
			{
				_statusRemoveEnabled = value;
				RaisePropertyChanged(nameof(StatusRemoveEnabled));
			}
		}
		#endregion


		/// <summary>
		/// Fills the existing product object in place and resyncs the editable description copy. It
		/// then refreshes the bound fields and the status label, including Remove. The other three
		/// button flags are left to the callers.
		/// </summary>
		private void setFacProductData(BTSFacProduct btsFacProduct)
		{
			_facProduct.fill(btsFacProduct);
			_facProductDescription = _facProduct.FacProductDescription;
			raisePropertyChangedAll();
			setStatusName();
		}

		/// <summary>
		/// The notifications are grouped in one CoreMethods batch. ProductCode and ProductName have
		/// no setters, so they are refreshed only here.
		/// </summary>
		private void raisePropertyChangedAll()
		{
			this.CoreMethods.BatchBegin();
			RaisePropertyChanged(nameof(FacProductName));
			RaisePropertyChanged(nameof(ProductCode));
			RaisePropertyChanged(nameof(ProductName));
			RaisePropertyChanged(nameof(FacProductPackageName));
			RaisePropertyChanged(nameof(FacProductDescription));
			this.CoreMethods.BatchCommit();
		}

        /// <summary>
        /// LoadPhotoAsync sets this to the local copy's path, or to null on cancel; the setter
        /// raises no notification.
        /// </summary>
        public string PhotoPath
        {
            get => _photoPath;
            set
            {
                _photoPath = value;
            }
        }

		/// <summary>
		/// Captures a photo and announces it with a sendPhoto request that carries its byte size.
		/// After an OK reply, it writes the raw bytes to _bt.Stream while a progress dialog is
		/// shown.
		/// </summary>
		async Task TakePhotoCreateLink()
		{
			try
			{
				var photo = await TakePhotoAsync();
				if (photo != null)
				{
					using (var photoStream = await photo.OpenReadAsync())
					{
						var btsBase = await _bt.requestEx<BTSBase>(BTSCommand.sendPhoto, new BTSSendPhoto()
							{scannerCode = FacProductName, otParent = FacProductObjectT.FacProduct, sz = photoStream.Length});
						// A null reply or a non-OK result ends without a message, and both photo
						// files remain.
						if (btsBase != null)
						{
							if (btsBase.result == BTSResult.OK)
							{
								try
								{
									using (var progress = _userDialogs.Progress(rscMessages.uploadPhoto))
									{
										progress.PercentComplete = 0;
										var cntTotal = (int)photoStream.Length;
										var cntSent = 0;
										while (true)
										{
											// The file is sent in chunks of at most 800 bytes; a
											// zero-length read means the end of the stream.
											byte[] bytes = new byte[800];
											int sz = await photoStream.ReadAsync(bytes, 0, bytes.Length);
											if (sz == 0)
												break;
											_bt.Stream.Write(bytes, 0, sz);
											cntSent += sz;
											// Multiplying before dividing keeps whole percentages.
											// Example: a 2000-byte photo goes out as 800, 800 and
											// 400 bytes, showing 40, 80 and 100 percent.
											progress.PercentComplete = (cntSent * 100) / cntTotal;
										}
									}

									// The captured file and its local copy are deleted only after a
									// complete send. A failure during sending also lands in the
									// "Cannot delete" toast.
									System.IO.File.Delete(photo.FullPath);
									System.IO.File.Delete(PhotoPath);
								}
								catch (Exception e)
								{
									_userDialogs.Toast("Cannot delete file "+photo.FullPath, TimeSpan.FromSeconds(15));
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				_userDialogs.Toast("Photo error "+ex.Message, TimeSpan.FromSeconds(15));
			}
		}

		/// <summary>
		/// Any exception from capturing or copying is swallowed, and the method returns null, so
		/// the caller behaves as if no photo was taken.
		/// </summary>
		async Task<FileResult> TakePhotoAsync()
		{
			try
			{
				var photo = await MediaPicker.CapturePhotoAsync();
				await LoadPhotoAsync(photo);
				return photo;
			}
			catch
			{
			}
			return null;
		}

		async Task LoadPhotoAsync(FileResult photo)
		{
			// canceled
			if (photo == null)
			{
				PhotoPath = null;
				return;
			}
			// save the file into local storage
			var newFile = System.IO.Path.Combine(FileSystem.AppDataDirectory, photo.FileName);
			using (var stream = await photo.OpenReadAsync())
			using (var newStream = new System.IO.FileStream(newFile, System.IO.FileMode.Create))
				await stream.CopyToAsync(newStream);

			PhotoPath = newFile;
		}
    }
}
