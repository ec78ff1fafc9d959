/*
 * Lets the user pick a packaging product and enter or scan a code to create a new lease package
 * for the current project, then returns it to the calling page. Each time the page appears,
 * packaging products are fetched from the server, merged with the local picking database and shown
 * in PackagingProducts, with the local data as the fallback. Scans and typed entries both go
 * through evalCode, which either selects a product by its code or sets the new package code,
 * depending on ScanProductCode. CreateLeasePackageCommand checks the code for duplicates, stores
 * the package locally and pops the page with the result in ModelParam.NewLeasePackage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using Acr.UserDialogs;
using System.Linq;
using System;
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking.Models;
using FreshMvvm;
using Xamarin.CommunityToolkit.ObjectModel;
using BELMEZA.Scan.Communication;

namespace BELMEZA.Scan.Picking.PageModels
{
    public class CreateLeasePackagePageModel : FreshBasePageModel
    {
        /// <summary>
        /// Navigation parameter that is passed in through Init and handed back when the page is
        /// popped, with NewLeasePackage set to the created package.
        /// </summary>
        internal class ModelParam : PickPageModel.ModelParamBase
        {
            internal LeasePackage NewLeasePackage;

            /// <summary>
            /// Copies the shared picking context (project, transport, pick request, collo) from the
            /// caller's parameter through the base constructor.
            /// </summary>
            internal ModelParam(PickPageModel.ModelParamBase source)
                : base(source)
            {
            }
        }


        private IDwUserDialogs _userDialogs;
        private DwWcf.IDwWcf _dwWcf;
        private IDocumentCache _documentCache;

        private IPickingDb _pickingDb;

        private ScannerHandler _scannerHandler;
        private string _entryBarCodePlaceholder;
        private string _scannerCode;
        private ModelParam _modelParam;
        public DWObservableCollection<PackagingProduct> PackagingProducts { get; private set; }
        private bool _showProductImages = true;
        private PackagingProduct _currentPackagingProduct;
        /// <summary>
        /// Static, so the last selected product is kept across instances of this page for the app's
        /// lifetime. It is seeded from Preferences only while it is still 0.
        /// </summary>
        private static int _recentPackagingProductId;
        private string _newLeasePackageCode;
        private string _newLeasePackageName;
        private bool _scanProductCode;
        private bool _autoPackageCode;

        public CreateLeasePackagePageModel(IDwUserDialogs userDialogs, DwWcf.IDwWcf iDwWcf, IPickingDb pickingDb, IDocumentCache documentCache)
        {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;
            _pickingDb = pickingDb;
            _documentCache = documentCache;
            PackagingProducts = new DWObservableCollection<PackagingProduct>(true, null);
            // Clear and AddRange both change the collection, so the loaded-count text is refreshed
            // after every reload.
            PackagingProducts.CollectionChanged += (s, e) => { RaisePropertyChanged("PackagingProductLoadedText"); };
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // The handler calls ScannedDataCollected for each scan. Scanning is switched on in
            // ViewIsAppearing and off in ViewIsDisappearing.
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
            _showProductImages = Preferences.Get("ShowProductImages", true, "BELMEZA.scan");
            _autoPackageCode = Preferences.Get("AutoPackageCode", false, "pickingProfile");
            // Becomes null if initData is not a ModelParam. Later code reads ProjectId from it
            // without a null check.
            _modelParam = initData as ModelParam;
            ProductSort.PackagingProductsSort = new ProductSort("PackagingProduct_Sort");
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            // Products must be loaded first, so that the recent product id below can be matched
            // against the list.
            await LoadPackagingProducts();
            _scannerHandler.enableScanner(true);

            if (_recentPackagingProductId == 0) _recentPackagingProductId = Preferences.Get("RecentPackagingProduct", 0, "BELMEZA.scan");
            if (_recentPackagingProductId != 0)
            {
                // If the remembered id is no longer in the loaded list, the current selection is
                // left unchanged.
                var pp = PackagingProducts.FirstOrDefault(pp => pp.Id == _recentPackagingProductId);
                if (pp != null)
                {
                    CurrentPackagingProduct = pp;
                }
            }
            base.ViewIsAppearing(sender, e);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            _scannerHandler.enableScanner(false);

            // Only the in-memory static id is updated here. The persisted preference is written
            // only when a package is actually created.
            if (CurrentPackagingProduct != null) _recentPackagingProductId = CurrentPackagingProduct.Id;
        }

        public bool ShowProductImages
        {
            get { return _showProductImages; }
        }

        public string EntryBarCodePlaceholder
        {
            get => _entryBarCodePlaceholder;
            set
            {
                _entryBarCodePlaceholder = value;
                RaisePropertyChanged("EntryBarCodePlaceholder");
            }
        }

        public bool CanCreateLeasePackage
        {
            get
            {
                // Needs a valid product, plus either automatic codes or a non-empty code. For
                // example, a valid product with an empty code is allowed only when AutoPackageCode
                // is true.
                return (CurrentPackagingProduct?.Valid ?? false) &&
                    (_autoPackageCode || !string.IsNullOrEmpty(NewLeasePackageCode));
            }
        }

        public string ScannerCode
        {
            get => _scannerCode;
            set
            {
                _scannerCode = value;
                RaisePropertyChanged("ScannerCode");
            }
        }

        public string NewLeasePackageCode
        {
            get { return _newLeasePackageCode; }
            set
            {
                _newLeasePackageCode = value;
                RaisePropertyChanged("NewLeasePackageCode");
                RaisePropertyChanged("CanCreateLeasePackage");
            }
        }

        public string NewLeasePackageName
        {
            get { return _newLeasePackageName; }
            set
            {
                _newLeasePackageName = value;
                RaisePropertyChanged("NewLeasePackageName");
            }
        }

        public PackagingProduct CurrentPackagingProduct
        {
            get { return _currentPackagingProduct; }
            set
            {
                // Notifications, including CanCreateLeasePackage, are raised only when the
                // reference actually changes.
                if (value != _currentPackagingProduct)
                {
                    _currentPackagingProduct = value;
                    RaisePropertyChanged("CurrentPackagingProduct");
                    RaisePropertyChanged("CanCreateLeasePackage");
                }
            }
        }

        public bool ScanProductCode
        {
            get { return _scanProductCode; }
            set
            {
                _scanProductCode = value;
                RaisePropertyChanged("ScanProductCode");
            }
        }

        /// <summary>
        /// The first number is the total count, the second counts products whose ProjectId is not
        /// -1. For example, 10 products with 3 at -1 give 10 and 7.
        /// </summary>
        public string PackagingProductLoadedText => string.Format(rscMessages.cntPackagingProductsLoaded,
            PackagingProducts.Count, PackagingProducts.Count(pp => pp.ProjectId != -1));

        #region commands

        /// <summary>
        /// Each property read builds a new command instance. Errors from evalCode are shown in an
        /// alert instead of being thrown.
        /// </summary>
        public IAsyncCommand EntryCodeReturnCommand => new AsyncCommand(async () =>
        {
            if (!string.IsNullOrEmpty(ScannerCode))
            {
                try
                {
                    await evalCode(ScannerCode);
                }
                catch (Exception ex)
                {
                    await _userDialogs.AlertAsync(ex.Message, rscMessages.Error, null);
                }
            }
        });

        public IAsyncCommand CreateLeasePackageCommand => new AsyncCommand(
            async () =>
            {
                // Same condition as the code part of CanCreateLeasePackage. It repeats the check
                // because the command itself has no CanExecute.
                if (_autoPackageCode || !string.IsNullOrEmpty(NewLeasePackageCode))
                {
                    await returnNewLeasePackage();
                }

            });

        public IAsyncCommand DownloadUpdateCommand =>
            new AsyncCommand(async () =>
            {
                await LoadPackagingProducts();
            });

        public IAsyncCommand SortCommand => new AsyncCommand(setSort);

        #endregion commands

        /// <summary>
        /// Scanner callback. Nothing awaits it, so every exception is caught and shown here.
        /// ScannerCode is set first so the entry shows the scanned value.
        /// </summary>
        private async void ScannedDataCollected(Barcode barcode)
        {
            try
            {
                ScannerCode = barcode.Data;
                if (!string.IsNullOrEmpty(barcode.Data)) await evalCode(barcode.Data);
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error, null);
            }
        }

        private async Task<bool> evalCode(string code)
        {
            if (string.IsNullOrEmpty(code)) return false;

            // In product-scan mode the code is matched case-insensitively by uppercasing both
            // sides. After a match the mode is switched off, so the next scan sets the package
            // code.
            if (_scanProductCode)
            {
                string uCode = code.ToUpper();
                PackagingProduct pp = PackagingProducts.FirstOrDefault(pp => pp.ProductCode.ToUpper() == uCode);
                if (pp != null)
                {
                    CurrentPackagingProduct = pp;
                    ScanProductCode = false;
                }
                else
                {
                    await _userDialogs.AlertAsync(rscMessages.ColloSelectPage_unknownCode);
                }
            }
            else
            {
                // Outside product-scan mode, any scanned or typed code becomes the package code,
                // and CanCreateLeasePackage is re-evaluated.
                NewLeasePackageCode = code;
            }


            return false;
        }

        private async Task LoadPackagingProducts()
        {
            try
            {
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                // Logos are requested as hashes only when images are shown, so the document cache
                // can decide which logos to load.
                var packagingProductInfo = await _dwWcf.AppDataRequest<BTSPackagingProductInfo>(BTSCommand.getPackagingProductInfo,
                    new BTSGetPackagingProductInfo() { projectId = _modelParam.ProjectId, includelogo = ShowProductImages ? BTSIncludeLogo.Hash : BTSIncludeLogo.No });
                _userDialogs.HideLoading();
                Task tLoadLogo = null;
                if (packagingProductInfo?.packagingProducts != null)
                {
                    // The logo load starts before the database merge and is awaited at the end, so
                    // the downloads overlap with the local work.
                    tLoadLogo = ShowProductImages ? _documentCache.LoadLogosAsync(packagingProductInfo.packagingProducts.Select(m => new cItemLogoHash() { item = sIdOt.FromBTSItem(m.productLogoItem), hash = m.productLogoHash }).ToList()) : null;
                    PackagingProducts.Clear();
                    // Used as a worklist: matched products are removed, leaving only local
                    // products the server did not return. For example, server ids {1,2} and local
                    // {2,3} give new 1, refreshed 2 and leftover {3}.
                    List<PackagingProduct> pickingPackagingProducts = await _pickingDb.GetPackagingProducts(_modelParam.ProjectId, includeCommons: true);
                    List<PackagingProduct> packagingProducts = new List<PackagingProduct>();
                    foreach (BTSPackagingProduct btsPackagingProduct in packagingProductInfo.packagingProducts)
                    {
                        PackagingProduct packagingProduct = pickingPackagingProducts.FirstOrDefault(pp => pp.Id == btsPackagingProduct.productId);
                        if (packagingProduct == null)
                        {
                            packagingProduct = new PackagingProduct(btsPackagingProduct);
                        }
                        else
                        {
                            // Existing local record is refreshed from the server data, keeping the
                            // same object instance.
                            packagingProduct.fill(btsPackagingProduct);
                            pickingPackagingProducts.Remove(packagingProduct);
                        }
                        packagingProducts.Add(packagingProduct);
                    }

                    PackagingProducts.AddRange(packagingProducts);

                    // Receives both the merged server list and the local leftovers that had no
                    // server match.
                    await _pickingDb.SaveItems<PackagingProduct>(packagingProducts, pickingPackagingProducts); ;
                }
                else if (PackagingProducts.Count == 0)
                {
                    PackagingProducts.Clear();
                    PackagingProducts.AddRange(await _pickingDb.GetPackagingProducts(_modelParam.ProjectId, includeCommons: true));
                }

                if (tLoadLogo != null)
                {
                    await tLoadLogo;
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error, null);
                // On any failure the list falls back to the local database, after the error has
                // been shown.
                PackagingProducts.Clear();
                PackagingProducts.AddRange(await _pickingDb.GetPackagingProducts(_modelParam.ProjectId, includeCommons: true));
            }
            finally
            {
                _userDialogs.HideLoading();
            }
            RaisePropertyChanged("PackagingProducts");
        }

        private async Task returnNewLeasePackage()
        {
            try
            {
                // An empty or whitespace-only code leads to the automatic-code branch.
                string code = NewLeasePackageCode?.Trim().cut(50);
                bool autoPackageCode = false;
                if (string.IsNullOrEmpty(code))
                {
                    autoPackageCode = _autoPackageCode;
                    // The resource placeholder is used as the code, and the real code generation
                    // is left to CreateLeasePackage through the autoPackageCode flag.
                    code = rscMessages.autoCode;
                }
                else
                {
                    // The entered code is uppercased and compared for equality with the stored
                    // Code values.
                    string uCode = code.ToUpper();
                    //vorhandene LeasePackage mit gleichem Code?
                    LeasePackage lp = await _pickingDb.conn.Table<LeasePackage>().Where(lp => lp.Code == uCode).FirstOrDefaultAsync();

                    if (lp != null)
                    {
                        await _userDialogs.AlertAsync(String.Format(rscMessages.CreateLeasePackagePageModel_codeNotUnique, lp.Code), true, rscMessages.Warning);
                        // On a duplicate the page stays open so the user can change the code.
                        return;
                    }

                }


                // Persisted here only, so the next session preselects the product that was last
                // used for a successful creation.
                Preferences.Set("RecentPackagingProduct", CurrentPackagingProduct.Id, "BELMEZA.scan");

                LeasePackage newLeasePackage = new LeasePackage(true);
                newLeasePackage.Code = code;
                newLeasePackage.Name = NewLeasePackageName?.Trim().cut(50);

                newLeasePackage.PackageProductId = CurrentPackagingProduct.Id;

                newLeasePackage.ProjectId = _modelParam.ProjectId;
                // Falls back to the pick request id when there is no positive transport id. For
                // example, TransportId 0 and PickRequestId 17 give 17.
                newLeasePackage.TransportId = _modelParam.TransportId > 0 ? _modelParam.TransportId : _modelParam.PickRequestId;
                newLeasePackage.ColloId = _modelParam.ColloId;

                await _pickingDb.CreateLeasePackage(newLeasePackage, autoPackageCode);

                // The caller reads the result from the same parameter object that it passed in.
                _modelParam.NewLeasePackage = newLeasePackage;
                await CoreMethods.PopPageModel(_modelParam, false, true);
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error, null);
            }
        }

        private async Task setSort()
        {
            // Reloads only when the sort dialog reports a change, which refetches and rebuilds the
            // list.
            if (await ProductSort.PackagingProductsSort.selectSort())
            {
                await LoadPackagingProducts();
            }
        }
    }
}
