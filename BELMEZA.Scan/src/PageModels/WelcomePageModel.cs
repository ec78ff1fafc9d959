/*
 * Start page that offers the feature pages, remembers a preferred start page, and manages the
 * selected scan profile. All state lives in Xamarin.Essentials Preferences under one shared name.
 * setFeaturesVisible combines the profile's ActiveFeatures flags with per-page Use switches to set
 * the four Start...Enabled properties. On its first appearance the page may jump straight to the
 * saved start page. selectProfile runs a fixed chain: check unsaved changes, get credentials, load
 * the profile list once, let the user pick or deselect a profile, write its Preferences, then
 * update id and name. The picking and goods-in pages need a non-zero profile id.
 */
using BELMEZA.Scan.Common;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.PageModels
{
    public class WelcomePageModel : FreshBasePageModel
    {
        public WelcomePageModel()
        {
        }

        private Interfaces.IDwUserDialogs _userDialogsInstance;
        private DwWcf.IDwWcf _dwWcfInstance;
        private Interfaces.IDocumentCache _documentCacheInstance;

        /// <summary>
        /// The service is resolved from FreshIOC on first use and kept; the constructor takes no
        /// dependencies.
        /// </summary>
        private Interfaces.IDwUserDialogs _userDialogs
        {
            get { return _userDialogsInstance ?? (_userDialogsInstance = FreshIOC.Container.Resolve<Interfaces.IDwUserDialogs>()); }
        }
        private DwWcf.IDwWcf _dwWcf
        {
            get { return _dwWcfInstance ?? (_dwWcfInstance = FreshIOC.Container.Resolve<DwWcf.IDwWcf>()); }
        }
        private Interfaces.IDocumentCache _documentCache
        {
            get { return _documentCacheInstance ?? (_documentCacheInstance = FreshIOC.Container.Resolve<Interfaces.IDocumentCache>()); }
        }

        /// <summary>
        /// Starts as the default pair with a null key until restore runs on first appearance.
        /// </summary>
        private KeyValuePair<string, string> _startPageSelectedItem;
        private bool _viewAppeared;
        private bool _useTransportPage;
        private bool _usePickPage;
        private bool _useGoodsInPage;
        private bool _useQualityControlPage;
        private int _scanProfileId;
        private ImageSource _scanProfileLogo;
        /// <summary>
        /// Stays null until a non-empty list has loaded once. After that it is reused for the life
        /// of this page model, so later selections do not query again.
        /// </summary>
        private List<(int Id, string name, string url, activeFeaturesT activeFeatures)> _profiles;

        public override void Init(object initData)
        {
            base.Init(initData);
            // The empty key stands for "no start page" and is listed under the welcome header. The
            // other keys are the page model names that ViewIsAppearing switches on.
            StartPageValues = new Dictionary<string, string>()
            {
                { "", rscMessages.welcomePageHeader },
                {
                    "QualityControlPageModel",
                    rscMessages.qsPageHeader
                },
                {
                    "TransportPageModel",
                    rscMessages.loadControlPageHeader
                },
                {
                    "PickPageModel",
                    rscMessages.PickPageHeader
                },
                {
                    "GoodsInPageModel",
                    rscMessages.GoodsInPageHeader
                }
            };
            // The ScanProfileName setter also clears the logo, so the logo is rebuilt from
            // _scanProfileId when it is next read. That id is only set on the following line, so
            // the order matters if the logo is read in between.
            ScanProfileName = Preferences.Get("ScanProfileName", "", "BELMEZA.scan");
            _scanProfileId = Preferences.Get("ScanProfileId", 0, "BELMEZA.scan");
        }

        protected async override void ViewIsAppearing(object sender, EventArgs e)
        {
            // The saved start page is restored only once. Feature visibility, by contrast, is
            // re-read on every appearance, so switches changed elsewhere apply when the user
            // returns.
            if (!_viewAppeared)
            {
                restore();
            }
            setFeaturesVisible();
            if (!_viewAppeared)
            {
                _viewAppeared = true;
                // Auto-navigation runs only on first appearance and only if the target page is
                // enabled. Picking and goods-in also need a selected profile; otherwise the
                // welcome page stays.
                switch (StartPageSelectedItem.Key)
                {
                    case "QualityControlPageModel":
                        if (StartQsPageEnabled)
                            await CoreMethods.SwitchSelectedMaster<QualityControlPageModel>();
                        break;
                    case "TransportPageModel":
                        if (StartTransportPageEnabled)
                            await CoreMethods.SwitchSelectedMaster<LoadControl.PageModels.TransportPageModel>();
                        break;
                    case "PickPageModel":
                        if (StartPickPageEnabled && _scanProfileId != 0)
                            await CoreMethods.SwitchSelectedMaster<Picking.PageModels.PickPageModel>();
                        break;
                    case "GoodsInPageModel":
                        if (StartGoodsInPageEnabled && _scanProfileId != 0)
                            await CoreMethods.SwitchSelectedMaster<GoodsIn.PageModels.GoodsInPageModel>();
                        break;
                }
            }
            base.ViewIsAppearing(sender, e);
        }

        private void setFeaturesVisible()
        {
            // Without a saved profile, all features count as active. For example, with the Picking
            // flag set but UseCommissionPage false, StartPickPageEnabled is false.
            activeFeaturesT features = (activeFeaturesT)Preferences.Get("ActiveFeatures", (int)activeFeaturesT.All, "BELMEZA.scan");
            StartGoodsInPageEnabled = features.HasFlag(activeFeaturesT.GoodsIn) && Preferences.Get("UseGoodsInPage", true, "BELMEZA.scan");
            StartPickPageEnabled = features.HasFlag(activeFeaturesT.Picking) && Preferences.Get("UseCommissionPage", true, "BELMEZA.scan");
            StartTransportPageEnabled = features.HasFlag(activeFeaturesT.LoadControl) && Preferences.Get("UseTransportPage", true, "BELMEZA.scan");
            StartQsPageEnabled = features.HasFlag(activeFeaturesT.QualityControl) && Preferences.Get("UseQualityControlPage", true, "BELMEZA.scan");
        }

        private string _scanProfileName = "";

        public Dictionary<string, string> StartPageValues { get; private set; }

        public string ScanProfileName
        {
            get => _scanProfileName;
            set
            {
                _scanProfileName = value;
                ScanProfileLogo = null;
                RaisePropertyChanged("ScanProfileName");
            }
        }

        /// <summary>
        /// Built lazily: first from the document cache by profile id, and if that gives null or no
        /// profile is set, the bundled splash image. Setting null, as ScanProfileName does, forces
        /// a rebuild on the next read.
        /// </summary>
        public ImageSource ScanProfileLogo
        {
            get
            {
                if (_scanProfileLogo == null)
                {
                    if (_scanProfileId != 0)
                        _scanProfileLogo = _documentCache.ItemImage(new sIdOt(_scanProfileId, objectT.ScannerProfile), false);
                    if (_scanProfileLogo == null)
                        _scanProfileLogo = new FileImageSource() { File = "splash_5.png" };
                }
                return _scanProfileLogo;
            }
            set { _scanProfileLogo = value;  RaisePropertyChanged("ScanProfileLogo"); }
        }

        public bool StartQsPageEnabled
        {
            get => _useQualityControlPage;
            set { _useQualityControlPage = value; RaisePropertyChanged("StartQsPageEnabled"); }
        }
        public bool StartTransportPageEnabled
        {
            get => _useTransportPage;
            set { _useTransportPage = value; RaisePropertyChanged("StartTransportPageEnabled"); }
        }

        public bool StartPickPageEnabled
        {
            get => _usePickPage;
            set { _usePickPage = value; RaisePropertyChanged("StartPickPageEnabled"); }
        }
        public bool StartGoodsInPageEnabled
        {
            get => _useGoodsInPage;
            set { _useGoodsInPage = value; RaisePropertyChanged("StartGoodsInPageEnabled"); }
        }

        /// <summary>
        /// Adds the page to the master-detail menu if it is missing, then switches to it; the pick
        /// and goods-in commands first require a profile.
        /// </summary>
        public IAsyncCommand StartQsPageCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    addMasterPage<QualityControlPageModel>(rscMessages.qsPageHeader);
                    await CoreMethods.SwitchSelectedMaster<QualityControlPageModel>();
                });
            }
        }

        public IAsyncCommand StartTransportPageCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    addMasterPage<LoadControl.PageModels.TransportPageModel>(rscMessages.loadControlPageHeader);
                    await CoreMethods.SwitchSelectedMaster<LoadControl.PageModels.TransportPageModel>();
                });
            }
        }

        public IAsyncCommand StartPickPageCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (_scanProfileId != 0)
                    {
                        addMasterPage<Picking.PageModels.PickPageModel>(rscMessages.PickPageHeader);
                        await CoreMethods.SwitchSelectedMaster<Picking.PageModels.PickPageModel>();
                    }
                    else
                        await _userDialogs.AlertAsync(rscMessages.SelectScanProfileNotSelected);
                });
            }
        }
        public IAsyncCommand StartGoodsInPageCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    if (_scanProfileId != 0)
                    {
                        addMasterPage<GoodsIn.PageModels.GoodsInPageModel>(rscMessages.GoodsInPageHeader);
                        await CoreMethods.SwitchSelectedMaster<GoodsIn.PageModels.GoodsInPageModel>();
                    }
                    else
                        await _userDialogs.AlertAsync(rscMessages.SelectScanProfileNotSelected);
                });
            }
        }

        /// <summary>
        /// Expects the main page to be a FreshMasterDetailNavigationContainer. The header text is
        /// the page key, so a second call with the same header adds nothing.
        /// </summary>
        internal void addMasterPage<TPage>(string header) where TPage : FreshBasePageModel
        {
            FreshMasterDetailNavigationContainer masterDetail = Application.Current.MainPage as FreshMasterDetailNavigationContainer;
            if (!masterDetail.Pages.ContainsKey(header))
                masterDetail.AddPage<TPage>(header);
        }

        public IAsyncCommand OpenWebCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // Opens the selected profile's URL, or a built-in default address when no URL
                    // is saved.
                    await Browser.OpenAsync(Preferences.Get("ScanProfileUrl", "https://www.vendor.example", "BELMEZA.scan"));
                });
            }
        }

        public IAsyncCommand SelectProfileCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    await selectProfile();
                });
            }
        }


        /// <summary>
        /// A saved name that matches no key gives the default pair with a null key, so no automatic
        /// navigation takes place. A missing preference reads as "", which matches the welcome
        /// entry.
        /// </summary>
        private void restore()
        {
            string startPageModelName = Preferences.Get("startPageModelName", "", "BELMEZA.scan");
            _startPageSelectedItem = StartPageValues.FirstOrDefault((np) =>
                                                            {
                                                                return np.Key == startPageModelName;
                                                            });
            StartPageSelectedItem = _startPageSelectedItem;
        }

        public List<KeyValuePair<string, string>> StartPageValuesList => StartPageValues.ToList();

        /// <summary>
        /// The setter writes Preferences only when the key changes. An empty or null key removes
        /// the entry, so choosing the welcome item, for example, means the app stays on this page
        /// at the next start.
        /// </summary>
        public KeyValuePair<string, string> StartPageSelectedItem
        {
            get => _startPageSelectedItem;
            set
            {
                if (_startPageSelectedItem.Key != value.Key)
                {
                    if (string.IsNullOrEmpty(value.Key))
                        Preferences.Remove("startPageModelName", "BELMEZA.scan");
                    else
                        Preferences.Set("startPageModelName", value.Key, "BELMEZA.scan");
                }
                _startPageSelectedItem = value;
                RaisePropertyChanged("StartPageSelectedItem");
            }
        }

        /// <summary>
        /// Stops early if the user cancels over unsaved changes or no credentials are obtained. The
        /// profile's id and name fields are updated only when a choice changed the selection.
        /// </summary>
        private async Task selectProfile()
        {
            if (!await checkPendingChanges())
                return;
            if (!await _dwWcf.getCredentials(this))
                return;
            // The logo-caching task is returned without awaiting, so caching runs while the action
            // sheet waits for the user.
            Task tLoadLogo = await loadProfileList(null);

            bool changeSelection = false;
            int profileId = 0;
            string profileName = null;
            if (_profiles != null)
            {
                // The buttons are profile names, and the destructive button deselects. A chosen
                // name is matched back to the first profile in sequence order with that name.
                string result = await _userDialogs.ActionSheetAsync(rscMessages.SelectScanProfile, rscMessages.Cancel,
                      rscMessages.DeselectScanProfile, cancelToken: null, buttons: _profiles.Select(p => p.name).ToArray());
                if (result != rscMessages.Cancel)
                {
                    if(result == rscMessages.DeselectScanProfile)
                    {
                        Preferences.Remove("ScanProfileName", "BELMEZA.scan"); Preferences.Remove("ScanProfileId", "BELMEZA.scan"); Preferences.Remove("ScanProfileUrl", "BELMEZA.scan"); Preferences.Remove("ActiveFeatures", "BELMEZA.scan");
                        changeSelection = true; profileId = 0; profileName = null;
                    }
                    else
                    {
                        var profile = _profiles.FirstOrDefault(pn => pn.name == result);
                        // If no name matched, FirstOrDefault gives the default tuple with Id 0, so
                        // nothing is stored.
                        if (profile.Id != 0)
                        {
                            Preferences.Set("ScanProfileName", profile.name, "BELMEZA.scan"); Preferences.Set("ScanProfileId", profile.Id, "BELMEZA.scan");
                            if (string.IsNullOrEmpty(profile.url))
                                Preferences.Remove("ScanProfileUrl", "BELMEZA.scan");
                            else
                                Preferences.Set("ScanProfileUrl", profile.url, "BELMEZA.scan");
                            Preferences.Set("ActiveFeatures", (int)profile.activeFeatures, "BELMEZA.scan");
                            changeSelection = true; profileId = profile.Id; profileName = profile.name;
                        }
                    }
                    // Runs for every non-cancel answer, so the menu reflects the new
                    // ActiveFeatures value at once.
                    setFeaturesVisible();
                }
            }
            // Caching finishes before ScanProfileName clears the logo, so the logo reload through
            // the document cache happens after caching.
            if(tLoadLogo != null)
                await tLoadLogo;
            if(changeSelection)
            {
                // resetScanProfile is called only if a profile was selected before, and any
                // exception from it is ignored.
                if (_scanProfileId != 0)
                    try
                    {
                        FreshIOC.Container.Resolve<BELMEZA.Scan.DwWcf.IDwWcf>().resetScanProfile();
                    }
                    catch(Exception)
                    { }
                _scanProfileId = profileId;
                ScanProfileName = profileName;
            }
        }
        /// <summary>
        /// Queries only while _profiles is null; otherwise the given task is returned unchanged. An
        /// empty list shows a warning and a null reply an error; both leave _profiles null, so the
        /// next call queries again. The loading indicator is always hidden in finally.
        /// </summary>
        private async Task<Task> loadProfileList(Task tLoadLogo)
        {
            if (_profiles == null)
                try
                {
                    _userDialogs.ShowLoading(rscMessages.waitUpdateData);
                    var profiles = await _dwWcf.AppDataRequest<Communication.BTSScanProfileInfo>(Communication.BTSCommand.getScanProfileInfo
                       , new Communication.BTSGetScanProfileInfo() { includelogo = true });
                    if (profiles?.profiles != null)
                    {
                        if (profiles.profiles.Count > 0)
                        {
                            // Only profiles that carry a logo are sent for caching, keyed by
                            // profile id and object type together with their hash.
                            var logosToLoad = profiles.profiles.Where(sp => sp.profileLogo != null).Select(sp => new Interfaces.cItemLogoHash() { item = new sIdOt(sp.Id, objectT.ScannerProfile), hash = sp.profileLogoHash, logo = sp.profileLogo }).toListNull();
                            if (logosToLoad != null)
                                tLoadLogo = _documentCache.LoadLogosAsync(logosToLoad);
                            // The list is ordered by the server's sequence value; that order is
                            // the order of the action sheet buttons.
                            _profiles = profiles.profiles.OrderBy(sp => sp.sequence).Select(sp => (sp.Id, sp.name, sp.url, (activeFeaturesT)sp.activeFeatures)).ToList();
                        }
                        else
                            await _userDialogs.AlertAsync(rscMessages.NoScanProfileAvailable, rscMessages.Warning);
                    }
                    else
                        await _userDialogs.AlertAsync(rscMessages.CannotQueryScanProfiles, rscMessages.Error);
                }
                catch (Exception ex)
                {
                    await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                }
                finally
                {
                    _userDialogs.HideLoading();
                }
            return tLoadLogo;
        }
        /// <summary>
        /// Checks the picking and transport stores for unsaved changes; an error from either check
        /// counts as no changes. Only when changes exist is the user asked, and the confirmation
        /// result is returned; otherwise it returns true.
        /// </summary>
        private async Task<bool> checkPendingChanges()
        {
            bool pendingChanges = false;
            try
            {
                if (await FreshIOC.Container.Resolve<Picking.IPickingDb>().hasChanges())
                    pendingChanges = true;
            }
            catch (Exception)
            { }

            try
            {
                if (await FreshIOC.Container.Resolve<ITransportDb>().hasChanges())
                    pendingChanges = true;
            }
            catch (Exception)
            { }
            if(pendingChanges)
                return await _userDialogs.ConfirmAsync(rscMessages.WelcomePage_saveChanges, rscMessages.SelectScanProfile, rscMessages.Ignore, rscMessages.Cancel);
            return true;
        }
    }
}
