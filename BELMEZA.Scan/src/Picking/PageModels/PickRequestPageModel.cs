/*
 * Drives a picking screen for one pick request or transport, which shows its transport products,
 * lease packages and colli loaded from the local picking database. Codes from the scanner or from
 * manual entry go through evalCode, which matches them against the three lists and then opens a
 * detail page, shows an action sheet or moves items. Pages pushed with a ModelParam report back in
 * one of two ways: MaterialPageModel writes into _materialPageModelParam, which ViewIsAppearing
 * reads, and the create pages return data through ReverseInit. The shared _modelParam holds the
 * active collo and lease package targets that moves and uploads use. Init must run before the view
 * appears, because it creates the scanner handler and sets _modelParam.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using FreshMvvm;

using SQLite;

using Acr.UserDialogs;

using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Database.Models;

namespace BELMEZA.Scan.Picking.PageModels
{
	/// <summary>
	/// Holds the lists, selection, scan mode and assignment targets for the page; the collections
	/// are filled with notify: false, so the fill methods raise property changes themselves.
	/// </summary>
	public class PickRequestPageModel : FreshBasePageModel
	{
		/// <summary>
		/// Starts as true; Init replaces it with the value stored in preferences.
		/// </summary>
		private bool _infoVisible = true;

		private IDwUserDialogs _userDialogs;
		private IDwWcf _dwWcf;
		private IPickingDb _pickingDb;
		private ScannerHandler _scannerHandler;

		private string _entryBarCodePlaceholder;
		private string _scannerCode;
		/// <summary>
		/// Combines the Interactive and Fixed flags. Fixed pins Interactive on, so it survives each
		/// scan; without Fixed, Interactive is reset after every evaluated code.
		/// </summary>
		private ScanEvalInteractiveT _scanEvalInteractive;
		/// <summary>
		/// Persisted in preferences. When true, fillLeasePackages loads only packages with ColloId
		/// 0.
		/// </summary>
		private bool _hidePackageInColli;

		/// <summary>
		/// Navigation parameter for this page. It adds the pick request, background color and the
		/// most recently created or translated collo and package ids to the shared base parameter.
		/// </summary>
		internal class ModelParam : PickPageModel.ModelParamBase
		{
			internal PickRequest pickRequest;
			internal Xamarin.Forms.Color backColor;

			internal override int PickRequestId => pickRequest.Id;

			/// <summary>
			/// These are written together with ColloId or LeasePackageId whenever a new id becomes
			/// the active target, whether it comes from creation, a child page or an upload id
			/// translation.
			/// </summary>
			internal int newLeasePackageId;
			internal int newColloId;

			internal ModelParam(PickPageModel.ModelParamBase source) : base(source)
			{
			}
		}

		/// <summary>
		/// Init sets this from initData with an as cast, so the page must be given a ModelParam;
		/// nearly every property and query reads it.
		/// </summary>
		private ModelParam _modelParam;

		/// <summary>
		/// Makes sure the ColloIdChanged and LeasePackageIdChanged handlers are attached only on
		/// the first appearance, not again each time the page comes back into view.
		/// </summary>
		private bool _viewAppeared;

		public DWObservableCollection<TransportProduct> TransportProducts { get; private set; }
		public DWObservableCollection<LeasePackage> LeasePackages { get; private set; }
		public DWObservableCollection<Collo> Colli { get; private set; }

		/// <summary>
		/// The same object is handed to MaterialPageModel and kept here so the results it writes
		/// (new ids, modified, forceReturn, selection) can be read in ViewIsAppearing. It is then
		/// set to null.
		/// </summary>
		private MaterialPageModel.ModelParam _materialPageModelParam;

		private TransportProduct _selectedTransportProduct;
		private LeasePackage _selectedLeasePackage;
		private Collo _selectedCollo;

		public DWObservableCollection<PickTypeCarouselData> PickTypes { get; set; }
		/// <summary>
		/// Holds one of the three instances created in Init, or null before any selection;
		/// textColor compares its PickType.
		/// </summary>
		private PickTypeCarouselData _currentPickType;
		private PickTypeCarouselData _pickTypeTransportProduct;
		private PickTypeCarouselData _pickTypeLeasePackage;
		private PickTypeCarouselData _pickTypeColli;

		public PickRequestPageModel(IDwUserDialogs userDialogs, IDwWcf iDwWcf, IPickingDb pickingDb)
		{
			_userDialogs = userDialogs;
			_dwWcf = iDwWcf;
			_pickingDb = pickingDb;

			TransportProducts =
				new DWObservableCollection<TransportProduct>()
				{
				};

			// Keeps the summary text in step with single Add and Remove calls; bulk reloads use
			// notify: false and raise the text explicitly.
			TransportProducts.CollectionChanged +=
				delegate (object _, System.Collections.Specialized.NotifyCollectionChangedEventArgs _)
				{
					RaisePropertyChanged(nameof(MaterialsInTransportText));
				};

			LeasePackages =
				new DWObservableCollection<LeasePackage>()
				{
				};

			LeasePackages.CollectionChanged +=
				delegate (object _, System.Collections.Specialized.NotifyCollectionChangedEventArgs _)
				{
					RaisePropertyChanged(nameof(LeasePackagesInTransportText));
				};

			Colli =
				new DWObservableCollection<Collo>()
				{
				};

			Colli.CollectionChanged +=
				delegate (object _, System.Collections.Specialized.NotifyCollectionChangedEventArgs _)
				{
					RaisePropertyChanged(nameof(ColliInTransportText));
				};
		}

		/// <summary>
		/// Runs in this order: scanner handler, stored settings, carousel entries, parameter, and
		/// then the database fill. Fill has to come after _modelParam is assigned, because its
		/// queries filter on PickRequestId.
		/// </summary>
		public override async void Init(object initData)
		{
			base.Init(initData);

			_scannerHandler = new ScannerHandler(ScannedDataCollected, this);
			EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
			// The field is assigned before the property. The setter therefore sees no change and
			// does not write the value it just read back to preferences, yet it still raises the
			// change notifications.
			InfoVisible = _infoVisible = Preferences.Get("InfoVisiblePickRequest", true, "BELMEZA.scan");

			PickTypes =
				new DWObservableCollection<PickTypeCarouselData>()
				{
					(_pickTypeTransportProduct = new PickTypeCarouselData(this, PickTypeCarouselData.PickTypeT.TransportProduct)),
					(_pickTypeLeasePackage = new PickTypeCarouselData(this, PickTypeCarouselData.PickTypeT.LeasePackage)),
					(_pickTypeColli = new PickTypeCarouselData(this, PickTypeCarouselData.PickTypeT.Colli)),
				};

			_modelParam = initData as ModelParam;

			// Assigns the backing field directly, so the stored value is not written back.
			_hidePackageInColli = Preferences.Get(nameof(HidePackageInColli), false, "BELMEZA.scan");

			await fill();
		}

		/// <summary>
		/// Receives the result of the create pages. A newly created collo or package becomes the
		/// active target, is added to its list and is marked as recent. The non-forced saveChanges
		/// then uploads only when autoUpload is set.
		/// </summary>
		public override async void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);

			if (returnedData is CreateColloPageModel.ModelParam mCollo)
			{
				if (mCollo.NewCollo is Collo collo)
				{
					_modelParam.ColloId = _modelParam.newColloId = collo.Id;
					Colli.Add(collo);
					await _pickingDb.SetRecentItem(ItemTypeT.Collo, collo);
					await saveChanges();
				}
			}
			else if (returnedData is CreateLeasePackagePageModel.ModelParam mLeasePackage)
			{
				if (mLeasePackage.NewLeasePackage is LeasePackage leasePackage)
				{
					_modelParam.LeasePackageId = _modelParam.newLeasePackageId = leasePackage.Id;
					LeasePackages.Add(leasePackage);
					await _pickingDb.SetRecentItem(ItemTypeT.LeasePackage, leasePackage);
					await saveChanges();
				}
			}
		}

		/// <summary>
		/// Called on every appearance, including the return from pushed pages. The scanner is
		/// re-enabled here because ViewIsDisappearing disables it.
		/// </summary>
		protected override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);

			_scannerHandler.enableScanner(true);

			if (!_viewAppeared)
			{
				_viewAppeared = true;

				_modelParam.ColloIdChanged +=
					delegate (object _, EventArgs _)
					{
						RaisePropertyChanged(nameof(ColloAssignmentActive));
					};

				_modelParam.LeasePackageIdChanged +=
					delegate (object _, EventArgs _)
					{
						RaisePropertyChanged(nameof(LeasePackageAssignmentActive));
					};
			}

			// The type test works as a null check. The field is non-null only after
			// displayTransportProductPage or displayLeasePackagePage has pushed MaterialPageModel.
			if (_materialPageModelParam is MaterialPageModel.ModelParam)
			{
				// A value of 0 means the material page created no new collo, so the current target
				// stays.
				if (_materialPageModelParam.newColloId != 0)
				{
					_modelParam.ColloId = _modelParam.newColloId = _materialPageModelParam.newColloId;
				}

				if (_materialPageModelParam.newLeasePackageId != 0)
				{
					_modelParam.LeasePackageId = _modelParam.newLeasePackageId = _materialPageModelParam.newLeasePackageId;
				}

				// Pops this page at once, which skips the reload and the clearing of the field
				// below.
				if (_materialPageModelParam.forceReturn)
				{
					await CoreMethods.PopPageModel(false, true);
					return;
				}

				if (_materialPageModelParam.modified)
				{
					await fill();
				}

				// A value of -1 means no product was chosen. Otherwise the product is looked up by
				// id, because fill may have replaced the list objects.
				if (_materialPageModelParam.SelectedTransportProductId != -1)
				{
					TransportProduct transportProduct = TransportProducts.FirstOrDefault(m => m.Id == _materialPageModelParam.SelectedTransportProductId);
					if (transportProduct != null)
					{
						SelectedTransportProduct = transportProduct;
					}
				}

				// Cleared so that a later appearance does not process the same results again.
				_materialPageModelParam = null;
			}

			// DontCare reloads the pinned interactive setting from preferences, so each appearance
			// starts from the stored state.
			setScanEvalInteractive(Tristate.DontCare);

			// Pushed pages can change the database change count, so the badge is refreshed.
			RaisePropertyChanged(nameof(CntChanges));
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			base.ViewIsDisappearing(sender, e);

			// Stops scans from reaching this page while another page covers it.
			_scannerHandler.enableScanner(false);
		}

		public PickTypeCarouselData CurrentPickType
		{
			get => _currentPickType;
			// Also raises the three tab text colors, because textColor depends on the current pick
			// type.
			set
			{
				_currentPickType = value;

				RaisePropertyChanged(nameof(CurrentPickType));

				RaisePropertyChanged(nameof(TbTransportProductTextColor));
				RaisePropertyChanged(nameof(TbLeasePackageTextColor));
				RaisePropertyChanged(nameof(TbColliTextColor));
			}
		}

		public string PageHeader =>
			_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport ?
				rscMessages.TransportPageHeader : rscMessages.PickRequestPageHeader;

		public Xamarin.Forms.Color PageBackColor => _modelParam.backColor;

		public string PickRequestLabel =>
			_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport ?
				rscMessages.FacContainerPage_lblTransportName : rscMessages.PickRequest;

		public TransportProduct SelectedTransportProduct
		{
			get { return _selectedTransportProduct; }
			// Raises the change notification even when the value is unchanged, so bindings refresh
			// after a list reload.
			set
			{
				if (value != _selectedTransportProduct)
				{
					_selectedTransportProduct = value;
				}

				RaisePropertyChanged(nameof(SelectedTransportProduct));
			}
		}

		public LeasePackage SelectedLeasePackage
		{
			get { return _selectedLeasePackage; }
			set
			{
				if (value != _selectedLeasePackage)
				{
					_selectedLeasePackage = value;
				}

				RaisePropertyChanged(nameof(SelectedLeasePackage));
			}
		}

		public Collo SelectedCollo
		{
			get { return _selectedCollo; }
			set
			{
				if (value != _selectedCollo)
				{
					_selectedCollo = value;
				}

				RaisePropertyChanged(nameof(SelectedCollo));
			}
		}

		public string ScannerCode
		{
			get { return _scannerCode; }
			set
			{
				_scannerCode = value;
				RaisePropertyChanged(nameof(ScannerCode));
			}
		}

		public bool ScanEvalInteractive
		{
			// True while the Interactive flag is set, whether or not the mode is pinned.
			get
			{
				return _scanEvalInteractive.HasFlag(ScanEvalInteractiveT.Interactive);
			}
			// Ignored while Fixed is set, so setting it to false after a scan leaves a pinned
			// interactive mode on. The notification is raised in either case.
			set
			{
				if (!_scanEvalInteractive.HasFlag(ScanEvalInteractiveT.Fixed))
				{
					if (value)
					{
						_scanEvalInteractive |= ScanEvalInteractiveT.Interactive;
					}
					else
					{
						_scanEvalInteractive &= ~ScanEvalInteractiveT.Interactive;
					}
				}

				RaisePropertyChanged(nameof(ScanEvalInteractive));
			}
		}

		/// <summary>
		/// False while the mode is pinned, which locks the interactive switch.
		/// </summary>
		public bool ScanEvalInteractiveEnabled =>
			!_scanEvalInteractive.HasFlag(ScanEvalInteractiveT.Fixed);

		public bool InfoVisible
		{
			get
			{
				return _infoVisible;
			}
			// Writes to preferences only on a real change. PickTypes is raised as well, so the
			// carousel is rebuilt with the new visibility.
			set
			{
				if (_infoVisible != value)
				{
					Preferences.Set("InfoVisiblePickRequest", value, "BELMEZA.scan");
				}

				_infoVisible = value;
				RaisePropertyChanged(nameof(InfoVisible));
				RaisePropertyChanged(nameof(PickTypes));
			}
		}

		public bool HidePackageInColli
		{
			get => _hidePackageInColli;
			// Raises no change notification; ToggleHidePackageInColli reloads the list after
			// setting it.
			set
			{
				if (_hidePackageInColli != value)
				{
					_hidePackageInColli = value;
					Preferences.Set(nameof(HidePackageInColli), value, "BELMEZA.scan");
				}
			}
		}

		public string EntryBarCodePlaceholder
		{
			get { return _entryBarCodePlaceholder; }
			set { _entryBarCodePlaceholder = value; }
		}

		public string MaterialsInTransportText
		{
			get
			{
				// Formats the number of products and the sum of their Cnt. For example, three
				// products with Cnt 2, 5 and 1 give 3 and 8.
				StringBuilder text = new StringBuilder();

				text.AppendFormat(rscMessages.PickRequestPage_materialsInTransport,
					TransportProducts.Count,
					TransportProducts.Sum(m => m.Cnt)
				);

				return text.ToString();
			}
		}

		public string LeasePackagesInTransportText
		{
			get
			{
				// Counts the loaded packages and those of them that are in a collo. With the
				// filter on, the loaded list holds only packages that had no collo when it was
				// read, and "(filtered)" is added.
				StringBuilder text = new StringBuilder();

				text.AppendFormat(rscMessages.cntLeasePackages,
					LeasePackages.Count(),
					LeasePackages.Count(lp => lp.ColloId != 0)
				);

				if (HidePackageInColli)
				{
					text.AppendFormat(" ({0})", rscMessages.filtered);
				}


				return text.ToString();
			}
		}

		public string ColliInTransportText =>
			$"{string.Format(rscMessages.cntColliLoaded, Colli.Count())}";

		public PickRequest PickRequest => _modelParam.pickRequest;

		public Xamarin.Forms.Color TbTransportProductTextColor => textColor(PickTypeCarouselData.PickTypeT.TransportProduct);
		public Xamarin.Forms.Color TbLeasePackageTextColor => textColor(PickTypeCarouselData.PickTypeT.LeasePackage);
		public Xamarin.Forms.Color TbColliTextColor => textColor(PickTypeCarouselData.PickTypeT.Colli);

		/// <summary>
		/// Returns red for the tab of the current pick type and black for the others, or for all of
		/// them when no type is selected.
		/// </summary>
		private Xamarin.Forms.Color textColor(PickTypeCarouselData.PickTypeT pickType)
		{
			if (CurrentPickType == null)
			{
				return Xamarin.Forms.Color.Black;
			}

			if (CurrentPickType.PickType != pickType)
			{
				return Xamarin.Forms.Color.Black;
			}

			return Xamarin.Forms.Color.Red;

		}

		/// <summary>
		/// An id of 0 means no package or collo is the active target for moves.
		/// </summary>
		public bool LeasePackageAssignmentActive => _modelParam.LeasePackageId != 0;
		public bool ColloAssignmentActive => _modelParam.ColloId != 0;

		public string TransportMarkerText => _modelParam.TransportMarkerText;

		public Xamarin.Forms.Color TransportMarkerBackColor => _modelParam.TransportMarkerBackColor;

		public bool IsPickRequestInstance => _modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest;

		/// <summary>
		/// Read from the database object on every get; the code raises it manually after each
		/// operation that may change it.
		/// </summary>
		public int CntChanges => _pickingDb.cntChanges;

		public IAsyncCommand UploadCommand =>
			new AsyncCommand(async () =>
			{
				try
				{
					await saveChanges(true);
				}
				catch (Exception ex)
				{
					await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
				}
			});

		public IAsyncCommand EntryCodeReturnCommand
		{
			get
			{
				// The manual-entry version of ScannedDataCollected. After a successful evaluation,
				// interactive mode is dropped unless it is pinned.
				return new AsyncCommand(async () =>
				{
					if (!string.IsNullOrEmpty(ScannerCode))
					{
						try
						{
							await evalCode(ScannerCode);
							ScanEvalInteractive = false;
						}
						catch (Exception ex)
						{
							await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
						}
					}
				});
			}
		}

		public IAsyncCommand<TransportProduct> TransportProductTappedCommand
		{
			get
			{
				return new AsyncCommand<TransportProduct> (
					async (TransportProduct transportProduct) =>
					{
						if (transportProduct != null)
						{
							// Opens the product with scanned = false, so the material page never
							// auto-processes a tap.
							await displayTransportProductPage(transportProduct.Id, false);
						}
					});
			}
		}

		public IAsyncCommand<LeasePackage> LeasePackageTappedCommand
		{
			get
			{
				return new AsyncCommand<LeasePackage>(
					async (LeasePackage leasePackage) =>
					{
						if (leasePackage != null)
						{
							SelectedLeasePackage = leasePackage;
							// Taps always show the action sheet (interactive = true), whatever the
							// scan mode is.
							await processLeasePackage(leasePackage, true);
						}
					});
			}
		}

		public IAsyncCommand<Collo> ColloTappedCommand
		{
			get
			{
				return new AsyncCommand<Collo>(
					async (Collo collo) =>
					{
						if (collo != null)
						{
							SelectedCollo = collo;
							await processCollo(collo, true);
						}
					});
			}
		}

		public ICommand ToggleInfoCommand
		{
			get
			{
				return new Command(
					() =>
					{
						InfoVisible = !_infoVisible;
					});
			}
		}

		public ICommand LeasePackageSelectedCommand
		{
			get
			{
				return new Command((oLeasePackage) =>
				{
					SelectedLeasePackage = (LeasePackage)oLeasePackage;
				});
			}
		}

		public ICommand ColloSelectedCommand
		{
			get
			{
				return new Command((oCollo) =>
				{
					SelectedCollo = (Collo)oCollo;
				});
			}
		}

		public IAsyncCommand ToggleHidePackageInColli
		{
			get
			{
				// The filter is applied in the database query, so the list has to be reloaded
				// after the toggle.
				return new AsyncCommand(async () =>
				{
					HidePackageInColli = !_hidePackageInColli;
					await fillLeasePackages();
				});
			}
		}

		public ICommand ToggleFixScanEvalInteractive
		{
			get
			{
				return new Command(() =>
				{
					// Passes the current enabled state as the new pin. If not pinned, true sets
					// Interactive and Fixed; if pinned, false clears both. The preference then
					// stores !ScanEvalInteractiveEnabled, which is true exactly when the mode is
					// now pinned.
					setScanEvalInteractive(ScanEvalInteractiveEnabled.Tristate());
					Preferences.Set("PickRequest_scanEvalInteractive", !ScanEvalInteractiveEnabled, "BELMEZA.scan");
				});
			}
		}

		/// <summary>
		/// DontCare reads the stored pin. True gives Interactive and Fixed together, and false
		/// clears both flags, so an unpinned mode always starts non-interactive.
		/// </summary>
		private void setScanEvalInteractive(Tristate fix)
		{
			if (fix == Tristate.DontCare)
			{
				fix = Preferences.Get("PickRequest_scanEvalInteractive", false, "BELMEZA.scan").Tristate();
			}

			_scanEvalInteractive = fix.Bool() ?
				ScanEvalInteractiveT.Interactive | ScanEvalInteractiveT.Fixed :
				default(ScanEvalInteractiveT);

			RaisePropertyChanged(nameof(ScanEvalInteractive));
			RaisePropertyChanged(nameof(ScanEvalInteractiveEnabled));
		}

		public ICommand SelectTransportProductPageCommand
		{
			get
			{
				return new Command<PickTypeCarouselData.PickTypeT>((pickType) =>
				{
					// Maps the bound enum to one of the three fixed instances; other values leave
					// the selection unchanged.
					switch (pickType)
					{
						case PickTypeCarouselData.PickTypeT.TransportProduct:
							CurrentPickType = _pickTypeTransportProduct;
							break;
						case PickTypeCarouselData.PickTypeT.LeasePackage:
							CurrentPickType = _pickTypeLeasePackage;
							break;
						case PickTypeCarouselData.PickTypeT.Colli:
							CurrentPickType = _pickTypeColli;
							break;
					}
				});
			}
		}

		public IAsyncCommand CreateLeasePackageCommand
		{
			get
			{
				return new AsyncCommand(async () =>
				{
					// Packages and colli can be created only from the pick request instance; in
					// the transport instance the command does nothing.
					if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest)
					{
						await createLeasePackage();
					}
				});
			}
		}

		public IAsyncCommand CreateColloCommand
		{
			get
			{
				return new AsyncCommand(async () =>
				{
					if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest)
					{
						// The created collo comes back through ReverseInit.
						await createCollo();
					}
				});
			}
		}

		/// <summary>
		/// An async void scanner callback, so exceptions have to be caught here; nothing awaits it.
		/// ScannerCode shows the raw data even when it is empty.
		/// </summary>
		private async void ScannedDataCollected(Barcode barcode)
		{
			try
			{
				ScannerCode = barcode.Data;
				if (!string.IsNullOrEmpty(barcode.Data))
				{
					await evalCode(barcode.Data);
					ScanEvalInteractive = false;
				}
			}
			catch (Exception ex)
			{
				await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
			}
		}

		/// <summary>
		/// Explicit ids take priority over the current selection when items are selected again.
		/// saveChanges uses this to select items under their new ids.
		/// </summary>
		private async Task fill(int colloId = 0, int leasePackageId = 0)
		{
			await fillMaterials();
			await fillLeasePackages(leasePackageId);
			await fillColli(colloId);
		}

		private async Task fillMaterials()
		{
			// Remembers the selected id, because Clear drops the old objects and the new objects
			// have to be selected again by id.
			int transportProductId = SelectedTransportProduct?.Id ?? 0;

			TransportProducts.Clear();
			TransportProducts.AddRange(
				await _pickingDb.conn.Table<TransportProduct>()
						.Where(m => m.TransportId == _modelParam.PickRequestId)
						.ToListAsync(),
				notify: false);

			RaisePropertyChanged(nameof(TransportProducts));
			RaisePropertyChanged(nameof(MaterialsInTransportText));

			if (transportProductId != 0)
			{
				TransportProduct transportProduct = TransportProducts.FirstOrDefault(tp => tp.Id == transportProductId);
				if (transportProduct != null)
				{
					// Clearing the field first makes the setter store the new object, even if it
					// compares equal to the old one.
					_selectedTransportProduct = null;
					SelectedTransportProduct = transportProduct;
				}
			}
		}

		private async Task fillLeasePackages(int leasePackageId = 0)
		{
			// A value of 0 means no explicit id was given, so the current selection is kept.
			if (leasePackageId == 0)
			{ 
				leasePackageId = SelectedLeasePackage?.Id ?? 0;
			}

			LeasePackages.Clear();

			List<LeasePackage> leasePackages;
			if (_hidePackageInColli)
			{
				LeasePackages.AddRange(
					leasePackages = await _pickingDb.conn.Table<LeasePackage>()
						.Where(lp => lp.TransportId == _modelParam.PickRequestId)
						.Where(lp => lp.ColloId == 0)
						.ToListAsync(),
					notify: false);
			}
			else
			{
				LeasePackages.AddRange(
					leasePackages = await _pickingDb.conn.Table<LeasePackage>()
						.Where(lp => lp.TransportId == _modelParam.PickRequestId)
						.ToListAsync(),
					notify: false);
			}

			RaisePropertyChanged(nameof(LeasePackages));
			RaisePropertyChanged(nameof(LeasePackagesInTransportText));

			if (leasePackageId != 0)
			{
				LeasePackage leasePackage = LeasePackages.FirstOrDefault(lp => lp.Id == leasePackageId);
				if (leasePackage != null)
				{
					SelectedLeasePackage = leasePackage;
				}
			}
		}

		private async Task fillColli(int colloId = 0)
		{
			if (colloId == 0)
			{
				colloId = SelectedCollo?.Id ?? 0;
			}

			Colli.Clear();

			// Finds packages that are in a collo but belong to a different, non-zero transport.
			// Their colli belong to another transport and are hidden. For example, a package with
			// ColloId 7 and TransportId 42, on a page with PickRequestId 10, hides collo 7.
			// Packages with TransportId 0 hide nothing.
			List<LeasePackage> foreignColliLeasePackages =
				await _pickingDb.conn.Table<LeasePackage>()
					.Where(lp => lp.ColloId != 0)
					.Where(lp => lp.TransportId != 0 && lp.TransportId != _modelParam.PickRequestId)
					.ToListAsync();

			SortedSet<int> foreignColliIds =
				foreignColliLeasePackages
					.Select(lp => lp.ColloId)
					.Distinct()
					.toSortedSetNull();

			// When the helper yields null, every collo is loaded without filtering.
			if (foreignColliIds != null)
			{
				Stopwatch sw = new Stopwatch();
				sw.Start();

				Colli.AddRange(
					(await _pickingDb.conn.Table<Collo>().ToListAsync()).Where(co => !foreignColliIds.Contains(co.Id)),
					notify: false
				);
				sw.Stop();
			}
			else
			{
				Colli.AddRange(
					await _pickingDb.conn.Table<Collo>()
						.ToListAsync(),
					notify: false);
			}

			RaisePropertyChanged(nameof(Colli));
			RaisePropertyChanged(nameof(ColliInTransportText));

			if (colloId != 0)
			{
				Collo collo = Colli.FirstOrDefault(lp => lp.Id == colloId);
				if (collo != null)
				{
					_selectedCollo = null;
					SelectedCollo = collo;
				}
			}
		}

		/// <summary>
		/// Compares codes case-insensitively through ToUpper. The order is transport product first,
		/// then lease package, then collo, then a warning for an unknown code. Returns true when
		/// something matched and false for empty, unknown or failing input.
		/// </summary>
		private async ValueTask<bool> evalCode(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return false;
			}

			// Read before any await, because callers reset ScanEvalInteractive once this returns.
			bool interactive = ScanEvalInteractive;

			try
			{
				string uCode = code.ToUpper();

				TransportProduct transportProduct = TransportProducts.FirstOrDefault(m => m.ProductCode.ToUpper() == uCode);
				if (transportProduct == null)
				{
					// A matched package is only selected and its tab brought forward. It is not
					// moved or processed until it is tapped.
					LeasePackage leasePackage = LeasePackages.FirstOrDefault(lp => lp.Code?.ToUpper() == uCode);
					if (leasePackage != null)
					{
						CurrentPickType = _pickTypeLeasePackage;
						SelectedLeasePackage = leasePackage;
						return true;
					}

					Collo collo = Colli.FirstOrDefault(co => co.Code?.ToUpper() == uCode);
					if (collo != null)
					{
						// A matched collo is processed at once, in the mode captured above; in
						// non-interactive mode this can move it without a prompt.
						await processCollo(collo, interactive);
						CurrentPickType = _pickTypeColli;
						SelectedCollo = collo;
						return true;
					}
				}

				if (transportProduct != null)
				{
					// scanned = true lets the material page auto-process when interactive mode is
					// off.
					await displayTransportProductPage(transportProduct.Id, true);
					CurrentPickType = _pickTypeTransportProduct;
				}
				else
				{
					await _userDialogs.AlertAsync(rscMessages.ColloSelectPage_unknownCode, true, rscMessages.Warning);
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
			}
			finally
			{
				// Hides any loading indicator, whichever way the evaluation ended.
				_userDialogs.HideLoading();
			}

			return false;
		}

		private async Task displayTransportProductPage(int transportProductId, bool scanned)
		{
			// Kept in the field so that ViewIsAppearing can read the outcome when this page
			// reappears. The shared TransportProducts collection is passed on as well.
			_materialPageModelParam =
				new MaterialPageModel.ModelParam(_modelParam)
				{
					DisplayTransportProductId = transportProductId,
					TransportProducts = TransportProducts,
					Header = string.Format(rscMessages.TransportProductPageHeader, PageHeader),
					AutoProcess = scanned && !ScanEvalInteractive
				};

			await CoreMethods.PushPageModel<MaterialPageModel> (_materialPageModelParam, false, true);
		}

		private async Task displayLeasePackagePage(int leasePackageId)
		{
			_materialPageModelParam =
				new MaterialPageModel.ModelParam(_modelParam)
				{
					DisplayLeasePackageId = leasePackageId,
					Header = rscMessages.PackageProductPageHeader,
				};

			await CoreMethods.PushPageModel<MaterialPageModel>( _materialPageModelParam, false, true);
		}

		private async Task displayColloPage(int colloId)
		{
			// This parameter is not kept, so ViewIsAppearing does no extra processing after the
			// collo page closes.
			await CoreMethods.PushPageModel<LeasePackageSelectPageModel>(
				new LeasePackageSelectPageModel.ModelParam(_modelParam)
				{
					DisplayColloId = colloId,
					Header = rscMessages.LeasePackageSelect_DisplayColloContent
				}, false, true);
		}

		private async Task processLeasePackage(LeasePackage leasePackage, bool interactive)
		{
			// Returns true when a target existed, either the active collo or a transport; false
			// means there was nowhere to move the package.
			async Task<bool> moveLeasePackage()
			{
				// Puts the package into the active collo. Its transport comes from TransportId or,
				// if that is 0, from another package already in the collo that has a transport, so
				// all packages in a collo share one transport.
				if (_modelParam.ColloId != 0)
				{
					bool modified = false;
					bool assigned = false;

					if (leasePackage.ColloId != _modelParam.ColloId)
					{
						leasePackage.ColloId = _modelParam.ColloId;
						modified = true;
					}

					if (_modelParam.TransportId != 0)
					{
						if (leasePackage.TransportId != _modelParam.TransportId)
						{
							leasePackage.TransportId = _modelParam.TransportId;
							modified = true;
						}
					}
					else
					{
						LeasePackage colloLeasePackage =
							await _pickingDb.conn.Table<LeasePackage>()
								.Where(lp => lp.ColloId == leasePackage.ColloId)
								.FirstOrDefaultAsync(lp => lp.TransportId != 0);

						if (colloLeasePackage != null && leasePackage.TransportId != colloLeasePackage.TransportId)
						{
							leasePackage.TransportId = colloLeasePackage.TransportId;
							modified = true;
							_userDialogs.Toast(rscMessages.PackageTransportByCollo);
						}
					}

					if (modified)
					{
						// Passes true here, unlike the plain moves below, which pass false. The
						// returned flag decides whether the whole list is reloaded.
						assigned = await _pickingDb.AssignLeasePackages(new List<LeasePackage> { leasePackage }, true);
					}

					if (assigned)
					{
						await fillLeasePackages();
					}
					else if (modified)
					{
						// If the package now has another transport, it leaves this list; otherwise
						// the list is only told to refresh its view and counts.
						if (_modelParam.TransportId != 0 && leasePackage.TransportId != _modelParam.PickRequestId)
						{
							LeasePackages.Remove(leasePackage);
						}
						else
						{
							LeasePackages.RaiseOnCollectionChanged();
						}
					}

					if (modified)
					{
						// Moving the package can change which colli count as belonging to another
						// transport, so the collo list is rebuilt.
						await fillColli();
					}

					return true;
				}

				// With no active collo but a transport, the package leaves any collo, moves to the
				// transport and is removed from this list.
				if (_modelParam.TransportId != 0)
				{
					if (leasePackage.TransportId != _modelParam.TransportId)
					{
						leasePackage.ColloId = 0;
						leasePackage.TransportId = _modelParam.TransportId;

						await _pickingDb.AssignLeasePackages(new List<LeasePackage> { leasePackage }, false);

						LeasePackages.Remove(leasePackage);
					}

					return true;
				}

				return false;
			}

			// For each product in the package, adds its Cnt to the matching transport product
			// (same LeaseId, transport trId) in the loaded list, or creates a new one. The first
			// AssignMaterial argument says whether a new product is being created.
			async Task unpackFromSelectedLocation(int trId)
			{
				List<PackageProduct> packageProducts =
						await _pickingDb.conn.Table<PackageProduct>()
							.Where(pp => pp.LeasePackageId == leasePackage.Id)
							.ToListAsync();

				foreach (PackageProduct packageProduct in packageProducts)
				{
					TransportProduct transportProduct = TransportProducts.FirstOrDefault(tp => tp.TransportId == trId && tp.LeaseId == packageProduct.LeaseId);

					if (transportProduct != null)
					{
						await _pickingDb.AssignMaterial<PackageProduct, TransportProduct>(false, packageProduct, transportProduct, packageProduct.Cnt);

						TransportProducts.RaiseOnCollectionChanged();
					}
					else
					{
						transportProduct = new TransportProduct(trId, packageProduct);
						await _pickingDb.AssignMaterial<PackageProduct, TransportProduct>(true, packageProduct, transportProduct, packageProduct.Cnt);

						TransportProducts.Add(transportProduct);
					}
				}
			}

			try
			{
				// Button texts double as identifiers: the chosen text is compared with each label
				// to pick the action.
				if (interactive)
				{
					List<string> buttons = new List<string>();
					string moveLabel = null;

					// The move label depends on whether a collo is active, whether a transport id
					// is set and which instance this is. It stays null when there is no target.
					if (_modelParam.ColloId != 0)
					{
						// Weisen die Lieferung dem Colli zu
						if (_modelParam.TransportId != 0)
						{
							moveLabel = _modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport 
								? rscMessages.MoveOnColloInPickRequest 
								: rscMessages.MoveOnColloInTransport;
						}
						else
						{
							moveLabel = rscMessages.MoveOnCollo;
						}
					}
					else
					{
						if (_modelParam.TransportId != 0)
						{
							moveLabel = _modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport ? rscMessages.PickRequestPage_assignToPickRequest : rscMessages.PickRequestPage_assignToTransport;
						}
					}

					if (moveLabel != null)
					{
						buttons.Add(moveLabel);
					}

					// Black-box packages can be neither unpacked nor opened to show their content.
					if (!leasePackage.IsBlackBox)
					{
						buttons.Add(rscMessages.Unpack);
						if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport && _modelParam.TransportId != 0)
						{
							buttons.Add(rscMessages.UnpackToPickRequest);
						}
						buttons.Add(rscMessages.ShowContent);
					}

					string result = await _userDialogs.ActionSheetAsync(rscMessages.ProcessPackage,
						rscMessages.Cancel,
						null,
						null,
						buttons.ToArray());

					if (result == moveLabel)
					{
						await moveLeasePackage();
					}
					else if (result == rscMessages.Unpack)
					{
						await unpackFromSelectedLocation(_modelParam.PickRequestId);
					}
					else if (result == rscMessages.UnpackToPickRequest)
					{
						await unpackFromSelectedLocation(_modelParam.TransportId);
					}
					else if (result == rscMessages.ShowContent)
					{
						await displayLeasePackagePage(leasePackage.Id);
					}
				}
				else if (!await moveLeasePackage())
				{
					await _userDialogs.AlertAsync(rscMessages.PackageNotMoved, true, rscMessages.Warning);
				}

				// Every path may change the database, so the change count is refreshed.
				RaisePropertyChanged(nameof(CntChanges));
			}
			catch (Exception ex)
			{
				await _userDialogs.AlertAsync(ex.Message, rscMessages.ErrorProcessingLeasePackage);
			}
		}

		private async Task processCollo(Collo collo, bool interactive)
		{
			try
			{
				// The sheet is also shown in non-interactive mode when there is no transport id,
				// because a direct move needs one.
				if (interactive || _modelParam.TransportId == 0)
				{
					string moveOnTransportLabel = null;
					if (_modelParam.TransportId != 0)
					{
						moveOnTransportLabel = _modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport 
							? rscMessages.PickRequestPage_assignToPickRequest 
							: rscMessages.PickRequestPage_assignToTransport;
					}

					List<string> buttons = new List<string>();
					if (moveOnTransportLabel != null)
					{
						buttons.Add(moveOnTransportLabel);
					}

					buttons.Add(rscMessages.UnpackCollo);
					if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport && _modelParam.TransportId != 0)
					{
						buttons.Add(rscMessages.UnpackToPickRequest);
					}

					buttons.Add(rscMessages.ShowContent);

					string result = await _userDialogs.ActionSheetAsync(
						rscMessages.ProcessCollo,
						!interactive,
						rscMessages.Cancel,
						null,
						null,
						buttons.ToArray());

					if (result == moveOnTransportLabel)
					{
						await moveCollo();
						return;
					}
					else if (result == rscMessages.UnpackCollo)
					{
						await unpackColloFromSelectedLocation(_modelParam.PickRequestId);
						return;
					}
					else if (result == rscMessages.UnpackToPickRequest)
					{
						await unpackColloFromSelectedLocation(_modelParam.TransportId);
						return;
					}
					else if (result == rscMessages.ShowContent)
					{
						await displayColloPage(collo.Id);
						return;
					}
				}
				else if (_modelParam.TransportId != 0)
				{
					await moveCollo();
				}
			}
			catch (Exception ex)
			{
				await _userDialogs.AlertAsync(ex.Message, rscMessages.ErrorProcessingCollo);
			}

			// Moves every package in the collo that is not yet on TransportId. If all of them are
			// already there, nothing changes and the collo stays in the list.
			async Task moveCollo()
			{
				List<LeasePackage> leasePackages =
					await _pickingDb.conn.Table<LeasePackage>()
						.Where(lp => lp.ColloId == collo.Id && lp.TransportId != _modelParam.TransportId)
						.ToListAsync();

				if (leasePackages.Count > 0)
				{
					leasePackages
						.ForEach(lp =>
						{
							lp.TransportId = _modelParam.TransportId;
						});

					await _pickingDb.AssignLeasePackages(leasePackages, false);

					// Removes the collo from the shown list directly instead of calling fillColli.
					Colli.Remove(collo);

					await fillLeasePackages();
					RaisePropertyChanged(nameof(CntChanges));
				}
			}

			// Takes every package out of the collo and puts it on transport trId. The collo itself
			// stays in the Colli list.
			async Task unpackColloFromSelectedLocation(int trId)
			{
				List<LeasePackage> leasePackages =
					await _pickingDb.conn.Table<LeasePackage>()
						.Where(lp => lp.ColloId == collo.Id)
						.ToListAsync();

				if (leasePackages.Count > 0)
				{
					leasePackages
						.ForEach(lp =>
						{
							lp.ColloId = 0;
							lp.TransportId = trId;
						});

					await _pickingDb.AssignLeasePackages(leasePackages, false);

					await fillLeasePackages();

					LeasePackages.RaiseOnCollectionChanged();

					RaisePropertyChanged(nameof(CntChanges));
				}
			}
		}

		private async Task createLeasePackage()
		{
			// The new package comes back through ReverseInit.
			await CoreMethods.PushPageModel<CreateLeasePackagePageModel>(new CreateLeasePackagePageModel.ModelParam(_modelParam), false, true);
		}

		private async Task createCollo()
		{
			await CoreMethods.PushPageModel<CreateColloPageModel>(new CreateColloPageModel.ModelParam(_modelParam), false, true);
		}

		/// <summary>
		/// Without force, this runs only when autoUpload is set and then uses the threshold from
		/// minCntChanges, which depends on whether a package target is active. With force, one
		/// change is enough.
		/// </summary>
		private async Task saveChanges(bool force = false)
		{
			if (!force && !_modelParam.autoUpload)
			{
				return;
			}

			PickPageModel.cSaveChangesResult result = await _modelParam.SaveChanges(
				force ? 1 : PickingDb.minCntChanges(_modelParam.LeasePackageId != 0),
				_modelParam.ColloId,
				_modelParam.LeasePackageId);

			if (result.success)
			{
				int colloId = 0;
				int leasePackageId = 0;

				// The upload can give items new ids. For example, if colliTransIdList maps 5 to
				// 1205 and ColloId is 5, the active target becomes 1205, and the selected collo is
				// selected again under 1205 after the reload.
				if (result.colliTransIdList != null)
				{
					if (_modelParam.ColloId != 0 && result.colliTransIdList.TryGetValue(_modelParam.ColloId, out int transColloId))
					{
						_modelParam.ColloId = _modelParam.newColloId = transColloId;
					}

					// Only valid selections are translated; otherwise the id stays 0 and fill
					// keeps the current selection.
					if (SelectedCollo?.Valid ?? false)
					{
						if (result.colliTransIdList.TryGetValue(SelectedCollo.Id, out transColloId))
						{
							colloId = transColloId;
						}
					}
				}

				if (result.leasePackageTransIdList != null)
				{
					if (_modelParam.LeasePackageId != 0 && result.leasePackageTransIdList.TryGetValue(_modelParam.LeasePackageId, out int transLeasePackageId))
					{
						_modelParam.LeasePackageId = _modelParam.newLeasePackageId = transLeasePackageId;
					}

					if (SelectedLeasePackage?.Valid ?? false)
					{
						if (result.leasePackageTransIdList.TryGetValue(SelectedLeasePackage.Id, out transLeasePackageId))
						{
							leasePackageId = transLeasePackageId;
						}
					}
				}

				// When the upload result reports the pick request as no longer picking, this page
				// closes instead of reloading.
				if (result.pickRequestNotPicking)
				{ 
					await CoreMethods.PopPageModel(false, true);
				}
				else
				{
					await fill(colloId, leasePackageId);

					RaisePropertyChanged(nameof(CntChanges));
				}
			}
		}
	}
}
