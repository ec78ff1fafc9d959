/*
 * Backs the page for creating a black box package during goods-in. Init either takes over a draft
 * left by an earlier instance or starts a fresh package, and stamps it with the project, transport
 * and purchase document ids of the current goods-in context. Scanned or typed codes go into the
 * package code, and photos are stored in the document cache and shown through ShowLogo. Creating
 * checks that the code is unique within the project, stores the package, hands it back through
 * ModelParam, may trigger an upload and then resets the form.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

using FreshMvvm;

using BELMEZA.Scan.Common;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Interfaces;

using BELMEZA.Scan.GoodsIn.Models;
using SQLite;
using System.Linq;

namespace BELMEZA.Scan.GoodsIn.PageModels
{
    public class CreateBlackBoxPageModel : FreshBasePageModel
    {
        IDwUserDialogs _userDialogs;

        IDwWcf _dwWcf;
        IDocumentCache _documentCache;
        IGoodsInDb _goodsInDb;
        IMediaService _mediaService;
        ScannerHandler _scannerHandler;

        string _entryBarCodePlaceholder;
        string _scannerCode;
        internal class ModelParam : GoodsInPageModel.ModelParamBase
        {
            internal ModelParam(GoodsInPageModel.ModelParamBase source) : base(source) { }
            /// <summary>
            /// Set by createBlackBoxPackage to the package it has just stored, so whoever holds
            /// this same parameter object can pick up the new package.
            /// </summary>
            internal BlackBoxPackage NewBlackBoxPackage;
        }
        ModelParam _modelParam;

        /// <summary>
        /// Static, so it outlives the page instance: ViewIsDisappearing parks an unstored package
        /// that has editable data here, and the next Init takes it over and clears it. At most one
        /// draft is kept.
        /// </summary>
        static BlackBoxPackage _recentBlackBoxPackage;

        /// <summary>
        /// automatic create black box code or enter the code manual
        /// </summary>
        bool _autoBlackBoxPackageCode;
        /// <summary>
        /// When true, creating also forces an upload through saveChanges(true), and the button text
        /// switches to the create-and-print message.
        /// </summary>
        bool _autoPrintBlackBoxLabel;

        ImageSource _showLogo;
        /// <summary>
        /// Target size for ResizeLogoCommand. An empty size hides the resize action through
        /// ResizeLogoVisible.
        /// </summary>
        BTSSize _imageSize;
        public BlackBoxPackage BlackBoxPackage { set; get; }

        #region ctor

        public CreateBlackBoxPageModel(IDwUserDialogs userDialogs
                                     , IDwWcf iDwWcf
                                     , IGoodsInDb goodsInDb
                                     , IDocumentCache documentCache
                                     , IMediaService mediaService)
        {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;
            _goodsInDb = goodsInDb;
            _documentCache = documentCache;
            _mediaService = mediaService;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Precondition: initData must be a ModelParam, because initBlackBoxPackage reads its
            // ids straight away.
            _modelParam = initData as ModelParam;

            initBlackBoxPackage(_recentBlackBoxPackage);
            // Cleared right after use so the same draft is never restored twice.
            _recentBlackBoxPackage = null;

            // Must exist before ViewIsAppearing, which enables it, and before ViewIsDisappearing,
            // which disables it.
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);

            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

            // Read once per Init from the goodsInProfile preferences, so a changed setting only
            // takes effect the next time the page is initialised.
            _autoBlackBoxPackageCode = Preferences.Get("AutoBlackBoxPackageCode", false, "goodsInProfile");
            _autoPrintBlackBoxLabel = Preferences.Get("AutoPrintBlackBoxLabel", false, "goodsInProfile");
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            _scannerHandler.enableScanner(true);

            // Read again on every appearance, so a size changed in the settings applies on return;
            // ResizeLogoVisible is re-raised for that reason.
            _imageSize = new BTSSize(Preferences.Get("ImageSize", "", "goodsInProfile"));
            RaisePropertyChanged(nameof(ResizeLogoVisible));

            base.ViewIsAppearing(sender, e);
        }
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            _scannerHandler.enableScanner(false);

            // A negative Id is treated as not yet stored. Only such a package with editable data
            // is kept as a draft; in every other case the draft slot is emptied.
            if (BlackBoxPackage.Id < 0 && BlackBoxPackage.HasEditableData)
                _recentBlackBoxPackage = BlackBoxPackage;
            else
                _recentBlackBoxPackage = null;
        }

        #endregion ctor

        #region properties


        public string EntryBarCodePlaceholder
        {
            get
            {
                return _entryBarCodePlaceholder;
            }
            set
            {
                _entryBarCodePlaceholder = value;
                RaisePropertyChanged(nameof(EntryBarCodePlaceholder));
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

        public ImageSource ShowLogo
        {
            get
            {
                // Built lazily on first read. Later changes go through setShowLogo, which also
                // raises the change notification.
                if (_showLogo == null)
                    setShowLogo();
                return _showLogo;
            }
        }

        public string BlackBoxPackageCode
        {
            get
            {
                return BlackBoxPackage.Code;
            }
            // Also raises CanCreateBlackBox, which depends on the code when auto-code is off: with
            // auto-code off and an empty code it is false, and after scanning "ABC" it becomes
            // true.
            set
            {
                if (BlackBoxPackage.Code != value)
                {
                    BlackBoxPackage.Code = value;
                    RaisePropertyChanged(nameof(BlackBoxPackageCode));
                    RaisePropertyChanged(nameof(CanCreateBlackBox));
                }
            }
        }

        public double? VolGross
        {
            get
            {
                return BlackBoxPackage.VolGross;
            }
            set
            {
                // Only raises when the value really differs. Volume changes computed by the
                // package itself reach the view through SizeChangedCommand.
                if (value != BlackBoxPackage.VolGross)
                {
                    BlackBoxPackage.VolGross = value;
                    RaisePropertyChanged(nameof(VolGross));
                }
            }
        }

        #endregion

        #region Properties Commands
        public bool ResizeLogoVisible => !_imageSize.IsEmpty;
       
        /// <summary>
        /// Returns true if the code is created automatically or Code is not empty
        /// </summary>
        public bool CanCreateBlackBox => _autoBlackBoxPackageCode || !string.IsNullOrEmpty(BlackBoxPackage.Code);

        public string CreateText => _autoPrintBlackBoxLabel ? rscMessages.NewItem_createAndPrint : rscMessages.NewItem_create;

        /// <summary>
        /// A new command object is built on every read. The entry is cleared only when evalCode
        /// accepts the code, and any exception is shown as an error alert.
        /// </summary>
        public IAsyncCommand EntryCodeReturnCommand => new AsyncCommand(async () =>
                {
                    if (!string.IsNullOrEmpty(ScannerCode))
                    {
                        try
                        {
                           if(evalCode(ScannerCode))
                                ScannerCode = null;
                        }
                        catch (Exception ex)
                        {
                            await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                        }
                    }
                });

        public IAsyncCommand TakeFotoCommand => new AsyncCommand(takePhotoAsync);
        public IAsyncCommand SelectFotoCommand => new AsyncCommand(selectPhotoAsync);

        public IAsyncCommand ResizeLogoCommand => new AsyncCommand(resizePhoto);

        /// <summary>
        /// Deletes the cached file, drops the in-memory bytes and lets setShowLogo fall back to the
        /// placeholder image.
        /// </summary>
        public ICommand ClearLogoCommand => new Command(() =>
                                                        {
                                                            clearCachedLogo();
                                                            BlackBoxPackage.Logo = null;
                                                            setShowLogo();
                                                        });
        public Command SizeChangedCommand => new Command(() =>
            {
                // setVolume reports whether the volume changed, and only then is the view told to
                // refresh VolGross.
                if (BlackBoxPackage.setVolume())
                    RaisePropertyChanged(nameof(VolGross));
            });
        public IAsyncCommand CreateBlackBoxCommand => new AsyncCommand(createBlackBoxPackage);

        #endregion

        #region private

        /// <summary>
        /// Scanner callback declared async void, so exceptions are caught here and shown rather
        /// than left to escape. The raw data is shown in ScannerCode first and cleared once it has
        /// been accepted.
        /// </summary>
        async void ScannedDataCollected(Barcode barcode)
        {
            try
            {
                ScannerCode = barcode.Data;
                if (!string.IsNullOrEmpty(barcode.Data))
                    if (evalCode(barcode.Data))
                        ScannerCode = null;
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
        }
        async Task takePhotoAsync()
        {
            // Any exception from capturing or saving, including a cancelled capture, is swallowed
            // without a message. A null result means nothing was taken.
            try
            {
                var photo = await MediaPicker.CapturePhotoAsync();
                if (photo != null)
                    await SavePhotoAsync(photo);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        async Task selectPhotoAsync()
        {
            try
            {
                var photo = await MediaPicker.PickPhotoAsync();
                if (photo != null)
                    await SavePhotoAsync(photo);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        async Task SavePhotoAsync(FileResult photo)
        {
            // The image is filed under the package Id and the black box detail object type. If the
            // returned path differs, the previous file is deleted before switching. Logo bytes are
            // cleared so that the file is what gets shown.
            var path = await _documentCache.SaveImageToCache(new sIdOt(BlackBoxPackage.Id, objectT.whBlackBoxDetail),
                                                               photo, Services.DocumentCache.blackBoxImagePath);
            if (BlackBoxPackage.LogoPath != path)
            {
                clearCachedLogo();
                BlackBoxPackage.LogoPath = path;
            }
            BlackBoxPackage.Logo = null;

            setShowLogo();
        }
        async Task resizePhoto()
        {
            // In-memory bytes are resized, saved as a new cache file, and replace any previous
            // file. Without bytes, the file at LogoPath is handed to the media service instead;
            // that call's result is not used here, and the image is rebuilt from the same path.
            if (BlackBoxPackage.Logo != null)
            {
                var resizedImage = await _mediaService.ResizeImageAsync(BlackBoxPackage.Logo,
                    _imageSize.width, _imageSize.height);

                var path = await _documentCache.SaveImageToCache(new sIdOt(BlackBoxPackage.Id, objectT.whBlackBoxDetail),
                    resizedImage, Services.DocumentCache.blackBoxImagePath);
                if (BlackBoxPackage.LogoPath != null)
                    _documentCache.TryDeleteFile(BlackBoxPackage.LogoPath);
                BlackBoxPackage.LogoPath = path;
            }
            else if (BlackBoxPackage.LogoPath != null)
            {
                await _mediaService.ResizeImageAsync(BlackBoxPackage.LogoPath,
                    _imageSize.width, _imageSize.height);
            }
            setShowLogo();
        }

        void clearCachedLogo()
        {
            if (BlackBoxPackage.LogoPath != null)
            {
                _documentCache.TryDeleteFile(BlackBoxPackage.LogoPath);
                BlackBoxPackage.LogoPath = null;
            }
        }
        void setShowLogo()
        {
            // Priority is file path first, then in-memory bytes, then the cache's placeholder
            // image for an empty id. The notification is raised in every case.
            if (BlackBoxPackage.LogoPath != null)
                _showLogo = new FileImageSource
                {
                    File = BlackBoxPackage.LogoPath
                };
            else if (BlackBoxPackage.Logo != null)
                _showLogo = ImageSource.FromStream(() => new MemoryStream(BlackBoxPackage.Logo));
            else
                _showLogo = _documentCache.ItemImage(sIdOt.Empty, true);
            RaisePropertyChanged(nameof(ShowLogo));
        }
        /// <summary>
        /// Any non-empty code is accepted and written into the package code, and true tells the
        /// caller to clear the entry field. BlackBoxPackage is raised so bindings to its members
        /// refresh.
        /// </summary>
        bool evalCode(string code)
        {
            if (string.IsNullOrEmpty(code))
                return false;

            BlackBoxPackageCode = code;

            RaisePropertyChanged(nameof(BlackBoxPackage));

            return true;
        }
        void initBlackBoxPackage(BlackBoxPackage recentBlackBoxPackage)
        {
            // The ids are always overwritten from _modelParam, so a restored draft is attached to
            // the current project, transport and purchase document. The property has a plain
            // setter, which is why the notifications below are raised by hand.
            BlackBoxPackage = recentBlackBoxPackage ?? new BlackBoxPackage(true);

            BlackBoxPackage.ProjectId = _modelParam.ProjectId;
            BlackBoxPackage.TransportId = _modelParam.TransportId;
            BlackBoxPackage.PurchaseOrderMasterId = _modelParam.PurchaseDocumentId;


            RaisePropertyChanged(nameof(BlackBoxPackage));

            RaisePropertyChanged(nameof(BlackBoxPackageCode));
            RaisePropertyChanged(nameof(VolGross));
            setShowLogo();

            ScannerCode = null;
        }
        async Task createBlackBoxPackage()
        {
            try
            {
                // Whitespace is trimmed and the result passed through cut(50) before the checks,
                // so a whitespace-only code counts as empty.
                var code = BlackBoxPackage.Code?.Trim().cut(50);
                bool autoPackageCode;
                if (string.IsNullOrEmpty(code))
                {
                    // With an empty code, creation goes ahead only when auto-code is on; the flag
                    // is then passed to CreateBlackBoxPackage. Otherwise an alert is shown and
                    // nothing is stored.
                    if (_autoBlackBoxPackageCode)
                    {
                        // the code is created automatically
                        autoPackageCode = _autoBlackBoxPackageCode;
                        code = rscMessages.autoCode;
                    }
                    else
                    {
                        await _userDialogs.AlertAsync(rscMessages.CreateBlackBoxPageModel_cannotCreateBlackBox, true);
                        return;
                    }
                }
                else
                {
                    autoPackageCode = false;
                    // The lookup is limited to the package's project and compares against the
                    // upper-cased code, so "abc" finds a stored "ABC". A match aborts creation
                    // with a warning naming the existing code.
                    var uCode = code.ToUpper();
                    var existing = await _goodsInDb.conn.Table<BlackBoxPackage>()
                        .Where(bb => bb.ProjectId == BlackBoxPackage.ProjectId)
                        .Where(bb => bb.Code == uCode)
                       .FirstOrDefaultAsync();

                    if (existing != null)
                    {
                        await _userDialogs.AlertAsync(string.Format(rscMessages.CreateBlackBoxPageModel_codeNotUnique, existing.Code)
                            , true, rscMessages.Warning);
                        return;
                    }
                }
                // Order matters: the package is stored first, then published to the parameter
                // object, then saved, and only then replaced by a fresh package. If any step
                // throws, the error is shown and the form keeps its data.
                await _goodsInDb.CreateBlackBoxPackage(BlackBoxPackage, autoPackageCode);
                _modelParam.NewBlackBoxPackage = BlackBoxPackage;
                await saveChanges(_autoPrintBlackBoxLabel);

                initBlackBoxPackage(null);
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
        }

        async Task saveChanges(bool force)
        {
            // Without force, an upload only happens when autoUpload is on.
            if (!force && !_modelParam.autoUpload)
                return;

            // Forced saves pass 1; otherwise GoodsInDb.minCntChanges() is passed to the
            // SaveChanges delegate. The success flag is read and discarded.
            _ = (await _modelParam.SaveChanges?.Invoke(force ? 1 : GoodsInDb.minCntChanges())).success;
        }

        #endregion

    }
}
