/*
 * Lets the user scan or type a container code, asks the device on the IBt link for that container,
 * shows its project and product text, and can turn the loaded container into a package that is
 * handed back to the previous page. Init creates the ScannerHandler, whose callback and the
 * name-entry return command both end in loadContainer. loadContainer passes either the reply or
 * null to init, which fills or clears the shown fields. EntryContainerEnabled couples the scanner
 * to the entry: it is on while no container is shown, off once one loads, and back on through
 * ChangeContainerCommand.
 */
using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Models;
using FreshMvvm;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.PageModels
{
    public class FacContainerPageModel : FreshBasePageModel
    {
        public FacContainerPageModel(Interfaces.IDwUserDialogs userDialogs, IBt bt)
        {
            _userDialogs = userDialogs;
            _bt = bt;
        }

        private Interfaces.IDwUserDialogs _userDialogs;
        private IBt _bt;

        private ScannerHandler _scannerHandler;
        private BTSFacContainer _facContainer;
        private string _containerName;
        private string _projectName;
        private string _packageProductName;
        private bool _entryContainerEnabled;
        private string _entryBarCodePlaceholder;
        private bool _infoVisible = true;

        public override void Init(object initData)
        {
            base.Init(initData);

            // The handler must exist before EntryContainerEnabled is set, because that setter
            // calls enableScanner on it.
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

            // The assignment runs right to left, so _infoVisible already holds the stored value
            // (default true). The InfoVisible setter then sees no change, writes nothing back to
            // Preferences, and still raises PropertyChanged for the binding.
            InfoVisible = _infoVisible = Preferences.Get("InfoVisibleFacContainer", true, "BELMEZA.scan");

            // Only a BTSFacContainer pre-loads the page. Any other init data leaves ContainerName
            // empty, so ViewIsAppearing enables entry and scanning.
            if (initData is BTSFacContainer container)
                init(container);
        }

        /// <summary>
        /// Joins code and name with a dash when both are present. For example, projectCode "P12"
        /// and projectName "Hall" give "P12-Hall", an empty code gives "Hall", and an empty name
        /// gives "P12". A null code starts an empty StringBuilder. Passing null clears all fields.
        /// </summary>
        private void init(BTSFacContainer facContainer)
        {
            _facContainer = facContainer;
            if (_facContainer != null)
            {
                ContainerName = _facContainer.facContainerName;
                StringBuilder text = new StringBuilder(_facContainer.projectCode);
                if (!string.IsNullOrEmpty(_facContainer.projectName))
                {
                    if (text.Length > 0)
                        text.Append("-");
                    text.Append(_facContainer.projectName);
                }
                ProjectName = text.ToString();
                text.Clear();
                text.Append(_facContainer.productCode);
                if (!string.IsNullOrEmpty(_facContainer.productName))
                {
                    if (text.Length > 0)
                        text.Append("-");
                    text.Append(_facContainer.productName);
                }
                PackageProductName = text.ToString();

                // The value is ignored; the getter is derived from _facContainer, so this only
                // raises the change notification.
                ValidContainer = true;
            }
            else
            {
                ContainerName = null;
                ProjectName = null;
                PackageProductName = null;
                ValidContainer = false;
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // A container passed in through Init opens with entry and scanner off; an empty page
            // starts ready to scan.
            EntryContainerEnabled = string.IsNullOrEmpty(ContainerName);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            // Turns the scanner off while the page is hidden. ViewIsAppearing turns it back on
            // only if no container name is shown.
            _scannerHandler.enableScanner(false);
        }

        public string ContainerName
        {
            get => _containerName;
            set { _containerName = value; RaisePropertyChanged("ContainerName"); }
        }

        public bool InfoVisible
        {
            get { return _infoVisible; }
            set
            {
                // Preferences is written only on a real change, so re-assigning the same value
                // costs no storage write.
                if (_infoVisible != value)
                    Preferences.Set("InfoVisibleFacContainer", value, "BELMEZA.scan");
                _infoVisible = value;
                RaisePropertyChanged(nameof(InfoVisible));
            }
        }

        public string ProjectName
        {
            get => _projectName;
            set { _projectName = value; RaisePropertyChanged("ProjectName"); }
        }

        public string PackageProductName
        {
            get => _packageProductName;
            set { _packageProductName = value; RaisePropertyChanged("PackageProductName"); }
        }

        /// <summary>
        /// Besides storing the flag, the setter switches the scanner on or off. It also raises
        /// EntryContainerDisabled, which is computed from this value and has no setter of its own.
        /// </summary>
        public bool EntryContainerEnabled
        {
            get => _entryContainerEnabled;
            set
            {
                _entryContainerEnabled = value;
                _scannerHandler.enableScanner(value);
                RaisePropertyChanged("EntryContainerEnabled");
                RaisePropertyChanged("EntryContainerDisabled");
            }
        }

        public bool EntryContainerDisabled => !EntryContainerEnabled;

        public string EntryBarCodePlaceholder
        {
            get => _entryBarCodePlaceholder;
            // Raises no change notification; it is assigned once in Init, before the view reads
            // it.
            set { _entryBarCodePlaceholder = value; }
        }

        public bool ValidContainer
        {
            get => _facContainer != null;
            set { RaisePropertyChanged("ValidContainer"); }
        }

        /// <summary>
        /// Sends the shown ContainerName with createPackageFromContainer. A null reply gives a
        /// connection alert, and a non-OK result shows the reply's msg. Only an OK package pops
        /// this page and passes the package back as the result. Each read of the property builds a
        /// new Command.
        /// </summary>
        public ICommand ContainerToPackageCommand
        {
            get
            {
                return new Command(async () =>
                  {
                      try
                      {
                          BTSFacPackage facPackage = await _bt.request<BTSFacPackage>(BTSCommand.createPackageFromContainer, new BTSCreateFacPackage() { containerName = ContainerName });
                          if (facPackage == null)
                          {
                              await _userDialogs.AlertAsync("createPackageFromContainer returned null", rscMessages.ConnectionError);
                              return;
                          }
                          if (facPackage.result != BTSResult.OK)
                          {
                              await _userDialogs.AlertAsync(facPackage.msg, rscMessages.DWProject_error);
                              return;
                          }
                          await CoreMethods.PopPageModel(facPackage, false, true);
                      }
                      catch (BTNotConnectedException ex)
                      {
                          await _userDialogs.AlertAsync(string.Format(rscMessages.QualityControlPage_noDwProjectConnection, ex.ErrorCode), rscMessages.ConnectionError);
                      }
                      catch (Exception ex)
                      {
                          await _userDialogs.AlertAsync(string.Format(rscMessages.FacContainerPage_SelectFacContainerCommandFailed, ex.Message), rscMessages.ConnectionError);
                      }
                  });
            }
        }

        public ICommand ChangeContainerCommand
        {
            get
            {
                return new Command(() =>
                {
                    EntryContainerEnabled = true;
                });
            }
        }
        /// <summary>
        /// Return key in the name entry; an empty name is ignored and the shown container is kept.
        /// </summary>
        public ICommand EntryContainerNameReturnCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (!string.IsNullOrEmpty(ContainerName))
                        await loadContainer(ContainerName);
                });
            }
        }

        public ICommand GoToFacPackageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Pops with a PageNavigationInfo that targets FacPackage, instead of a package
                    // result.
                    await CoreMethods.PopPageModel(new PageNavigationInfo() { targetPageType = PageNavigationInfo.TargetPageT.FacPackage }, false, true);
                });
            }
        }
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


        /// <summary>
        /// Scanner callback. The raw barcode text goes to loadContainer, and its bool result is
        /// discarded.
        /// </summary>
        private async void ScannedDataCollected(Barcode barcode)
        {
            await loadContainer(barcode.Data);
        }

        /// <summary>
        /// Returns true only when a container was loaded. Every failure path that reaches the
        /// device, and the general catch, calls init(null) so no stale container stays shown.
        /// </summary>
        private async Task<bool> loadContainer(string scannedCode)
        {
            if (string.IsNullOrEmpty(scannedCode))
                return false;
            try
            {
                // With the link inactive, only a toast is shown; init is not called, so the
                // current display stays as it was.
                if (_bt.BtActive)
                {
                    try
                    {
                        BTSFacContainer facContainer = await _bt.request<BTSFacContainer>(BTSCommand.selectFacContainer, new BTSGetObject() { scannerCode = scannedCode });
                        if (facContainer == null)
                        {
                            // A null reply is reported with the quality-control-not-active message
                            // and clears the display.
                            await _userDialogs.AlertAsync(rscMessages.qualityControlNotActive);
                            init(null);
                        }
                        else if (!string.IsNullOrEmpty(facContainer.msg))
                        {
                            // A non-empty msg means the code was not accepted; the text is shown
                            // and the display is cleared.
                            await _userDialogs.AlertAsync(facContainer.msg);
                            init(null);
                        }
                        else
                        {
                            init(facContainer);
                            // A loaded container is replaced only after ChangeContainerCommand.
                            EntryContainerEnabled = false;
                            return true;
                        }
                    }
                    catch (BTNotConnectedException ex)
                    {
                        // Shows the not-connected message with its error code and clears the
                        // display, as the other failure paths do.
                        await _userDialogs.AlertAsync(string.Format(rscMessages.QualityControlPage_noDwProjectConnection, ex.ErrorCode), rscMessages.ConnectionError);
                        init(null);
                    }
                }
                else
                    _userDialogs.Toast(rscMessages.QualityControlPage_createConnection);
            }
            catch (Exception ex)
            {
                // Any other failure, including one from the inner alerts, is shown as its message
                // and clears the display.
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
                init(null);
            }
            return false;
        }

    }
}
