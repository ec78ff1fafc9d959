/*
 * Backs a settings screen. It edits three groups of values: a Bluetooth scanner device, a WCF
 * server connection, and feature and sound switches. Values are read from the "BELMEZA.scan"
 * preference store when the view first appears. Switches are written back as soon as they change.
 * Device and connection values are written only through their save commands, which the test
 * commands can also trigger after a successful test. Reset commands clear local databases and
 * caches. All services are fetched from the FreshIOC container on first use and then kept.
 */
using System;
using System.Threading.Tasks;
using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.GoodsIn;
using BELMEZA.Scan.GoodsIn.PageModels;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking;
using BELMEZA.Scan.Picking.PageModels;
using FreshMvvm;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.PageModels {
  public class PreferencesPageModel : FreshBasePageModel {
    private IDwUserDialogs _userDialogsInstance;

    /// <summary>
    /// Resolved from the container on first access and cached in the backing field. The other
    /// service properties below follow the same pattern.
    /// </summary>
    private IDwUserDialogs _userDialogs {
      get { return _userDialogsInstance ?? (_userDialogsInstance = FreshIOC.Container.Resolve<IDwUserDialogs>()); }
    }

    private IDwWcf _dwWcfInstance;

    private IDwWcf _dwWcf {
      get { return _dwWcfInstance ?? (_dwWcfInstance = FreshIOC.Container.Resolve<IDwWcf>()); }
    }

    private IBt _btInstance;

    private IBt _bt {
      get { return _btInstance ?? (_btInstance = FreshIOC.Container.Resolve<IBt>()); }
    }

    private IDocumentCache _documentCacheInstance;

    private IDocumentCache _documentCache {
      get { return _documentCacheInstance ?? (_documentCacheInstance = FreshIOC.Container.Resolve<IDocumentCache>()); }
    }

    /// <summary>
    /// Makes sure restore runs only once per page model instance. Edits that are not yet saved
    /// therefore survive a round trip to another page, such as the one pushed by ShowBTPage.
    /// </summary>
    private bool _viewAppeared;
    private bool _useQualityControlPage = true;
    private bool _useTransportPage = true;
    private bool _useCommissionPage = true;
    private bool _useGoodsInPage = true;
    private bool _soundMsgPC = true;
    private bool _soundMsgScanner = true;
    private bool _verifyProjectMatch = true;
    private bool _verifyQ2 = true;
    private bool _showProductImages = true;
    private bool _showChangeLog = true;
    private string _wcfServerName;
    private bool _wcfSkipCertificateCheck;
    private bool _wcfUseHttps = true;
    private bool _wcfDwProject = true;
    private string _wcfUserName;
    private string _wcfPassword;
    /// <summary>
    /// Password visibility state. While DontCare, the password is reported as hidden and the
    /// show/hide toggle cannot change it. It becomes Yes when a password is entered into an empty
    /// field or set with Wcf_SetNoPassword. After that, the toggle switches between Yes and No.
    /// </summary>
    private Tristate _wcfHidePassword = Tristate.DontCare;
    private BtDeviceInfo _btDeviceInfo;

    public PreferencesPageModel() : base() {
    }

    public override void Init(object initData) {
      base.Init(initData);
    }

    protected override void ViewIsAppearing(object sender, EventArgs e) {
      // restore runs before the flag is set. The setters it calls raise change notifications as
      // usual.
      if (!_viewAppeared) {
        restore();
        _viewAppeared = true;
      }
      // Reset on every appearance, including the first one right after restore. A password that
      // was loaded or typed earlier therefore starts hidden and cannot be revealed until the field
      // is emptied and typed again.
      _wcfHidePassword = Tristate.DontCare;

      base.ViewIsAppearing(sender, e);
    }

    public BtDeviceInfo BtDeviceInfo {
      get { return _btDeviceInfo; }
      set {
        _btDeviceInfo = value;
        // BtDeviceName is derived from this object, so the notification uses that name. It is null
        // when no device is set.
        RaisePropertyChanged("BtDeviceName");
      }
    }

    public string BtDeviceName {
      get { return _btDeviceInfo?.Name; }
    }

    public System.Windows.Input.ICommand BT_SaveCommand {
      // Each access returns a new Command with no CanExecute predicate, so CanExecute always
      // returns true. The same applies to the other plain Command getters.
      get { return new Command(() => { btSave(); }); }
    }

    public IAsyncCommand BT_SelectDevice {
      get {
        return new AsyncCommand(async () => {
          // If the picker returns an empty result, for example because it was dismissed, the
          // current selection is kept.
          var btDeviceInfo = await FreshIOC.Container.Resolve<IBt>().pickDevice();

          if (!btDeviceInfo.IsEmpty) { BtDeviceInfo = btDeviceInfo; }
        }, allowsMultipleExecutions: false);
      }
    }

    public System.Windows.Input.ICommand BT_ClearDevice {
      get { return new Command(() => { BtDeviceInfo = new BtDeviceInfo(); }); }
    }

    public IAsyncCommand BT_TestDevice {
      get {
        return new AsyncCommand(async () => {
          if (BtDeviceInfo.IsEmpty) {
            await _userDialogs.AlertAsync(rscMessages.NoBtDevice);
          } else {
            try {
              // Asks the paired device for its DwProject information. Only BTNotConnectedException
              // is turned into an alert. A null reply is reported as an invalid answer.
              var dwInfo = await _bt.request<BTSDwInfo>(BtDeviceInfo, BTSCommand.getDwProject);

              if (dwInfo == null) {
                await _userDialogs.AlertAsync("Invalid answer");

                return;
              }

              var msg = string.Format(rscMessages.DwProjectConnectionInfo, dwInfo.programName, dwInfo.dwVersion, dwInfo.machineName, dwInfo.userName, dwInfo.interfaceVersion);

              // Choosing Save here runs the same path as the explicit save button.
              if (await _userDialogs.ConfirmAsync(msg, rscMessages.DwProjectConnectionOK, rscMessages.Save, rscMessages.Cancel)) {
                if (BT_SaveCommand.CanExecute(null)) { BT_SaveCommand.Execute(null); }
              }
            } catch (BTNotConnectedException e) {
              await _userDialogs.AlertAsync(string.Format(rscMessages.QualityControlPage_noDwProjectConnection, e.ErrorCode), rscMessages.ConnectionError);
            }
          }
        }, allowsMultipleExecutions: false);
      }
    }

    public IAsyncCommand ShowBTPage {
      get { return new AsyncCommand(async () => { await CoreMethods.PushPageModel<BTPageModel>(true); }, allowsMultipleExecutions: false); }
    }

    public string WcfServerName {
      get { return _wcfServerName; }
      set {
        _wcfServerName = value;
        RaisePropertyChanged("WcfServerName");
      }
    }

    public bool WcfUseHttps {
      get { return _wcfUseHttps; }
      set {
        _wcfUseHttps = value;
        RaisePropertyChanged("WcfUseHttps");
      }
    }

    public bool WcfSkipCertificateCheck {
      get { return _wcfSkipCertificateCheck; }
      set {
        _wcfSkipCertificateCheck = value;
        RaisePropertyChanged("WcfSkipCertificateCheck");
      }
    }

    public bool WcfDwProject {
      get { return _wcfDwProject; }
      set {
        _wcfDwProject = value;
        RaisePropertyChanged("WcfDwProject");
        // WcfDwProjectService is the inverse of this flag, so bindings to it need a notification
        // as well.
        RaisePropertyChanged("WcfDwProjectService");
      }
    }

    public bool WcfDwProjectService {
      get { return !_wcfDwProject; }
    }

    public string WcfUserName {
      get { return _wcfUserName; }
      set {
        _wcfUserName = value;
        RaisePropertyChanged("WcfUserName");
      }
    }

    public string WcfPassword {
      get { return _wcfPassword; }
      set {
        // The hide state is fixed on the first change only. It becomes Yes when the previous
        // password was null or empty. If there was already a password, the state stays DontCare.
        if (_wcfHidePassword == Tristate.DontCare) {
          if ((_wcfPassword?.Length ?? 0) == 0) { _wcfHidePassword = Tristate.Yes; }
        }

        _wcfPassword = value;
        RaisePropertyChanged("WcfPassword");
      }
    }

    public bool WcfHidePassword {
      get { return _wcfHidePassword != Tristate.No; }
      set {
        // Ignored while the state is DontCare. Only the notification is raised, so bound controls
        // re-read the still-hidden value.
        if (_wcfHidePassword != Tristate.DontCare) { _wcfHidePassword = value.Tristate(); }

        RaisePropertyChanged("WcfHidePassword");
      }
    }

    public System.Windows.Input.ICommand Wcf_SaveCommand {
      get { return new Command(() => { wcfSave(); }); }
    }

    public System.Windows.Input.ICommand Wcf_ClearConnection {
      get {
        return new Command(() => {
          WcfServerName = null;
          WcfUserName = null;
          WcfPassword = null;
        });
      }
    }

    public System.Windows.Input.ICommand Wcf_SetNoPassword {
      get {
        return new Command(() => {
          if (_wcfHidePassword == Tristate.DontCare) { _wcfHidePassword = Tristate.Yes; }

          // Stores the NOPASS marker from cDwWcf as the password. This counts as entering a
          // password, so the field shows as hidden.
          WcfPassword = cDwWcf.NOPASS;
        });
      }
    }

    public System.Windows.Input.ICommand Wcf_ShowPassword {
      get { return new Command(() => { WcfHidePassword = !WcfHidePassword; }); }
    }

    public IAsyncCommand Wcf_TestConnection {
      get {
        return new AsyncCommand(async () => {
          if (String.IsNullOrEmpty(WcfServerName)) {
            await _userDialogs.AlertAsync(rscMessages.missingServerName);
          } else {
            try {
              string version = null;

              // In DwProject mode, only the server is tested and no credentials are sent.
              // Otherwise a logon is attempted with the user name and password currently entered.
              // Both calls return the text shown in the confirm dialog.
              if (WcfDwProject) {
                version = await _dwWcf.testConnectDwProject(WcfUseHttps, WcfSkipCertificateCheck, WcfServerName);
              } else {
                version = await _dwWcf.testLogon(WcfUseHttps, WcfSkipCertificateCheck, WcfServerName, WcfUserName, WcfPassword);
              }

              if (await _userDialogs.ConfirmAsync(version, rscMessages.DwProjectConnectionOK, rscMessages.Save, rscMessages.Cancel)) {
                if (Wcf_SaveCommand.CanExecute(null)) { Wcf_SaveCommand.Execute(null); }
              }
            } catch (Exception e) {
              await _userDialogs.AlertAsync(e.Message, rscMessages.ConnectionError);
            }
          }
        }, allowsMultipleExecutions: false);
      }
    }

    public bool UseQualityControlPage {
      get { return _useQualityControlPage; }
      set {
        // Written to preferences only on an actual change. restore sets the field first and then
        // the property, so loading values never writes them back and never shows the restart
        // alert.
        if (_useQualityControlPage != value) {
          Preferences.Set("UseQualityControlPage", value, "BELMEZA.scan");
          _useQualityControlPage = value;
          // The restart alert is started without waiting for it, and only when a page is switched
          // on. Switching a page off gives no alert.
          if (_useQualityControlPage) { Task.Run(restartMessage); }
        }
        RaisePropertyChanged("UseQualityControlPage");
      }
    }

    public bool UseTransportPage {
      get { return _useTransportPage; }
      set {
        if (_useTransportPage != value) {
          Preferences.Set("UseTransportPage", value, "BELMEZA.scan");
          _useTransportPage = value;
          if (_useTransportPage) { Task.Run(restartMessage); }
        }
        RaisePropertyChanged("UseTransportPage");
      }
    }

    public bool UseCommissionPage {
      get { return _useCommissionPage; }
      set {
        if (_useCommissionPage != value) {
          Preferences.Set("UseCommissionPage", value, "BELMEZA.scan");
          _useCommissionPage = value;
          if (_useCommissionPage) { Task.Run(restartMessage); }
        }
        RaisePropertyChanged("UseCommissionPage");
      }
    }

    public bool UseGoodsInPage {
      get { return _useGoodsInPage; }
      set {
        if (_useGoodsInPage != value) {
          Preferences.Set("UseGoodsInPage", value, "BELMEZA.scan");
          _useGoodsInPage = value;
          if (_useGoodsInPage) { Task.Run(restartMessage); }
        }
        RaisePropertyChanged("UseGoodsInPage");
      }
    }

    private async Task restartMessage() { await _userDialogs.AlertAsync(rscMessages.restartApp); }

    public bool SoundMsgPC {
      get { return _soundMsgPC; }
      set {
        if (_soundMsgPC != value) {
          _soundMsgPC = value;
          Preferences.Set("soundMsgPC", _soundMsgPC, "BELMEZA.scan");
        }
        RaisePropertyChanged("SoundMsgPC");
      }
    }

    public bool SoundMsgScanner {
      get { return _soundMsgScanner; }
      set {
        if (_soundMsgScanner != value) {
          _soundMsgScanner = value;
          Preferences.Set("soundMsgScanner", _soundMsgScanner, "BELMEZA.scan");
          // Besides storing the flag, this also turns the beep on or off on the connected scanner
          // right away.
          _bt.enableBeep(_soundMsgScanner);
        }
        RaisePropertyChanged("SoundMsgScanner");
      }
    }

    public bool VerifyProjectMatch {
      get { return _verifyProjectMatch; }
      set {
        if (_verifyProjectMatch != value) {
          _verifyProjectMatch = value;
          Preferences.Set("verifyProjectMatch", _verifyProjectMatch, "BELMEZA.scan");
        }
        RaisePropertyChanged("VerifyProjectMatch");
      }
    }

    public bool VerifyQ2 {
      get { return _verifyQ2; }
      set {
        if (_verifyQ2 != value) {
          _verifyQ2 = value;
          Preferences.Set("verifyQ2", _verifyQ2, "BELMEZA.scan");
        }
        RaisePropertyChanged("VerifyQ2");
      }
    }

    public bool ShowProductImages {
      get { return _showProductImages; }
      set {
        if (_showProductImages != value) {
          _showProductImages = value;
          Preferences.Set("ShowProductImages", _showProductImages, "BELMEZA.scan");
        }
        RaisePropertyChanged("ShowProductImages");
      }
    }

    public bool ShowChangeLog {
      get { return _showChangeLog; }
      set {
        if (_showChangeLog != value) {
          _showChangeLog = value;
          Preferences.Set("ShowChangeLog", _showChangeLog, "BELMEZA.scan");
        }
        RaisePropertyChanged("ShowChangeLog");
      }
    }

    public System.Windows.Input.ICommand ResetPreferencesCommand {
      get { return new Command(() => { reset(); }); }
    }

    public IAsyncCommand ResetGoodsInDbCommand {
      get {
        return new AsyncCommand(async () => {
          // Runs only after the shared Goods-In confirmation. It clears the database, then removes
          // cached images under the document cache's black-box path, then asks for a restart.
          if (await GoodsInPageModel.confirmClearData(_userDialogs)) {
            await GoodsInDb.reset();

            _documentCache.CleanupImages(Services.DocumentCache.blackBoxImagePath);

            await restartMessage();
          }
        }, allowsMultipleExecutions: true);
      }
    }

    public IAsyncCommand ResetLoadControlDbCommand {
      get {
        return new AsyncCommand(async () => {
          // Reuses the picking dismissal texts for the confirmation. The third resource is passed
          // as the accept button label.
          if (await _userDialogs.ConfirmAsync(rscMessages.PickPageModel_verifyDismiss, true, rscMessages.PickPageModel_verifyDismissTitle, rscMessages.PreferencesModel_saveLoadControlChangesDismiss, rscMessages.Cancel)) {
            await TransportDb.reset();
            await restartMessage();
          }
        }, allowsMultipleExecutions: true);
      }
    }
    public IAsyncCommand ResetPickingDbCommand {
      get {
        return new AsyncCommand(async () => {
          if (await PickPageModel.confirmClearData(_userDialogs)) {
            await PickingDb.reset();
            await restartMessage();
          }
        }, allowsMultipleExecutions: true);
      }
    }

    public IAsyncCommand ResetLogoCache {
      get {
        return new AsyncCommand(async () => {
          // Removes cached documents for both product and product-folder objects. null is passed
          // for the first argument in both calls.
          await _documentCache.CleanupDocuments(null, objectT.WhProduct);
          await _documentCache.CleanupDocuments(null, objectT.WhProductFolder);
        }, allowsMultipleExecutions: true);
      }
    }


    private void restore() {
      // Loaded from stored preferences through cBt. btSave writes the name and the hex address
      // under the BtDeviceName and BtDeviceAddress keys.
      BtDeviceInfo = cBt.getPreferenceDeviceInfo();

      // The field is assigned before the property. When the setter compares values they are
      // already equal, so it raises only the change notification. No preference write and no
      // restart alert happens. Example: if the stored UseGoodsInPage is false, the field becomes
      // false first, and the setter's inequality check is skipped.
      UseQualityControlPage = _useQualityControlPage = Preferences.Get("UseQualityControlPage", true, "BELMEZA.scan");
      UseTransportPage = _useTransportPage = Preferences.Get("UseTransportPage", true, "BELMEZA.scan");
      UseCommissionPage = _useCommissionPage = Preferences.Get("UseCommissionPage", true, "BELMEZA.scan");
      UseGoodsInPage = _useGoodsInPage = Preferences.Get("UseGoodsInPage", true, "BELMEZA.scan");
      SoundMsgPC = _soundMsgPC = Preferences.Get("soundMsgPC", true, "BELMEZA.scan");
      SoundMsgScanner = _soundMsgScanner = Preferences.Get("soundMsgScanner", true, "BELMEZA.scan");
      VerifyProjectMatch = _verifyProjectMatch = Preferences.Get("verifyProjectMatch", true, "BELMEZA.scan");
      VerifyQ2 = _verifyQ2 = Preferences.Get("verifyQ2", true, "BELMEZA.scan");
      ShowProductImages = _showProductImages = Preferences.Get("ShowProductImages", true, "BELMEZA.scan");
      // ShowChangeLog is the only switch whose default is false when no value is stored.
      ShowChangeLog = _showChangeLog = Preferences.Get("ShowChangeLog", false, "BELMEZA.scan");

      WcfServerName = Preferences.Get("WcfServerName", null, "BELMEZA.scan");
      WcfUseHttps = Preferences.Get("WcfUseHttps", true, "BELMEZA.scan");
      WcfSkipCertificateCheck = Preferences.Get("WcfSkipCertificateCheck", false, "BELMEZA.scan");
      WcfDwProject = Preferences.Get("WcfDwProject", false, "BELMEZA.scan");
      WcfUserName = Preferences.Get("WcfUserName", null, "BELMEZA.scan");
      var wcfPassword = Preferences.Get("WcfPassword", null, "BELMEZA.scan");
      // The stored password is kept encrypted and decrypted here. The field is assigned first, so
      // the setter's check for an empty previous password sees the decrypted value. The hide state
      // becomes Yes only when that value is empty. ViewIsAppearing then sets it back to DontCare.
      WcfPassword = _wcfPassword = _dwWcf.decrypt(wcfPassword);
    }

    private void btSave() {
      Preferences.Set("BtDeviceName", BtDeviceInfo.Name, "BELMEZA.scan");
      // The address is stored as a lowercase hexadecimal string.
      Preferences.Set("BtDeviceAddress", BtDeviceInfo.Address.ToString("x"), "BELMEZA.scan");

      // The open Bluetooth connection is closed after the new device is saved.
      _bt.closeConnection();
    }

    private void wcfSave() {
      PreferenceKeys.saveStringPreference("WcfServerName", WcfServerName);
      Preferences.Set("WcfUseHttps", WcfUseHttps, "BELMEZA.scan");
      Preferences.Set("WcfSkipCertificateCheck", WcfSkipCertificateCheck, "BELMEZA.scan");
      Preferences.Set("WcfDwProject", WcfDwProject, "BELMEZA.scan");
      PreferenceKeys.saveStringPreference("WcfUserName", WcfUserName);
      // The password is encrypted with the same service that restore uses to decrypt it. Strings
      // go through PreferenceKeys, while booleans use Preferences.Set directly.
      PreferenceKeys.saveStringPreference("WcfPassword", _dwWcf.encrypt(WcfPassword));

      // Called after every connection value has been written.
      _dwWcf.resetCredentials();
    }

    /// <summary>
    /// Used by ResetPreferencesCommand. Unsaved device and connection edits are replaced by the
    /// reloaded values.
    /// </summary>
    private void reset() {
      // Only the "BELMEZA.scan" store is cleared. restore then reloads every value, so the
      // defaults in the Get calls apply.
      Preferences.Clear("BELMEZA.scan");
      restore();
    }
  }
}
