/*
 * Acts as the dispatcher for codes and navigation buttons: each scan, typed code or button becomes
 * a getStatus request over IBt. The reply decides which page to push or which alert to show.
 * getCurrentDWStatus checks that quality control is active and that the interface versions match
 * before it routes to the product, package or container page. After a package or container page is
 * pushed, _pagePushed and the data returned through ReverseInit let ViewIsAppearing open that page
 * type again on return.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Permissions = Xamarin.Essentials.Permissions;

namespace BELMEZA.Scan.PageModels
{
	/// <summary>
	/// Anzeige des Quality Control Status gemäss Angabe im Barcode.
	/// </summary>
	public class QualityControlPageModel : FreshMvvm.FreshBasePageModel
	{
		/// <summary>
		/// Page that getCurrentDWStatus should open. With Default, the reply decides, and a package
		/// wins over a container.
		/// </summary>
		enum preferredPageT
		{
			Default,
			FacContainer,
			FacPackage,
		}

		private IDwUserDialogs _userDialogsInstance;
		/// <summary>
		/// Both services are resolved from the FreshMvvm container on first use and then cached.
		/// </summary>
		private IDwUserDialogs _userDialogs => _userDialogsInstance ?? (_userDialogsInstance = FreshMvvm.FreshIOC.Container.Resolve<IDwUserDialogs>());
		private IBt _btInstance;
		private IBt _bt => _btInstance ?? (_btInstance = FreshMvvm.FreshIOC.Container.Resolve<IBt>());
		private ScannerHandler _scannerHandler;
		private String _itemBarcode;
		/// <summary>
		/// Set on the first appearance and never reset. ScannerEnabled uses it to decide whether to
		/// switch the scanner at once.
		/// </summary>
		private bool _viewAppeared;
		/// <summary>
		/// Set after a package or container page is pushed; the next ViewIsAppearing consumes it.
		/// </summary>
		private bool _pagePushed;
		private PageNavigationInfo _pageNavigationInfo;
		private string _entryBarCodePlaceholder;

		#region overrides

		public override void Init(object initData)
		{
			base.Init(initData);
			
			_scannerHandler = new ScannerHandler(ScannedDataCollected, this);
		}

		public override void ReverseInit(object returnedData)
		{
			// When we use CoreMethodsPushPageModel to navigate back (e.g. in the done button), it calls the ReverseInit call.
			base.ReverseInit(returnedData);

			// Accepts a PageNavigationInfo or a bare BTSFacPackage; any other value clears the
			// pending navigation.
			var navigationInfo = returnedData as PageNavigationInfo;
			if (navigationInfo != null)
				_pageNavigationInfo = navigationInfo;
			else //nur für die alten Files, in denen das FacPAckage direckt als Parameter mitkam.
			{
				var facPackage = returnedData as BTSFacPackage;
				if (facPackage != null)
					_pageNavigationInfo = new PageNavigationInfo() {targetPageType = PageNavigationInfo.TargetPageT.FacPackage, facPackage = facPackage};
				else
					_pageNavigationInfo = null;
			}
		}

		protected override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e); 
			
			if (!_viewAppeared)
			{
				_viewAppeared = true;
			}
			
			_scannerHandler.enableScanner(true);
			// Runs only after this model pushed a page. The pending info opens its page type again
			// through a fresh status request, and the info is cleared so the redirect happens
			// once.
			if (_pagePushed)
			{
				_pagePushed = false;
				if (_pageNavigationInfo != null)
				{
					switch (_pageNavigationInfo.targetPageType)
					{
						case PageNavigationInfo.TargetPageT.FacContainer:
							await showFacContainerPage(_pageNavigationInfo.facContainer);
							break;
						case PageNavigationInfo.TargetPageT.FacPackage:
							await showFacPackagePage(_pageNavigationInfo.facPackage);
							break;
					}

					_pageNavigationInfo = null;
				}
			}
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			base.ViewIsDisappearing(sender, e);
			_scannerHandler.enableScanner(false);
		}
		#endregion

		#region CompletionHandlers
		public ICommand GoToFacContainerCommand => new Command(async () =>
			await getCurrentDWStatus(preferredPage: preferredPageT.FacContainer));

		public ICommand SelectFacPackageCommand => new Command(async () =>
			await getCurrentDWStatus(preferredPage: preferredPageT.FacPackage));

		/// <summary>
		/// Opens the product page empty and without a package, so Checked stays disabled there.
		/// </summary>
		public ICommand SelectFacProductCommand => new Command(async () =>
			await CoreMethods.PushPageModel<FacProductPageModel>(new FacProductPageModel.InitParam(){facPackageName = null, facProduct = null}));

		public ICommand ReconnectCommand => new Command(async () =>
			await getCurrentDWStatus());

		/// <summary>Code was manually entered</summary> 
		public ICommand CodeEnteredManual => new Command(async () =>
		{
			if (ItemBarcode.IsNotNullOrEmpty())
				await getCurrentDWStatus(ItemBarcode);
		});
		#endregion

		private async void ScannedDataCollected(Barcode barcode)
		{
			ItemBarcode = barcode.Data;
			await getCurrentDWStatus(barcode.Data);
		}


		private async Task getCurrentDWStatus(String scannedCode = null, preferredPageT preferredPage = preferredPageT.Default)
		{
			try
			{
				// Without an active Bluetooth link, only a toast asks the user to connect.
				if (_bt.BtActive)
				{
					int stat = 0;
					BTNotConnectedException ex = null;
					try
					{
						BTSGetStatus status = await _bt.request<BTSGetStatus>(BTSCommand.getStatus, scannedCode!=null?new BTSGetObject(){scannerCode = scannedCode} : null);

						// The reply is checked in this order: quality control active, interface
						// version, product, server message, package, container.
						if (status == null || !status.qsActive)
							await _userDialogs.AlertAsync(rscMessages.qualityControlNotActive);
						else
						{
							if (status.interfaceVersion != cBtCommunication.INTERFACE_VERSION)
							{
								// Both versions are parsed with the invariant culture, so a dot
								// decimal separator works under any device locale. Example: local
								// 1.2 and reply 1.1 show the downgrade alert. A parse failure
								// falls through to the outer catch.
								var currentInterfaceVersion = Double.Parse(cBtCommunication.INTERFACE_VERSION, CultureInfo.InvariantCulture);
								var targetInterfaceVersion = Double.Parse(status.interfaceVersion, CultureInfo.InvariantCulture);
								if (targetInterfaceVersion < currentInterfaceVersion)
									await _userDialogs.AlertAsync(rscMessages.invalidInterfaceVersion_downgrade);
								else if (targetInterfaceVersion > currentInterfaceVersion)
									await _userDialogs.AlertAsync(rscMessages.invalidInterfaceVersion_update);
							}
							else if (status.facProduct != null)
							{
								var facProduct = new FacProduct(status.facProduct);
								await CoreMethods.PushPageModel<FacProductPageModel>(new FacProductPageModel.InitParam(){facPackageName = null, facProduct = facProduct});
							}
							else if (!String.IsNullOrEmpty(status.msg))
								await _userDialogs.AlertAsync(status.msg);
							else if (preferredPage==preferredPageT.FacPackage || (status.facPackage!=null && preferredPage==preferredPageT.Default))
							{
									await CoreMethods.PushPageModel<FacPackagePageModel>(status.facPackage);
									_pagePushed = true;
							}
							else if (preferredPage==preferredPageT.FacContainer || (status.facContainer!=null && preferredPage==preferredPageT.Default))
							{
								await CoreMethods.PushPageModel<FacContainerPageModel>(status.facContainer);
								_pagePushed = true;
							}
						}
					}
					catch (BTNotConnectedException ex2)
					{
						ex=ex2;
						stat=1;
						
					}
					
					
					// A lost connection shows its error code in a connection alert; other
					// exceptions reach the generic error alert below.
					if(stat==1)
						await _userDialogs.AlertAsync(string.Format(rscMessages.QualityControlPage_noDwProjectConnection, ex.ErrorCode), rscMessages.ConnectionError);
				}
				else
					_userDialogs.Toast(rscMessages.QualityControlPage_createConnection);
			}
			catch (Exception ex)
			{
				await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
			}
		}

		private async Task showFacPackagePage(BTSFacPackage facPackage)
        {
            // The passed package is not used. A fresh request that prefers FacPackage reloads the
            // data, and _pagePushed is set again so the next return repeats this.
            await getCurrentDWStatus(preferredPage:preferredPageT.FacPackage);

			_pagePushed = true;
        }
		
		private async Task showFacContainerPage(BTSFacContainer facContainer)
		{
			await getCurrentDWStatus(preferredPage:preferredPageT.FacContainer);

			_pagePushed = true;
        }
		
		

		#region accessors
		public String EntryBarCodePlaceholder
		{
			set
			{
				_entryBarCodePlaceholder = value;
				RaisePropertyChanged(nameof(EntryBarCodePlaceholder));
			}
			get => _entryBarCodePlaceholder;
		}
		
		/// <summary>
		/// Changes the global scanner permission. The scanner is switched immediately only after
		/// the view has appeared, and the placeholder text is refreshed from the handler.
		/// </summary>
		public Boolean ScannerEnabled
		{
			get => _scannerHandler.AllowUseScanner;
			set
			{
				_scannerHandler.globalAllowUseScanner(value);
				if (_viewAppeared)
					_scannerHandler.enableScanner(value);

				EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
				RaisePropertyChanged(nameof(ScannerEnabled));
			}
		}

		public String ItemBarcode
		{
			get => _itemBarcode;
			set
			{
				_itemBarcode = value;
				RaisePropertyChanged(nameof(ItemBarcode));
			}
		}
		#endregion
	}
}
