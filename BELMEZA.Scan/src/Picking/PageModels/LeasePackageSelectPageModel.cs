/*
 * Lists the lease packages held in the local picking SQLite database and lets the user pick one by
 * tapping it or by scanning or typing its code. The ModelParam handed to Init sets the mode: a
 * DisplayColloId of zero is select mode, where the chosen package is written back into that
 * parameter and the page is popped; any other value shows one collo's packages, and tapping one
 * opens a material page. ViewIsAppearing reloads the list on every appearance and turns the
 * scanner on, and ViewIsDisappearing turns it off. In select mode a code not found locally is
 * fetched from the server, checked against project and transport, stored locally and then
 * returned.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using FreshMvvm;

using SQLite;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.Pages;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Common;

namespace BELMEZA.Scan.Picking.PageModels
{
	public class LeasePackageSelectPageModel : FreshBasePageModel
	{
		IDwUserDialogs _userDialogs;
		IDocumentCache _documentCache;
		IPickingDb _pickingDb;
		IDwWcf _dwWcf;
		ScannerHandler _scannerHandler;

		/// <summary>
		/// Mirrors a stored preference read in Init; filters the list in LoadLeasePackages when not
		/// in display mode.
		/// </summary>
		bool _hidePackageInColli;

		/// <summary>
		/// Set when a material page is pushed and cleared on the next ViewIsAppearing.
		/// </summary>
		MaterialPageModel.ModelParam _materialPageModelParam;
		LeasePackage _selectedLeasePackage;

		public DWObservableCollection<LeasePackage> LeasePackages { get; private set; }

		/// <summary>
		/// Taken from Init's data with "as"; most members dereference it without a null check, so
		/// Init must receive a ModelParam.
		/// </summary>
		ModelParam _modelParam;
		/// <summary>
		/// Makes the menu-item hiding in ViewIsAppearing run only on the first appearance.
		/// </summary>
		bool _viewAppeared;

		const string prefixLeasePackageCache = "leasePackage_";


		public LeasePackageSelectPageModel(IDwUserDialogs userDialogs, IDwWcf iDwWcf, IDocumentCache documentCache, IPickingDb pickingDb)
		{
			_userDialogs = userDialogs;
			_dwWcf = iDwWcf;
			_documentCache = documentCache;
			_pickingDb = pickingDb;
			LeasePackages = new DWObservableCollection<LeasePackage>(false, null);
			// Clear and AddRange both raise this, so the count text is refreshed after every
			// reload.
			LeasePackages.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(LeasePackagesLoadedText));
		}

		public override void Init(object initData)
		{
			base.Init(initData);

			// The scanner handler is created here, so Init must run before the page appears or
			// disappears.
			_scannerHandler = new ScannerHandler(ScannedDataCollected, this);
			EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

			// The field is assigned first, so the setter sees no change and skips rewriting the
			// preference but still raises PropertyChanged.
			InfoVisible = _infoVisible = Preferences.Get("InfoVisibleLeasePackageSelect", true, "BELMEZA.scan");

			_modelParam = initData as ModelParam;

			_hidePackageInColli = Preferences.Get("SelectLeasePackage_HidePackageInColli", false, "BELMEZA.scan");
		}

		/// <summary>
		/// A package returned by the create page is handed straight to the caller, which pops this
		/// page as well.
		/// </summary>
		public override async void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);

			if (returnedData is CreateLeasePackagePageModel.ModelParam createModelParam)
			{
				if (createModelParam.NewLeasePackage is LeasePackage lp)
					await returnSelectedLeasePackage(lp);
			}
		}

		protected async override void ViewIsAppearing(object sender, EventArgs e)
		{
			// The list is reloaded before the scanner is enabled, so scans are matched against
			// current data.
			await LoadLeasePackages();

			_scannerHandler.enableScanner(true);

			base.ViewIsAppearing(sender, e);

			if (!_viewAppeared)
			{
				_viewAppeared = true;

				// Display mode hides the "hide packages in collo" item, and select mode hides the
				// collo label print item.
				var page = (LeasePackageSelectPage)CurrentPage;

				if (DisplayMode)
				{
					page.hideMmiHidePackagesOnColli();
				}
				else
				{
					page.hideMmiPrintColloLabel();
				}
			}

			if (_materialPageModelParam != null)
			{
				_materialPageModelParam = null;
			}

			// Scroll to selected LeasePackage

			if (SelectedLeasePackage?.Valid ?? false)
			 	((LeasePackageSelectPage)CurrentPage).scrollTo(SelectedLeasePackage);
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			base.ViewIsDisappearing(sender, e);
			_scannerHandler.enableScanner(false);
		}

		bool _infoVisible = true;
		public bool InfoVisible
		{
			get => _infoVisible;
			set
			{
				// The preference is written only on a real change, but PropertyChanged is raised
				// on every set.
				if (_infoVisible != value)
				{
					Preferences.Set("InfoVisibleLeasePackageSelect", value, "BELMEZA.scan");
				}
				_infoVisible = value;
				RaisePropertyChanged(nameof(InfoVisible));
			}
		}

		public string EntryBarCodePlaceholder { get; set; } = rscMessages.scanLeasePackageCodePlaceholder;

		public bool SelectMode => _modelParam.DisplayColloId == 0;
		public bool DisplayMode => _modelParam.DisplayColloId != 0;

		/// <summary>
		/// Creating a package needs a transport or a pick request; both ids at zero or below
		/// disable it.
		/// </summary>
		public bool CanCreateLeasePackage => (_modelParam.TransportId > 0) || (_modelParam.PickRequestId > 0);

		public string PageHeader => _modelParam.Header;

		string _leasePackageCode;
		public string ScannerCode
		{
			get => _leasePackageCode;
			set
			{
				_leasePackageCode = value;
				RaisePropertyChanged(nameof(ScannerCode));
			}
		}

		public LeasePackage SelectedLeasePackage
		{
			get => _selectedLeasePackage;
			set
			{
				// Null is replaced with an empty LeasePackage so the scroll check in
				// ViewIsAppearing and the bindings get an object after any explicit set.
				if (value == null)
					_selectedLeasePackage = new LeasePackage();
				else if (value != _selectedLeasePackage)
					_selectedLeasePackage = value;

				RaisePropertyChanged(nameof(SelectedLeasePackage));
			}
		}

		public string LeasePackagesLoadedText
		{
			get
			{
				var sb = new StringBuilder();
				// With 10 loaded packages, 3 of them in a collo (ColloId not 0), the format
				// receives 10 and 3.
				sb.AppendFormat(rscMessages.cntLeasePackages, LeasePackages.Count(), LeasePackages.Count(lp => lp.ColloId != 0));

				if (HidePackageInColli)
					sb.AppendFormat(" ({0})", rscMessages.filtered);

				return sb.ToString();
			}
		}

		public bool HidePackageInColli
		{
			get => _hidePackageInColli;
			// Raises no PropertyChanged; the toggle command reloads the list, and that reload
			// refreshes the count text.
			set
			{
				if (_hidePackageInColli != value)
				{
					_hidePackageInColli = value;
					Preferences.Set("SelectLeasePackage_HidePackageInColli", value, "BELMEZA.scan");
				}
			}
		}

		#region COMMANDS


		/// <summary>
		/// Each read of a command property builds a new command instance.
		/// </summary>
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
					if (!string.IsNullOrEmpty(ScannerCode))
						await evalCode(ScannerCode);
				});
			}
		}

		public IAsyncCommand<LeasePackage> LeasePackageTappedCommand
		{
			get
			{
				// In select mode a tap returns the package to the caller; in display mode it opens
				// that package's material.
				return new AsyncCommand<LeasePackage>(async leasePackage =>
				{
					if (SelectMode)
						await returnSelectedLeasePackage(leasePackage);
					else
						await displayLeasePackagePage(leasePackage);
				});
			}
		}

		public IAsyncCommand CreatePackageCommand
		{
			get
			{	
				return new AsyncCommand(async () =>
				{
					// The new package comes back through ReverseInit.
					await CoreMethods.PushPageModel<CreateLeasePackagePageModel>(new CreateLeasePackagePageModel.ModelParam(_modelParam), false, true);
				});
			}
		}

		public IAsyncCommand ToggleHidePackageInColli
		{
			get
			{
				return new AsyncCommand(async () =>
				{
					HidePackageInColli = !_hidePackageInColli;
					await LoadLeasePackages();
				});
			}
		}

		public IAsyncCommand PrintColloLabelCommand
		{
			get => new AsyncCommand(async () =>
			{
				await printColloLabel();
			});
		}

		#endregion


		#region METHODS


		/// <summary>
		/// Async void scanner callback, so exceptions are caught and shown here rather than left
		/// unobserved.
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
			catch (Exception exc)
			{
				await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
			}
		}

		/// <summary>
		/// Returns true only when a package was handed back to the caller. Display mode only moves
		/// the selection to a local match and returns false.
		/// </summary>
		async ValueTask<bool> evalCode(string code)
		{
			if (string.IsNullOrEmpty(code))
				return false;

			// fast local search

			string uCode = code.ToUpper();
			// Both sides are upper-cased, so "ab12" matches "AB12"; packages with a null Code
			// never match.
			var localLeasePackage = LeasePackages.FirstOrDefault(lp => lp.Code?.ToUpper() == uCode);

			if (DisplayMode)
			{	
				if (localLeasePackage != null)
				{
					SelectedLeasePackage = localLeasePackage;
				}
			} 
			else
			{	
				if (localLeasePackage != null)
				{
					await returnSelectedLeasePackage(localLeasePackage);
					return true;
				}

				// remote for transport package

				try
				{
					_userDialogs.ShowLoading(rscMessages.BT_btCommunication);

					// This preference decides both whether logo hashes are requested and whether
					// logos are downloaded.
					bool showProductImages = Preferences.Get("ShowProductImages", true, "BELMEZA.scan");

					var btsReq = new BTSGetLeasePackageInfo()
					{
						leasePackageCode = code,
						includeColli = false,
						includeMaterial = true,
						includeTransports = false,
						includeProductLogo = showProductImages ? BTSIncludeLogo.Hash : BTSIncludeLogo.No
					};
					BTSLeasePackageInfo leasePackageInfo = await _dwWcf.AppDataRequest<BTSLeasePackageInfo>(BTSCommand.getLeasePackageInfo, btsReq);


					// Only the first package in the response is used.
					var btsLeasePackage = leasePackageInfo.leasePackages?.FirstOrDefault();
					if (btsLeasePackage != null)
					{
						// blackbox

						if (btsLeasePackage.isBlackBox)
							throw new DwException(rscMessages.BlackBoxPackage, DwException.SeverityT.Warning);

						// check Project

						if (btsLeasePackage.projectId != _modelParam.ProjectId)
							throw new DwException(string.Format(rscMessages.LeasePackageSelectPage_invalidProject, btsLeasePackage.projectCode, btsLeasePackage.projectName), DwException.SeverityT.Warning);

                		// check Transport/Request
						
						if ((btsLeasePackage.transportId != _modelParam.TransportId) && (btsLeasePackage.transportId != _modelParam.PickRequestId))
						{
							// The package belongs to neither this transport nor this pick request,
							// so that transport's code and name are fetched for the confirmation;
							// cancelling returns false and nothing is saved.
							var transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>(BTSCommand.getTransportInfo, new BTSGetTransportInfo
							{
								transportIds = new System.Collections.Generic.List<int> { btsLeasePackage.transportId },
								includeItems = false
							});

							var transport = transportInfo?.transports?.FirstOrDefault();
							bool bConfirm = await _userDialogs.ConfirmAsync(string.Format(rscMessages.LeasePackageSelectPage_foreignTransport, transport?.transportCode, transport?.transportName), true, rscMessages.Warning, rscMessages.OK, rscMessages.Cancel);
							if (!bConfirm)
								return false;
						}

						// download missing product logos

						if (btsLeasePackage.material != null)
						{
							if (showProductImages)
							{
								// This call is not awaited, so saving and returning go on while
								// logos load.
								_documentCache.LoadLogosAsync(btsLeasePackage.material.Select(m => new cItemLogoHash { item = sIdOt.FromBTSItem(m.productLogoItem), hash = m.productLogoHash }).ToList());
							}
						}

						// save locally: LeasePackages + PackageProducts

						var foreignLeasePackage = new LeasePackage(leasePackageInfo.leasePackages.First());
						// Upserting makes a later scan of the same code a local hit once the list
						// is reloaded.
						await _pickingDb.UpsertItem<LeasePackage>(foreignLeasePackage);

						if (btsLeasePackage.material != null)
						{
							var packageProducts = btsLeasePackage.material.Select(m => new PackageProduct(m)).ToList();
							await _pickingDb.UpsertItems<PackageProduct>(packageProducts);
						}

						// return LeasePackage

						await returnSelectedLeasePackage(foreignLeasePackage);
						return true;
					}

					// Reached when the server returns no package for the code.
					throw new DwException(rscMessages.LeasePackageSelectPage_unknownLeasePackageCode, DwException.SeverityT.Warning);
				}
				catch (DwException dwExc)
				{
					// Blackbox, wrong project and unknown code all reach here as warnings with
					// their own title.
					await _userDialogs.AlertAsync(dwExc.Message, true, dwExc.Title);
				}
				catch (Exception exc)
				{
					await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
				}
				finally
				{
					// Runs on every exit from the try, including the early return after a
					// cancelled confirmation.
					_userDialogs.HideLoading();
				}
			}

			return false;
		}

		/// <summary>
		/// Display mode loads every package of that collo, blackbox ones included. Otherwise
		/// blackbox packages are excluded, and with the filter on only packages outside any collo
		/// (ColloId 0) are kept.
		/// </summary>
		async Task LoadLeasePackages()
		{
			try
			{
				LeasePackages.Clear();

				AsyncTableQuery<LeasePackage> qLeasePackages;
				if (_modelParam.DisplayColloId != 0)
				{
					qLeasePackages = _pickingDb.conn.Table<LeasePackage>().Where(lp => lp.ColloId == _modelParam.DisplayColloId);
				}
				else if (_hidePackageInColli)
				{
					qLeasePackages = _pickingDb.conn.Table<LeasePackage>()
						.Where(lp => lp.ColloId == 0)
						.Where(lp => !lp.IsBlackBox);
				}
				else
				{
					qLeasePackages = _pickingDb.conn.Table<LeasePackage>()
						.Where(lp => !lp.IsBlackBox);
				}

				LeasePackages.AddRange(await qLeasePackages.ToListAsync(), false);
			}
			catch (Exception exc)
			{
				await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
			}
			finally
			{
				_userDialogs.HideLoading();
			}

			RaisePropertyChanged(nameof(LeasePackages));
		}

		/// <summary>
		/// Blackbox packages are refused with a warning; any other package is stored in the shared
		/// ModelParam, which is passed back to the previous page when this one is popped.
		/// </summary>
		async Task returnSelectedLeasePackage(LeasePackage leasePackage)
		{
			if (leasePackage.IsBlackBox)
			{
				await _userDialogs.AlertAsync(rscMessages.BlackBoxPackage, true, rscMessages.Warning);
				return;
			}

			_modelParam.SelectedLeasePackage = leasePackage;
			await CoreMethods.PopPageModel(_modelParam, false, true);
		}

		async Task displayLeasePackagePage(LeasePackage leasePackage)
		{
			if (leasePackage.IsBlackBox)
			{
				await _userDialogs.AlertAsync(rscMessages.BlackBoxPackage);
				return;
			}

			// Copies the shared parameter and adds the tapped package's id, so the material page
			// shows that package's products.
			_materialPageModelParam = new MaterialPageModel.ModelParam(_modelParam)
			{
				DisplayLeasePackageId = leasePackage.Id,
				Header = rscMessages.PackageProductPageHeader
			};
			await CoreMethods.PushPageModel<MaterialPageModel>(_materialPageModelParam, false, true);
		}

		/// <summary>
		/// Prints a warehouse label for the collo being displayed; the menu item is hidden in
		/// select mode.
		/// </summary>
		async Task printColloLabel()
		{
			try
			{
				_userDialogs.ShowLoading(rscMessages.BT_btCommunication);

				await _dwWcf.AppDataRequest<BTSBase>(BTSCommand.printWhLabel, new BTSPrint()
				{
					item = new BTSItem(_modelParam.DisplayColloId, FacProductObjectT.WhColli)
				});
			}
			catch (Exception exc)
			{
				await _userDialogs.AlertAsync(exc.Message, rscMessages.Error);
			}
			finally
			{
				_userDialogs.HideLoading();
			}
		}

        #endregion


        #region helper class


        /// <summary>
        /// Carries the header and the collo to show into this page and the chosen package back out
        /// to the caller.
        /// </summary>
        internal class ModelParam : PickPageModel.ModelParamBase
		{
			internal string Header;
			internal LeasePackage SelectedLeasePackage;
			/// <summary>
			/// Zero selects select mode; any other value is the collo whose packages are listed.
			/// </summary>
			internal int DisplayColloId;

			internal ModelParam(PickPageModel.ModelParamBase source) : base(source) { }
			internal ModelParam() : base() { }
		}

		#endregion
	}
}
