/*
 * Backs a package screen for a Bluetooth-connected scanner: it shows one package's header text and
 * its product list, and turns scans, typed serial numbers and button taps into requests sent
 * through the Bluetooth interface. Scans from the scanner handler are queued and then drained one
 * at a time, so each round trip finishes before the next scan is handled. Every reply that
 * describes a package goes through init, which replaces the held package, rebuilds the header text
 * and the product list, and clears the scan queue. Failures show the error and reset to an empty
 * package. Product actions push the product page, and a flag set before the push makes the next
 * appearance requery the package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Controls;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.PageModels;

using FreshMvvm;

using Xamarin.Forms;

namespace BELMEZA.Scan.PageModels
{
  public class FacPackagePageModel : FreshBasePageModel
  {
    private IDwUserDialogs _userDialogs;
    private IBt _bt;

    /// <summary>
    /// Maps each status to its display label; it is built in Init, so it stays null until Init
    /// runs.
    /// </summary>
    public Dictionary<FacProductStatusT, string> NewProductDefaultActions { get; private set; }

    private ScannerHandler _scannerHandler;
    private BTSFacPackage _facPackage;

    public DWObservableCollection<FacProduct> FacProducts { get; private set; }

    private FacProduct _selectedFacProduct;
    private string _projectName;
    private string _packageProductName;
    private bool _infoVisible = true;
    /// <summary>
    /// Holds the default(KeyValuePair) value until Init loads the saved choice.
    /// </summary>
    private KeyValuePair<FacProductStatusT, string> _newProductDefaultAction;

    /// <summary>
    /// Shared by the scanner callback and the drain loop; every access locks the queue object
    /// itself.
    /// </summary>
    private Queue<Barcode> _barCodeQueue = new Queue<Barcode>();
    /// <summary>
    /// Set and cleared only under the queue lock, so at most one drain loop runs at a time.
    /// </summary>
    private bool _barCodeQueueDraining;
    private string _entryBarCodePlaceholder;
    /// <summary>
    /// Set just before the product page is pushed and consumed by ViewIsAppearing to trigger a
    /// requery.
    /// </summary>
    private bool _pagePushed;

    public FacPackagePageModel(IDwUserDialogs userDialogs, IBt bt)
    {
      _userDialogs = userDialogs;
      _bt = bt;

      FacProducts = new DWObservableCollection<FacProduct>(true);
      // The count text is derived from the collection, so any add, remove or clear must re-raise
      // it.
      FacProducts.CollectionChanged += (s, e) =>
      {
        RaisePropertyChanged("PartsInPackageText");
      };
    }

    public override void Init(object initData)
    {
      base.Init(initData);

      // The handler is created here, so ViewIsAppearing depends on Init having run first.
      _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
      EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

      // The field is assigned before the property, so the setter sees no change and raises the
      // notification without writing the preference back.
      InfoVisible = _infoVisible = Xamarin.Essentials.Preferences.Get("InfoVisibleFacPackage", true, "BELMEZA.scan");

      NewProductDefaultActions = new Dictionary<FacProductStatusT, string>
      {
        { FacProductStatusT.Checked, rscMessages.FacProductStatus_Checked },
        { FacProductStatusT.Stored, rscMessages.FacProductStatus_Stored },
        { FacProductStatusT.Failed, rscMessages.FacProductStatus_Failed },
        { FacProductStatusT.LoadProductOnly, rscMessages.defaultActionForNewProduct_loadProductOnly }
      };

      // The status is stored as an int and defaults to Checked. A saved number missing from the
      // dictionary makes FirstOrDefault return a pair with the enum's zero value and a null label.
      var newProductDefaultStatus = (FacProductStatusT)Xamarin.Essentials.Preferences.Get("NewProductDefaultStatus", ((int)FacProductStatusT.Checked), "BELMEZA.scan");
      _newProductDefaultAction = NewProductDefaultActions.FirstOrDefault(np => np.Key == newProductDefaultStatus);
      // The field already holds this pair, so the setter's key comparison is equal and nothing is
      // written to preferences.
      NewProductDefaultActionSelectedItem = _newProductDefaultAction;

      // Any initData that is not a BTSFacPackage arrives as null, and init substitutes an empty
      // package.
      init(initData as BTSFacPackage);
    }

    public override void ReverseInit(object returnedData)
    {
      base.ReverseInit(returnedData);

      // When a pushed page returns data, scans queued in the meantime are dropped.
      lock (_barCodeQueue)
        _barCodeQueue.Clear();
    }

    private void init(BTSFacPackage facPackage)
    {
      // From here on _facPackage is never null, which the property getters reading it rely on.
      _facPackage = facPackage ?? new BTSFacPackage();

      SelectedFacProduct = null;

      PackageName = _facPackage.facPackageName;
      PackageClosed = _facPackage.closed;
      // For example, projectCode "P1" with projectName "Alpha" gives "P1-Alpha". An empty code
      // gives "Alpha", and an empty name gives "P1". The dash is added only when both parts are
      // present.
      var text = new StringBuilder(_facPackage.projectCode);
      if (!String.IsNullOrEmpty(_facPackage.projectName))
      {
        if (text.Length > 0)
          text.Append("-");

        text.Append(_facPackage.projectName);
      }
      ProjectName = text.ToString();

      text.Clear();
      text.Append(_facPackage.productCode);
      if (!String.IsNullOrEmpty(_facPackage.productName))
      {
        if (text.Length > 0)
          text.Append("-");

        text.Append(_facPackage.productName);
      }
      PackageProductName = text.ToString();


      // This must run after _facPackage is set, because each product copies the package name from
      // it.
      initContent(_facPackage.facPackageContent);

      // init often runs inside the drain loop, so clearing here discards scans still pending for
      // the old package, and the loop then stops on an empty queue.
      lock (_barCodeQueue)
        _barCodeQueue.Clear();
    }

    private void initContent(List<BTSFacProduct> facPackageContent)
    {
      FacProducts.Clear();

      // With null content the list is simply left empty.
      if (facPackageContent != null)
        FacProducts.AddRange(facPackageContent.Select((fpc) => new FacProduct
        {
          Name = fpc.facProductName,
          ProductCode = fpc.productCode,
          ProductName = fpc.productName,
          FacPackageName = _facPackage.facPackageName,
          Status = fpc.status,
        }), false);
    }

    protected override void ViewIsAppearing(object sender, EventArgs e)
    {
      base.ViewIsAppearing(sender, e);

      // Runs only on the way back from a page this model pushed, so edits made there show up in
      // the reloaded list.
      if (_pagePushed)
      {
        _pagePushed = false;

        if (RequeryCommand.CanExecute(null))
          RequeryCommand.Execute(null);
      }

      // The scanner is enabled while the page is visible and disabled again in ViewIsDisappearing.
      _scannerHandler.enableScanner(true);
    }

    protected override void ViewIsDisappearing(object sender, EventArgs e)
    {
      base.ViewIsDisappearing(sender, e);

      _scannerHandler.enableScanner(false);
    }
    #region Bindings

    public FacProduct SelectedFacProduct
    {
      get { return _selectedFacProduct; }
      set
      {
        _selectedFacProduct = value;
        RaisePropertyChanged("SelectedFacProduct");
      }
    }

    public string PackageName
    {
      get { return _facPackage.facPackageName; }
      set
      {
        _facPackage.facPackageName = value;
        RaisePropertyChanged("PackageName");
      }
    }

    /// <summary>
    /// The setter stores nothing. Assigning it only makes bindings re-read the package's closed
    /// flag and the enabled state.
    /// </summary>
    public bool PackageClosed
    {
      get { return _facPackage.closed; }
      set
      {
        RaisePropertyChanged("PackageClosed");
        RaisePropertyChanged("PackageClosedEnabled");
      }
    }

    /// <summary>
    /// The closed checkbox can be used only once a package with a name is loaded.
    /// </summary>
    public bool PackageClosedEnabled
    {
      get { return ValidPackage; }
    }

    public bool InfoVisible
    {
      get { return _infoVisible; }
      set
      {
        // The preference is written only when the value actually changes.
        if (_infoVisible != value)
          Xamarin.Essentials.Preferences.Set("InfoVisibleFacPackage", value, "BELMEZA.scan");

        _infoVisible = value;
        RaisePropertyChanged("InfoVisible");
      }
    }

    public string ProjectName
    {
      get { return _projectName; }
      set
      {
        _projectName = value;
        RaisePropertyChanged("ProjectName");
      }
    }

    public string PackageProductName
    {
      get { return _packageProductName; }
      set
      {
        _packageProductName = value;
        RaisePropertyChanged("PackageProductName");
      }
    }

    public string PartsInPackageText
    {
      get { return String.Format(rscMessages.cntPartsInPackage, FacProducts.Count); }
    }

    public string EntryBarCodePlaceholder
    {
      get { return _entryBarCodePlaceholder; }
      set { _entryBarCodePlaceholder = value; }
    }

    /// <summary>
    /// A package counts as valid when its name is non-empty. The setter only raises the
    /// notification.
    /// </summary>
    public bool ValidPackage
    {
      get { return !String.IsNullOrEmpty(_facPackage.facPackageName); }
      set
      {
        RaisePropertyChanged("ValidPackage");
      }
    }

    public List<KeyValuePair<FacProductStatusT, string>> NewProductDefaultActionList
    {
      // A new list is built on every read.
      get { return NewProductDefaultActions.ToList(); }
    }

    public KeyValuePair<FacProductStatusT, string> NewProductDefaultActionSelectedItem
    {
      get { return _newProductDefaultAction; }
      set
      {
        // The key is persisted as an int, and only when it differs from the current one.
        if (_newProductDefaultAction.Key != value.Key)
          Xamarin.Essentials.Preferences.Set("NewProductDefaultStatus", (int)value.Key, "BELMEZA.scan");

        _newProductDefaultAction = value;
        RaisePropertyChanged("NewProductDefaultActionSelectedItem");
      }
    }

    #endregion

    #region Commands

    public ICommand EntryPackageNameReturnCommand
    {
      get
      {
        return new Command(async () =>
        {
          // Pressing return in the name entry loads the typed package. An empty entry does
          // nothing.
          if (!String.IsNullOrEmpty(PackageName))
            await loadPackage(PackageName);
        });
      }
    }

    public ICommand ClosePackageChangingCommand
    {
      get
      {
        return new Command<CheckedPropertyChangingEventArgs>((e) =>
        {
          // Checking the box is always allowed, but unchecking is refused once the package is
          // closed. For example, closed true with NewValue false sets Cancel to true.
          e.Cancel = _facPackage.closed && !e.NewValue;
        });
      }
    }

    public ICommand ClosePackageCommand
    {
      get
      {
        return new Command(async () =>
        {
          // Closes only a named, still-open package. Otherwise the notifications are re-raised so
          // the checkbox returns to the package's real state.
          if (ValidPackage && !_facPackage.closed)
            await closePackage();
          else
            PackageClosed = true;
        });
      }
    }

    public ICommand FacProductSelectedCommand
    {
      get
      {
        return new Command((facProduct) =>
        {
          // Writes the field directly, so no change notification is raised.
          _selectedFacProduct = (FacProduct)facProduct;
        });
      }
    }

    public ICommand FacProductTappedCommand
    {
      get
      {
        return new Command((facProduct) =>
        {
          var fp = (FacProduct)facProduct;
          // A null or wrongly typed parameter is ignored rather than opening the editor.
          if (fp != null && EditFacProductCommand.CanExecute(fp))
            EditFacProductCommand?.Execute(fp);
        });
      }
    }

    public ICommand EditFacProductCommand
    {
      get
      {
        return new Command<FacProduct>(async (FacProduct facProduct) =>
        {
          // Set before awaiting the push so that returning to this page triggers RequeryCommand.
          _pagePushed = true;
          await CoreMethods.PushPageModel<FacProductPageModel>(new FacProductPageModel.InitParam { facPackageName = PackageName, facProduct = facProduct });
        });
      }
    }

    public ICommand AddFacProductCommand
    {
      get
      {
        return new Command(async () =>
        {
          if (ValidPackage)
          {
            _pagePushed = true;
            await CoreMethods.PushPageModel<FacProductPageModel>(new FacProductPageModel.InitParam { facPackageName = PackageName, facProduct = null });
          }
          else
          {
            await _userDialogs.AlertAsync(rscMessages.selectPackageBeforePackaging);
          }
        });
      }
    }

    public ICommand RequeryCommand
    {
      get
      {
        return new Command(async () =>
        {
          // With no package selected, the current status is asked for a package to adopt.
          if (!ValidPackage)
          {
            BTSGetStatus status = await _bt.request<BTSGetStatus>(BTSCommand.getStatus);
            if (status.facPackage != null)
              init(status.facPackage);
          }

          if (ValidPackage)
          {
            // loadPackage runs init, which clears the selection, so the previous product is found
            // again by equality in the reloaded list.
            var recentSelectedFacProduct = _selectedFacProduct;

            await loadPackage(PackageName);
            SelectedFacProduct = FacProducts?.FirstOrDefault((fp) => fp.Equals(recentSelectedFacProduct));
          }
          else
          {
            await _userDialogs.AlertAsync(rscMessages.selectPackageBeforePackaging);
          }
        });
      }
    }

    public ICommand PrintPackageLabelCommand
    {
      get
      {
        return new Command(async () =>
        {
          if (ValidPackage)
          {
            await printPackageLabel();
          }
          else
          {
            await _userDialogs.AlertAsync(rscMessages.selectPackageBeforePackaging);
          }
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

    public ICommand EnterProductSN
    {
      get
      {
        return new Command(async () =>
        {
          if (ValidPackage)
          {
            var promptResult = await _userDialogs.PromptAsync(rscMessages.EnterProductSN, inputType: InputType.Default, placeholder: "SN");
            if (promptResult.Ok)
            {
              try
              {
                // Only product lookups are allowed here, and other object types in the reply are
                // ignored.
                var idOt = await _bt.requestEx<BTSIdOtCode>(BTSCommand.getItemInfo, new BTSGetObject { scannerCode = promptResult.Text, allowedObjectTypes = new[] { FacProductObjectT.FacProduct } });
                if (idOt.ot == FacProductObjectT.FacProduct)
                  await processProduct(idOt.id, promptResult.Text);
              }
              catch (Exception ex)
              {
                await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
              }
            }
          }
          else
          {
            await _userDialogs.AlertAsync(rscMessages.selectPackageBeforePackaging);
          }
        });
      }
    }

    #endregion

    /// <summary>
    /// Called for each scan. The first caller becomes the drainer, and later calls only enqueue
    /// while it runs.
    /// </summary>
    private async void ScannedDataCollected(Barcode newBarcode)
    {
      lock (_barCodeQueue)
      {
        _barCodeQueue.Enqueue(newBarcode);
        // A drain loop that is already running takes this scan in its turn.
        if (_barCodeQueueDraining)
          return;
        _barCodeQueueDraining = true;
      }

      do
      {
        Barcode barcode;

        lock (_barCodeQueue)
        {
          if (!_barCodeQueue.Any())
          {
            _barCodeQueueDraining = false;
            break;
          }

          barcode = _barCodeQueue.Dequeue();
        }

        // Awaited outside the lock, so new scans can be queued while the request is in flight.
        await processBarcode(barcode);
      } while (true);
    }

    private async Task processBarcode(Barcode barcode)
    {
      try
      {
        // A scan may name either a package, which gets loaded, or a product, which gets packed or
        // opened. Other object types fall through with no action.
        var idOt = await _bt.requestEx<BTSIdOtCode>(BTSCommand.getItemInfo, new BTSGetObject { scannerCode = barcode.Data, allowedObjectTypes = new[] { FacProductObjectT.FacPackage, FacProductObjectT.FacProduct } });
        switch (idOt.ot)
        {
          case FacProductObjectT.FacProduct:
            await processProduct(idOt.id, barcode.Data);
            break;

          case FacProductObjectT.FacPackage:
            await loadPackage(barcode.Data);
            break;
        }
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
        // Any failure resets to an empty package, which also empties the scan queue.
        init(null);
      }

    }

    private async Task<bool> closePackage()
    {
      try
      {
        // The package name is sent as the scanner code, and the reply replaces the displayed
        // package.
        var ret = await _bt.requestEx<BTSFacPackage>(BTSCommand.closeFacPackage, new BTSCloseFacPackage { scannerCode = _facPackage.facPackageName, close = true });

        init(ret);
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
        init(null);
      }

      return false;
    }

    private async Task<bool> loadPackage(string scannedCode)
    {
      // An empty code returns without sending any request.
      if (String.IsNullOrEmpty(scannedCode))
        return false;

      try
      {
        // The loading overlay is removed in finally, so it is hidden on both success and error.
        _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
        var facPackage = await _bt.requestEx<BTSFacPackage>(BTSCommand.selectFacPackage, new BTSGetObject { scannerCode = scannedCode });

        init(facPackage);
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
        init(null);
      }
      finally
      {
        _userDialogs.HideLoading();
      }

      return false;
    }

    private async Task printPackageLabel()
    {
      var packageName = PackageName;
      if (String.IsNullOrEmpty(packageName))
        return;

      try
      {
        // Only the package object type is allowed for label printing.
        await _bt.requestEx<BTSBase>(BTSCommand.printFacLabel, new BTSGetObject { scannerCode = packageName, allowedObjectTypes = new[] { FacProductObjectT.FacPackage } });
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
        init(null);
      }
    }

    private async Task processProduct(int id, string scannedCode)
    {
      // A product already in the list opens its editor instead of being packed again.
      var fp = FacProducts.FirstOrDefault((p) => p.Equals(scannedCode));
      if (fp != null)
      {
        if (EditFacProductCommand.CanExecute(fp))
          EditFacProductCommand.Execute(fp);
      }
      else
      {
        var status = NewProductDefaultActionSelectedItem.Key;

        // LoadProductOnly fetches the product's details and opens the editor without packing it.
        if(fp == null && status == FacProductStatusT.LoadProductOnly)
        {
          if (EditFacProductCommand.CanExecute(fp))
          {
            var facProduct = await _bt.requestEx<BTSFacProduct>(BTSCommand.getFacProductInfo, new BTSGetObject { scannerCode = scannedCode });
            if (facProduct != null)
            {
              var newFp = new FacProduct(facProduct);
              EditFacProductCommand.Execute(newFp);
            }
          }
          
          return;
        }

        var validPackage = ValidPackage;

        // Only Checked requires a selected package. Stored and Failed are sent even without one.
        if (status == FacProductStatusT.Checked && !validPackage)
        {
          await _userDialogs.AlertAsync(rscMessages.selectPackageFirst);
          return;
        }

        // Both verification flags come from preferences and are on by default.
        PackProductFlagsT flags = 0;

        if (Xamarin.Essentials.Preferences.Get("verifyProjectMatch", true, "BELMEZA.scan"))
          flags |= PackProductFlagsT.VerifyProject;

        if (Xamarin.Essentials.Preferences.Get("verifyQ2", true, "BELMEZA.scan"))
          flags |= PackProductFlagsT.VerifyQ2;

        var packProductResult = await _bt.requestEx<BTSPackProductResponse>(BTSCommand.packProduct, new BTSPackProductRequest
        { scannerCode = scannedCode, packageName = PackageName, status = status, flags = flags });

        if (packProductResult != null && packProductResult.result == BTSResult.OK)
        {
          // When the reply asks for details, the editor opens and the list is left unchanged.
          if (packProductResult.flags.HasFlag(PackProductFlagsT.ShowProductDetails))
          {
            var facProduct = new FacProduct(packProductResult);
            if (EditFacProductCommand.CanExecute(facProduct))
              EditFacProductCommand.Execute(facProduct);
          }
          else
          {
            switch (packProductResult.status)
            {
              case FacProductStatusT.Checked:
              case FacProductStatusT.Stored:
                // A Checked product is always added. A Stored one is added only when a package is
                // loaded and the reply's package name matches it in a case-sensitive comparison.
                if (packProductResult.status == FacProductStatusT.Checked
                  || (validPackage && String.Compare(packProductResult.facPackageName, PackageName) == 0))
                {
                  var newFp = new FacProduct(packProductResult);
                  FacProducts.InsertSorted(newFp);
                  SelectedFacProduct = newFp;
                }
                break;

              case FacProductStatusT.Failed:
                // A Failed result removes the matching entry, if there is one.
                var failedProduct = FacProducts.FirstOrDefault((p) => p.Equals(packProductResult.facProductName));
                if (failedProduct != null)
                  FacProducts.Remove(failedProduct);
                break;
            }
          }
        }
      }
    }
  }
}
