/*
 * Shows a list of materials and lets the user process quantities of them by scanning a product
 * code or by using the count buttons. The list holds either the transport products handed in
 * through the page parameter or the package products of one lease package, read from the local
 * picking database. A scan arrives through the ScannerHandler callback or the entry's return
 * command, and both go to evalCode, which then either processes one unit or only selects the
 * material. processMaterial clamps the quantity to the material's remaining count and picks a
 * target: the page parameter itself for transport products, or an unpacking target the user
 * chooses for package products. It then writes the assignment through IPickingDb and shows a
 * result message on the material. saveChanges uploads the changes when forced or when auto-upload
 * is on, takes over the server ids for a new collo or lease package, and reloads the list.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database.Models;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Picking.Pages;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.PageModels
{
    /// <summary>
    /// Page model for MaterialPage. Nearly every property reads _modelParam, so the state set in
    /// Init must exist before the view appears or any binding is read.
    /// </summary>
    public class MaterialPageModel : FreshBasePageModel
    {
        // Injected
        private IDwUserDialogs _userDialogs;
        private IDwWcf _dwWcf;
        private IPickingDb _pickingDb;
        /// <summary>
        /// Created in Init with ScannedDataCollected as its callback. It is enabled on each
        /// appearance and disabled on each disappearance, so scans reach this page only while it is
        /// visible.
        /// </summary>
        private ScannerHandler _scannerHandler;

        // Property
        private string _entryBarCodePlaceholder;
        private string _scannerCode;
        /// <summary>
        /// Set from initData in Init with an "as" cast. Any initData that is not a ModelParam
        /// leaves it null, and the properties that read it then fail.
        /// </summary>
        private ModelParam _modelParam;
        /// <summary>
        /// Guards the one-time setup in ViewIsAppearing, so the LeasePackageIdChanged handler is
        /// added once and not on every return to the page.
        /// </summary>
        private bool _viewAppeared = false;
        /// <summary>
        /// Quantity that AddCommand will process. The All, Increment and Decrement commands keep it
        /// between 0 and the current material's Cnt, and AddCommand resets it to 0 after a
        /// successful add.
        /// </summary>
        private double _addCnt;
        private string _labelTarget;
        private ImageSource _addButtonImage;
        private bool _showProductImages = true;
        private Material _currentMaterial;
        private Color _materialProcessedTextColor = Color.Green;
        /// <summary>
        /// Flag set with two bits. Interactive means a scan only selects the material. Fixed locks
        /// the switch so the user cannot change it through the ScanEvalInteractive setter.
        /// </summary>
        private ScanEvalInteractiveT _scanEvalInteractive;

        /// <summary>
        /// Receives its dependencies through the constructor. The scanner handler is not injected
        /// and is built later in Init, because it needs this instance.
        /// </summary>
        public MaterialPageModel(IDwUserDialogs userDialogs, IDwWcf iDwWcf, IPickingDb pickingDb)
        {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;
            _pickingDb = pickingDb;
        }

        /// <summary>
        /// Builds the scanner handler, reads the image preference, stores the parameter, sets up
        /// the material sort and points the page's scroll delegate at resetMaterialProcessed before
        /// it loads the list. Because the method is async void, the caller does not wait for
        /// fillMaterials to finish.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
            // Uses the same preference store name as the scan-mode toggle below.
            _showProductImages = Preferences.Get("ShowProductImages", true, "BELMEZA.scan");

            // Save the passed data
            _modelParam = initData as ModelParam;

            // Initialise the sort for the baskets
            ProductSort.MaterialSort = new ProductSort("Material_Sort");
            ((MaterialPage)CurrentPage).MaterialScrolled = new MaterialPage.dlgMaterialScrolled(resetMaterialProcessed);

            // Seed the collections
            await fillMaterials();
        }

        /// <summary>
        /// Runs when a pushed create page returns. A newly created collo or lease package becomes
        /// the active assignment target, in both the current and the new id fields, and is
        /// remembered as the recent item. saveChanges(false) then uploads only if auto-upload is
        /// on.
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            if (returnedData is CreateColloPageModel.ModelParam param)
            {
                Collo newCollo = param.NewCollo;
                if (newCollo != null)
                {
                    _modelParam.ColloId = _modelParam.newColloId = newCollo.Id;
                    await _pickingDb.SetRecentItem(ItemTypeT.Collo, newCollo);
                    await saveChanges(false);
                }
            }
            else if (returnedData is CreateLeasePackagePageModel.ModelParam lParam)
            {
                LeasePackage newLeasePackage = lParam.NewLeasePackage;
                if (newLeasePackage != null)
                {
                    _modelParam.LeasePackageId = _modelParam.newLeasePackageId = newLeasePackage.Id;
                    await _pickingDb.SetRecentItem(ItemTypeT.LeasePackage, newLeasePackage);
                    await saveChanges(false);
                }
            }
        }

        /// <summary>
        /// Runs on every appearance. The block guarded by _viewAppeared runs once, while the
        /// material preselection, the scan mode reload and the label reset run each time.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            _scannerHandler.enableScanner(true);
            if (!_viewAppeared)
            {
                _viewAppeared = true;
                // Keeps the bound LeasePackageAssignmentActive flag in step when the parameter's
                // lease package id changes while the page exists.
                _modelParam.LeasePackageIdChanged += new EventHandler((_, _) => RaisePropertyChanged("LeasePackageAssignmentActive"));
                MaterialPage page = (MaterialPage)CurrentPage;
                // A view of package products hides the scan-mode lock menu item, and a view of
                // transport products hides the print package label item.
                if (IsPackageProduct)
                {
                    page.hideMmiFixScanEvalInteractive();
                }
                else
                {
                    page.hideMmiPrintPackageLabel();
                }
                // Shows the add icon when assigning transport products and the remove icon when
                // unpacking package products.
                AddButtonImage = new FileImageSource() { File = IsTransportProduct ? "ic_shortcut_add.png" : "ic_shortcut_remove.png" };
            }
            // When a preselected material id is found in the list, the material is either
            // processed by one unit or only selected. A non-zero id that is not in the list is
            // ignored.
            if (_modelParam.DisplayTransportProductId != 0 && Materials.FirstOrDefault(m => m.Id == _modelParam.DisplayTransportProductId) is Material material)
            {
                if (_modelParam.AutoProcess)
                {
                    await processMaterial(material, 1);
                    // Cleared after processing, so that later appearances only select the material
                    // and do not process another unit.
                    _modelParam.AutoProcess = false;
                }
                else
                {
                    CurrentMaterial = material;
                }
            }
            // Reloads the locked scan mode from preferences each time. A switch that is not locked
            // is reset to off here.
            setScanEvalInteractive(Tristate.DontCare);
            // Passing null makes the setter rebuild the default target text from the current ids.
            LabelTarget = null;
            RaisePropertyChanged("CntChanges");
        }

        /// <summary>
        /// Hands the selected transport product id back through the shared parameter, or 0 when
        /// nothing is selected, before the page goes away. Package views leave the value untouched.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            if (IsTransportProduct)
            {
                _modelParam.SelectedTransportProductId = CurrentMaterial?.Id ?? 0;
            }
            base.ViewIsDisappearing(sender, e);
            _scannerHandler.enableScanner(false);
        }

        // Properties
        public DWObservableCollection<Material> Materials { get; private set; } = new DWObservableCollection<Material>(true);
        public string PageHeader { get => _modelParam.Header; }

        public string ScannerCode
        {
            get => _scannerCode;
            set
            {
                _scannerCode = value; RaisePropertyChanged("ScannerCode");
            }
        }

        /// <summary>
        /// The getter reports the Interactive bit. The setter changes that bit only while Fixed is
        /// clear, but it raises the change event either way, so a bound switch moves back to the
        /// stored value when it is locked.
        /// </summary>
        public bool ScanEvalInteractive
        {
            get => _scanEvalInteractive.HasFlag(ScanEvalInteractiveT.Interactive);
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
                RaisePropertyChanged("ScanEvalInteractive");
            }
        }

        public bool ScanEvalInteractiveEnabled { get => !_scanEvalInteractive.HasFlag(ScanEvalInteractiveT.Fixed); }

        /// <summary>
        /// Compares by Id and not by reference, so assigning another instance with the same Id
        /// changes nothing and raises no events. It also notifies the label and message properties
        /// that depend on the current material.
        /// </summary>
        public Material CurrentMaterial
        {
            get => _currentMaterial;
            set
            {
                if (value?.Id != _currentMaterial?.Id)
                {
                    _currentMaterial = value;
                    RaisePropertyChanged("CurrentMaterial");
                    RaisePropertyChanged("LabelTextQuantityUnit");
                    RaisePropertyChanged("MaterialProcessedText");
                }
            }
        }

        public string EntryBarCodePlaceholder
        {
            get => _entryBarCodePlaceholder;
            set { _entryBarCodePlaceholder = value; }
        }

        /// <summary>
        /// A null value chooses a text from the instance and the ids, and any non-null value is
        /// replaced by a fixed literal. Example: a transport product, PickRequest instance,
        /// TransportId 5 and LeasePackageId 0 give AssignToTransport. The same case with
        /// LeasePackageId 3 gives AssignToTransportAndPackage. Package products always get Unpack.
        /// </summary>
        public string LabelTarget
        {
            get => _labelTarget;
            set
            {
                if (value == null)
                {
                    if (IsTransportProduct)
                    {
                        if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest)
                        {
                            if (_modelParam.TransportId != 0)
                            {
                                _labelTarget = _modelParam.LeasePackageId != 0 ? rscMessages.MaterialPageModel_AssignToTransportAndPackage : rscMessages.MaterialPageModel_AssignToTransport;
                            }
                            else
                            {
                                _labelTarget = rscMessages.MaterialPageModel_AssignToPackage;
                            }
                        }
                        else if (_modelParam.PickRequestId != 0)
                        {
                            _labelTarget = _modelParam.LeasePackageId != 0 ? rscMessages.MaterialPageModel_AssignToPickRequestAndPackage : rscMessages.MaterialPageModel_AssignToPickRequest;
                        }
                        else
                        {
                            _labelTarget = rscMessages.MaterialPageModel_AssignToPackage;
                        }
                    }
                    else
                    {
                        _labelTarget = rscMessages.MaterialPageModel_Unpack;
                    }
                }
                else
                {
                    _labelTarget = "Zuordnung";
                }
                RaisePropertyChanged("LabelTarget");
            }
        }
        public string MaterialsInTransportText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Fills the format with the number of list entries and the sum of their remaining
                // counts.
                sb.AppendFormat(rscMessages.PickRequestPage_materialsInTransport, Materials.Count, Materials.Sum(m => m.Cnt));
                return sb.ToString();
            }
        }

        public string LabelTextQuantityUnit
        {
            get => CurrentMaterial == null ? rscMessages.MaterialPage_cnt : string.Format(rscMessages.MaterialPage_cntUnit, CurrentMaterial.UnitName);
        }

        /// <summary>
        /// Each change empties the current material's processed text.
        /// </summary>
        public double AddCnt
        {
            get => _addCnt;
            set
            {
                _addCnt = value;
                RaisePropertyChanged("AddCnt");
                if (CurrentMaterial != null)
                {
                    CurrentMaterial.MaterialProcessedText = "";                    // update image
                }
            }
        }

        public ImageSource AddButtonImage
        {
            get => _addButtonImage;
            set
            {
                _addButtonImage = value; RaisePropertyChanged("AddButtonImage");

            }
        }

        /// <summary>
        /// The page counts as a transport product view exactly when no lease package is being
        /// displayed. This choice drives the icon, the label text, the list source and the
        /// processing target.
        /// </summary>
        public bool IsTransportProduct { get => _modelParam.DisplayLeasePackageId == 0; }
        public bool IsPackageProduct { get => !IsTransportProduct; }
        public bool IsPickRequestInstance { get => _modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest; }
        public string MaterialProcessedText { get => CurrentMaterial?.MaterialProcessedText; }

        public Color MaterialProcessedTextColor
        {
            get => _materialProcessedTextColor;
            set
            {
                if (_materialProcessedTextColor != value)
                {
                    _materialProcessedTextColor = value;
                    RaisePropertyChanged("MaterialProcessedTextColor");
                }
            }
        }

        public bool ShowProductImages { get => _showProductImages; }

        /// <summary>
        /// Number of local changes not yet uploaded, as reported by the picking database. It is
        /// raised again after processing, uploads and appearances.
        /// </summary>
        public int CntChanges { get => _pickingDb.cntChanges; }

        // Commands
        public IAsyncCommand UploadCommand { get => new AsyncCommand(async () => 
        { 
            try 
            { 
                // A forced upload runs with a change threshold of 1. Errors are shown as an alert
                // and do not propagate.
                await saveChanges(true); 
            } 
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
        }); }

        public IAsyncCommand EntryCodeReturnCommand
        {
            get => new AsyncCommand(async () =>
            {
                // Empty input is ignored, so an empty entry shows no unknown-code warning.
                if (!string.IsNullOrEmpty(ScannerCode))
                {
                    try
                    {
                        await evalCode(ScannerCode);
                    }
                    catch (Exception ex)
                    {
                        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                    }
                }
            });
        }

        public ICommand MaterialCurrentItemChangedCommand
        {
            get => new Command<Material>((material) =>
            {
                // A null from the view, for example while the list is cleared, keeps the previous
                // selection.
                if (material != null)
                {
                    CurrentMaterial = material;
                }
            });
        }

        public ICommand AllCommand
        {
            get => new Command(() =>
            {
                if (CurrentMaterial != null)
                {
                    // Takes the whole remaining count. A negative Cnt gives 0.
                    setAddCnt(Math.Max(CurrentMaterial.Cnt, 0));
                }
            });
        }

        public ICommand IncrementCommand
        {
            get => new Command(() =>
            {
                if (CurrentMaterial != null)
                {
                    // Example: AddCnt 0 and Cnt 3 give min(max(1,1),3) = 1. At AddCnt 3 the result
                    // stays 3. With Cnt 0 the result is 0.
                    setAddCnt(Math.Min(Math.Max(AddCnt + 1, 1), Math.Max(CurrentMaterial.Cnt, 0)));
                }
            });
        }

        public ICommand DecrementCommand
        {
            get => new Command(() =>
            {
                if (CurrentMaterial != null)
                {
                    // Example: AddCnt 2 and Cnt 3 give 1. AddCnt 0 gives max(min(-1,3),0) = 0. An
                    // AddCnt above Cnt drops first to Cnt - 1.
                    setAddCnt(Math.Max(Math.Min(AddCnt - 1, CurrentMaterial.Cnt), 0));
                }
            });
        }

        /// <summary>
        /// Requires CurrentMaterial to be non-null, which each calling command checks first. A
        /// changed count hides any result message still showing.
        /// </summary>
        private void setAddCnt(double addCnt)
        {
            AddCnt = addCnt;
            if (CurrentMaterial.MaterialProcessedText != null)
            {
                // Close materialProcessedText on changing count
                CurrentMaterial.MaterialProcessedText = null;
                RaisePropertyChanged("MaterialProcessedText");
            }
        }

        public IAsyncCommand AddCommand
        {
            get => new AsyncCommand(async () =>
            {
                if (CurrentMaterial != null)
                {
                    try
                    {
                        // Processes the chosen count. processMaterial may lower it or ask the user
                        // first, and a count of 0 only selects the material.
                        await processMaterial(CurrentMaterial, AddCnt);
                        AddCnt = 0;
                    }
                    catch (Exception ex)
                    {
                        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                    }
                }
            });
        }

        /// <summary>
        /// Passes the current unlocked state as the new lock state, so an unlocked switch becomes
        /// locked and interactive, and a locked one becomes unlocked and off. The resulting lock
        /// state is then stored so that later appearances restore it.
        /// </summary>
        public ICommand ToggleFixScanEvalInteractive { get => new Command(() => {
            setScanEvalInteractive(ScanEvalInteractiveEnabled.Tristate());
            Preferences.Set("PickRequest_scanEvalInteractive", !ScanEvalInteractiveEnabled, "BELMEZA.scan");
        }); }
        /// <summary>
        /// DontCare means the value is taken from the stored preference. A locked state always
        /// implies interactive, and an unlocked state always starts with interactive off.
        /// </summary>
        private void setScanEvalInteractive(Tristate fix)
        {
            if (fix == Tristate.DontCare)
            {
                fix = Preferences.Get("PickRequest_scanEvalInteractive", false, "BELMEZA.scan").Tristate();
            }
            _scanEvalInteractive = fix.Bool() ? ScanEvalInteractiveT.Interactive | ScanEvalInteractiveT.Fixed : ScanEvalInteractiveT.Off;
            RaisePropertyChanged("ScanEvalInteractive");
            RaisePropertyChanged("ScanEvalInteractiveEnabled");
        }

        /// <summary>
        /// True while a lease package is the active packing target. The bound view is refreshed
        /// through the LeasePackageIdChanged handler.
        /// </summary>
        public bool LeasePackageAssignmentActive { get => _modelParam.LeasePackageId != 0; }

        public bool ColloAssignmentActive { get => _modelParam.ColloId != 0; }

        public IAsyncCommand CreateLeasePackageCommand
        {
            get => new AsyncCommand(async () =>
            {
                // Creating a lease package or collo is offered only in the PickRequest instance.
                // The result comes back through ReverseInit.
                if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest)
                {
                    await createLeasePackage();
                }
            });
        }

        public IAsyncCommand CreateColloCommand
        {
            get => new AsyncCommand(async () =>
            {
                if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest)
                {
                    await createCollo();
                }
            });
        }

        public string TransportMarkerText { get => _modelParam.TransportMarkerText; }

        public Color TransportMarkerBackColor { get => _modelParam.TransportMarkerBackColor; }

        /// <summary>
        /// Reloads the list only when a new sort was chosen.
        /// </summary>
        public IAsyncCommand SortCommand { get => new AsyncCommand(setSort); }

        /// <summary>
        /// Scanner callback, declared async void. Its catch keeps a failing evaluation from
        /// escaping to the scanner code, and it shows the scanned data in the entry before the data
        /// is evaluated.
        /// </summary>
        private async void ScannedDataCollected(Barcode barcode)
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

        public IAsyncCommand PrintPackageLabelCommand
        {
            get => new AsyncCommand(async () =>
            {
                // Prints the label for the displayed lease package. Errors are shown inside
                // printPackageLabel.
                await printPackageLabel();
            });
        }

                // provide a lease process parameter
        internal class ModelParam : PickPageModel.ModelParamBase
        {
            /// <summary>
            /// Non-zero means the page lists the package products of this lease package, and zero
            /// means it lists TransportProducts.
            /// </summary>
            internal int DisplayLeasePackageId;
            /// <summary>
            /// Written on disappearing with the selected transport product id, or 0 when nothing is
            /// selected. It keeps -1 until then.
            /// </summary>
            internal int SelectedTransportProductId = -1;
            /// <summary>
            /// Material to select, or to process when AutoProcess is set, on appearing. 0 means
            /// none.
            /// </summary>
            internal int DisplayTransportProductId;
            /// <summary>
            /// List source used when DisplayLeasePackageId is 0.
            /// </summary>
            internal DWObservableCollection<TransportProduct> TransportProducts;
            internal string Header;
            internal bool AutoProcess;
            /// <summary>
            /// Set after each processing that reaches the database write.
            /// </summary>
            internal bool modified;
            /// <summary>
            /// Latest id of the active collo, after creation or after upload renumbering.
            /// </summary>
            internal int newColloId;
            /// <summary>
            /// Latest id of the active lease package, after creation or after upload renumbering.
            /// </summary>
            internal int newLeasePackageId;
            /// <summary>
            /// Set just before the page pops itself because the pick request is no longer being
            /// picked.
            /// </summary>
            internal bool forceReturn;

            internal ModelParam() { }
            /// <summary>
            /// Copies the base parameter, which lets getUnpackingTarget change the target ids
            /// without touching the page's own parameter.
            /// </summary>
            internal ModelParam(PickPageModel.ModelParamBase source) : base(source)
            { }
        };

        private enum ProductSortT
        {
            Code = 1,
            Name = 2,
            Sequence = 3,
            StoreSequence = 4,
        }

        // Private methods
        private async Task fillMaterials()
        {
            // Remembers the selected id before clearing, so the same material can be selected
            // again after reloading.
            int materialId = CurrentMaterial?.Id ?? 0;
            Materials.Clear();
            if (_modelParam.DisplayLeasePackageId == 0)
            {
                Materials.AddRange(_modelParam.TransportProducts);
            }
            else
            {
                // Package products are read fresh from the local table, filtered by the displayed
                // lease package.
                Materials.AddRange(await _pickingDb.conn.Table<PackageProduct>().Where(pp => pp.LeasePackageId == _modelParam.DisplayLeasePackageId).ToListAsync());
            }
            RaisePropertyChanged("Materials");

            if (materialId != 0)
            {
                Material material = Materials.FirstOrDefault(tp => tp.Id == materialId);
                if (material != null)
                {
                    // Clearing the field first makes the Id-comparing setter treat the reloaded
                    // instance as a change, so the bindings refresh.
                    _currentMaterial = null;
                    CurrentMaterial = material;
                }
            }
        }

        /// <summary>
        /// Finds the material by product code, ignoring case via ToUpper. An unknown code warns and
        /// returns false. Unless the scan mode is interactive, one unit is processed straight away;
        /// in interactive mode, fixed or not, the material is only selected.
        /// </summary>
        private async ValueTask<bool> evalCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            try
            {
                string uCode = code.ToUpper();
                Material material = Materials.FirstOrDefault(m => m.ProductCode.ToUpper() == uCode);

                if (material == null)
                {
                    // Warns about an unknown code and reports false without changing the
                    // selection.
                    await _userDialogs.AlertAsync(rscMessages.ColloSelectPage_unknownCode, true, rscMessages.Warning);
                    return false;
                }
                if (material != null)
                {
                    if (!ScanEvalInteractive)
                    {
                        await processMaterial(material, 1);
                    }
                    else
                    {
                        CurrentMaterial = material;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
            finally
            {
                // Hides any loading indicator on every exit path.
                _userDialogs.HideLoading();
            }
            return false;
        }

        /// <summary>
        /// Scroll handler. It clears the result message of the item now in the center, so messages
        /// disappear as the user scrolls. Any exception, such as an index outside the list, is
        /// swallowed.
        /// </summary>
        private void resetMaterialProcessed(ItemsViewScrolledEventArgs e)
        {
            if (Materials.Count > 0)
            {
                try
                {
                    Material m = Materials[e.CenterItemIndex];
                    if (m.MaterialProcessedText != null)
                    {
                        m.MaterialProcessedText = null;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Example: Cnt 3 with addCnt 1 writes at once when the material is current. Cnt 0 shows an
        /// alert and only selects the material. Transport products use the page's own ids as the
        /// target, and package products need a target chosen by the user.
        /// </summary>
        private async Task processMaterial(Material material, double addCnt)
        {
            // Sicherstellen, Mengenlimits beachten
            if (material.Cnt <= 0)
            {
                // Alert
                await _userDialogs.AlertAsync(string.Format(rscMessages.NoQuantityToProcess, material.UnitName), true, rscMessages.Cancel);
                // A count of 0 or less turns the call into a plain selection with no database
                // write.
                addCnt = 0;
            }
            string msg = null;
            // Example: Cnt 3 and addCnt 5 ask the user, then process 3 or nothing. A Cnt of 0 or
            // less already forced addCnt to 0 above, so this check does not fire for it.
            if (addCnt > 0 && material.Cnt < addCnt)
            {
                // Alert
                if (await _userDialogs.ConfirmAsync(string.Format(rscMessages.LimitQuantityToProcess, material.Cnt, material.UnitName), true, rscMessages.InvalidQuantity, rscMessages.OK, rscMessages.Cancel))
                {
                    addCnt = material.Cnt;
                }
                else
                {
                    addCnt = 0;
                }
            }
            // Nothing to write, so the material is marked with an empty message and selected.
            if (addCnt == 0)
            {
                material.MaterialProcessedText = "";
                if (CurrentMaterial != material)
                {
                    CurrentMaterial = material;
                }
            }
            else
            {
                ModelParam processParam;
                if (IsTransportProduct)
                {
                    processParam = _modelParam;
                }
                else
                {
                    // A cancelled or empty choice ends processing without any write.
                    if ((processParam = await getUnpackingTarget()) == null)
                    {
                        return;
                    }
                }
                MaterialPage page = (MaterialPage)CurrentPage;
                // When the material is already current the write happens at once. Otherwise the
                // list scrolls to it, and the write waits until the scroll handler sees this
                // material in the center. That handler then restores the default scroll handler
                // and writes. If that material never reaches the center, nothing is written.
                if (CurrentMaterial == material)
                {
                    await updateDb();
                    RaisePropertyChanged("MaterialProcessedText");
                }
                else
                {
                    page.MaterialScrolled = new MaterialPage.dlgMaterialScrolled(async (e) =>
                    {
                        if (Materials[e.CenterItemIndex].Id == material.Id)
                        {
                            page.MaterialScrolled = new MaterialPage.dlgMaterialScrolled(resetMaterialProcessed);
                            await updateDb();
                            RaisePropertyChanged("MaterialProcessedText");
                        }
                    });
                    page.showMaterial(material);
                }

                // Collos und PackageProducts beim Abpacken vorhanden sein können, aber auch _modelParam
                async Task updateDb()
                {
                    try
                    {
                        // Packing mode. An existing package product with the same LeaseId gets the
                        // added count, and otherwise a new one is created. The first
                        // AssignMaterial argument says whether the record is new.
                        if (processParam.LeasePackageId != 0) // Me packing Mode
                        {
                            PackageProduct pp = await _pickingDb.conn.Table<PackageProduct>().FirstOrDefaultAsync(pp => (pp.LeasePackageId == processParam.LeasePackageId) && (pp.LeaseId == material.LeaseId));
                            if (pp != null)
                            {
                                await _pickingDb.AssignMaterial(false, material, pp, addCnt);
                            }
                            else
                            {
                                pp = new PackageProduct(processParam.LeasePackageId, material);
                                await _pickingDb.AssignMaterial(true, material, pp, addCnt);
                            }
                            // prepare message
                            LeasePackage lp = await _pickingDb.conn.FindAsync<LeasePackage>(processParam.LeasePackageId);
                            if (lp != null)
                            {
                                bool modify = false;
                                // The package is attached to the transport when there is one, and
                                // otherwise to the pick request. Example: TransportId 0 and
                                // PickRequestId 12 store 12. It is saved again only when the
                                // transport or collo id actually changed.
                                int id = processParam.TransportId > 0 ? processParam.TransportId : processParam.PickRequestId;
                                if (id != 0 && lp.TransportId != id)
                                {
                                    modify = true;
                                    lp.TransportId = id;
                                }
                                if (processParam.ColloId != 0 && lp.ColloId != processParam.ColloId)
                                {
                                    modify = true;
                                    lp.ColloId = processParam.ColloId;
                                }
                                if (modify)
                                {
                                    await _pickingDb.AssignLeasePackages(new List<LeasePackage>() { lp }, false);
                                }
                            }
                            // Only this packing branch writes without calling saveChanges
                            // afterwards.
                            if (processParam.TransportId != 0)
                            {
                                msg = string.Format((processParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport ? rscMessages.QuantityPickRequestPacked : rscMessages.QuantityTransportPacked), addCnt, material.UnitName);
                            }
                            else
                            {
                                msg = string.Format(rscMessages.QuantityPacked, addCnt, material.UnitName);
                            }
                            MaterialProcessedTextColor = Color.Green;
                        }
                        else if (processParam.TransportId != 0) // Me transport assign process mode
                        {
                            // Transport mode. The target transport product is found by transport
                            // id and LeaseId, or created.
                            TransportProduct tp = await _pickingDb.conn.Table<TransportProduct>().FirstOrDefaultAsync(tp => (tp.TransportId == processParam.TransportId) && (tp.LeaseId == material.LeaseId));
                            if (tp != null)
                            {
                                await _pickingDb.AssignMaterial(false, material, tp, addCnt);
                            }
                            else
                            {
                                tp = new TransportProduct(processParam.TransportId, material);
                                await _pickingDb.AssignMaterial(true, material, tp, addCnt);
                            }
                            msg = string.Format((processParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport ? rscMessages.QuantityPickRequest : rscMessages.QuantityTransport), addCnt, material.UnitName);
                            MaterialProcessedTextColor = Color.Green;
                            await saveChanges(false);
                        }
                        else if (processParam.PickRequestId != 0) // Me pickrequest assign process mode
                        {
                            // Pick request mode. The pick request id is stored in the TransportId
                            // column of the transport product.
                            TransportProduct tp = await _pickingDb.conn.Table<TransportProduct>().FirstOrDefaultAsync(tp => (tp.TransportId == processParam.PickRequestId) && (tp.LeaseId == material.LeaseId));
                            if (tp != null)
                            {
                                await _pickingDb.AssignMaterial(false, material, tp, addCnt);
                            }
                            else
                            {
                                tp = new TransportProduct(processParam.PickRequestId, material);
                                await _pickingDb.AssignMaterial(true, material, tp, addCnt);
                            }
                            msg = string.Format(rscMessages.QuantityPickRequest, addCnt, material.UnitName);
                            MaterialProcessedTextColor = Color.Green;
                            await saveChanges(false);
                        }
                        else
                        {
                            // No target id is set, so nothing is written and a red message is
                            // shown instead.
                            msg = rscMessages.MaterialPageModel_noTargetSelected;
                            MaterialProcessedTextColor = Color.Red;
                        }
                        material.MaterialProcessedText = msg;
                        // Raises a change event for the whole collection, so the list redraws the
                        // changed counts and messages.
                        Materials.RaiseOnCollectionChanged(); // provoke a complete update of the collection
                        _modelParam.modified = true;
                        RaisePropertyChanged("CntChanges");
                    }
                    catch (Exception ex)
                    {
                        await _userDialogs.AlertAsync(ex.Message, rscMessages.ErrorProcessingMaterial);
                    }
                };
            }
        }

        /// <summary>
        /// Offers only the targets that exist. Repack appears when the active lease package differs
        /// from the displayed one. In the Transport instance the button labels for the transport id
        /// and the pick request id are swapped. Returns a copy of the parameter narrowed to the
        /// chosen target, or null.
        /// </summary>
        private async Task<ModelParam> getUnpackingTarget()
        {
            List<string> buttons = new List<string>();
            if (_modelParam.LeasePackageId != 0)
            {
                if (_modelParam.LeasePackageId != _modelParam.DisplayLeasePackageId)
                {
                    buttons.Add(rscMessages.MaterialPageModel_repack);
                }
            }
            if (_modelParam.TransportId != 0)
            {
                buttons.Add((_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest) ? rscMessages.PickRequestPage_assignToTransport : rscMessages.PickRequestPage_assignToPickRequest);
            }
            if (_modelParam.PickRequestId != 0)
            {
                buttons.Add((_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.PickRequest) ? rscMessages.PickRequestPage_assignToPickRequest : rscMessages.PickRequestPage_assignToTransport);
            }
            if (buttons.Count == 0)
            {
                await _userDialogs.AlertAsync(rscMessages.MaterialPageModel_noUnpackTarget, false, rscMessages.Warning, rscMessages.Cancel);
                return null;
            }
            // The button texts returned by the sheet are compared with the resource strings to
            // decide the branch.
            string action = await _userDialogs.ActionSheetAsync(rscMessages.ProcessPackageContent, rscMessages.Cancel, null, null, buttons.ToArray());
            if (action == rscMessages.Cancel)
            {
                return null;
            }
            // Repack keeps every id of the copy, so updateDb takes the packing branch with the
            // active lease package.
            ModelParam processParam = new ModelParam(_modelParam);
            if (action != rscMessages.MaterialPageModel_repack)
            {
                if (action == rscMessages.PickRequestPage_assignToTransport)
                {
                    if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport)
                    {
                        // In the Transport instance this label belongs to the pick request button,
                        // so that id is moved into TransportId. Clearing the other ids then sends
                        // updateDb to transport mode.
                        processParam.TransportId = processParam.PickRequestId;
                    }
                    processParam.PickRequestId = 0;
                    processParam.LeasePackageId = 0;
                    processParam.ColloId = 0;
                }
                else if (action == rscMessages.PickRequestPage_assignToPickRequest)
                {
                    if (_modelParam.Instance == PickPageModel.ModelParamBase.InstanceT.Transport)
                    {
                        // The mirror case: the transport id becomes the pick request id, so
                        // updateDb takes pick request mode.
                        processParam.PickRequestId = processParam.TransportId;
                    }
                    processParam.TransportId = 0;
                    processParam.LeasePackageId = 0;
                    processParam.ColloId = 0;
                }
            }
            return processParam;
        }

        private async Task createLeasePackage()
        {
            // The created lease package comes back through ReverseInit.
            await CoreMethods.PushPageModel<CreateLeasePackagePageModel>(new CreateLeasePackagePageModel.ModelParam(_modelParam));
        }

        private async Task createCollo()
        {
            await CoreMethods.PushPageModel<CreateColloPageModel>(new CreateColloPageModel.ModelParam(_modelParam));
        }

        /// <summary>
        /// Runs only when forced or when auto-upload is on. A forced run uses a change threshold of
        /// 1, and otherwise PickingDb.minCntChanges chooses the threshold, depending on whether a
        /// lease package is active.
        /// </summary>
        private async Task saveChanges(bool force)
        {
            if (force || _modelParam.autoUpload)
            {
                if (await _modelParam.SaveChanges(force ? 1 : PickingDb.minCntChanges(_modelParam.LeasePackageId != 0), _modelParam.ColloId, _modelParam.LeasePackageId) is PickPageModel.cSaveChangesResult result)
                {
                    if (result.success)
                    {
                        // New Colli uploaded ? Take new id
                        if (result.colliTransIdList != null)
                        {
                            if (_modelParam.ColloId != 0)
                            {
                                // After an upload a temporary collo id may be replaced by the
                                // server's id, and the active target follows that new id.
                                if (result.colliTransIdList.TryGetValue(_modelParam.ColloId, out int id))
                                {
                                    _modelParam.ColloId = _modelParam.newColloId = id;
                                }
                            }
                        }
                        // New Lease package uploaded ? Take new id
                        if (result.leasePackageTransIdList != null)
                        {
                            if (_modelParam.LeasePackageId != 0)
                            {
                                if (result.leasePackageTransIdList.TryGetValue(_modelParam.LeasePackageId, out int id))
                                {
                                    _modelParam.LeasePackageId = _modelParam.newLeasePackageId = id;
                                }
                            }
                        }
                        // The pick request is no longer in picking, so the page pops with
                        // forceReturn set and skips the reload.
                        if (result.pickRequestNotPicking)
                        {
                            _modelParam.forceReturn = true;
                            await CoreMethods.PopPageModel(false, true);
                            return;
                        }
                        // Reloads the list so it shows the counts after the upload.
                        await fillMaterials();
                        RaisePropertyChanged("CntChanges");
                    }
                }
            }
        }

        private async Task setSort()
        {
            if (await ProductSort.MaterialSort.selectSort())
            {   // Reset sort
                await fillMaterials();
            }
        }

        private async Task printPackageLabel()
        {
            try
            {
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                // Sends a warehouse label print request for the displayed lease package. The
                // loading indicator stays until the finally block.
                await _dwWcf.AppDataRequest<BTSBase>(BTSCommand.printWhLabel, new BTSPrint() { item = new BTSItem(_modelParam.DisplayLeasePackageId, FacProductObjectT.WhLeasePackage) });
            }
            catch (Exception exept)
            {
                await _userDialogs.AlertAsync(exept.Message, rscMessages.Error);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

    }
}
