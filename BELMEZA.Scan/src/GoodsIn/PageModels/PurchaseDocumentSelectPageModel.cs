/*
 * Lists the purchase documents of a project and supplier for goods-in and returns the one the user
 * picks by tapping, typing or scanning a code. Init expects a ModelParam. Its project and supplier
 * ids filter the server request, and its PurchaseDocumentId preselects an entry. The chosen
 * document is written into that same object, which is then popped back to the page model that
 * opened this one. A code is first matched against the loaded list and only then looked up on the
 * server, with a confirmation when the document belongs to another project.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.GoodsIn.Models;
using BELMEZA.Scan.GoodsIn.Pages;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking.Models;
using FreshMvvm;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.GoodsIn.PageModels
{
#pragma warning disable CA1416 // Validate platform compatibility

  public class PurchaseDocumentSelectPageModel : FreshBasePageModel
  {
    IDwUserDialogs   _userDialogs;
    IDwWcf           _dwWcf;
    IGoodsInDb       _goodsInDb;
    bool             _viewAppeared = false;

    ScannerHandler _scannerHandler;

    public DWObservableCollection<PurchaseDocument> PurchaseDocuments { get; private set; }

    sDateRange _dtProjectRuntime = sDateRange.Empty;
    PurchaseDocument _selectedPurchaseDocument;

    bool      _infoVisible = true;

    public String EntryBarCodePlaceholder { get; set; } = rscMessages.scanPurchaseDocumentCodePlaceholder;

    /// <summary>
    /// Carries the caller's context in and the picked document out. The ProjectId and
    /// PurchaseDocumentId read below are inherited from ModelParamBase.
    /// </summary>
    internal class ModelParam : GoodsInPageModel.ModelParamBase
    {
      internal int SupplierCompanyId;
      internal PurchaseDocument selectedPurchaseDocument;

      internal ModelParam(GoodsInPageModel.ModelParamBase source) : base(source) {}
    }
    ModelParam _modelParam;

    String     _scannerCode = null;

    public PurchaseDocumentSelectPageModel(IDwUserDialogs  userDialogs,
                                           IDwWcf          iDwWcf,
                                           IGoodsInDb      goodsInDb)
    {
      _userDialogs          = userDialogs;
      _dwWcf                = iDwWcf;
      _goodsInDb            = goodsInDb;
      PurchaseDocuments     = new DWObservableCollection<PurchaseDocument>();

      // Keeps the count label in step with the collection on every clear and add.
      PurchaseDocuments.CollectionChanged += (s, e) => RaisePropertyChanged("PurchaseDocumentsLoadedText");
    }

    public override void Init(object initData)
    {
      base.Init(initData);

      _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
      EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

      // The as-cast yields null for any other type. The load, code lookup and return paths all
      // read this object, so callers pass a ModelParam.
      _modelParam = initData as ModelParam;

      // The field is assigned first, so the setter raises InfoVisible without writing the value
      // back. This page uses its own preference key, separate from the project page's.
      InfoVisible = _infoVisible = Preferences.Get("InfoVisiblePurchaseDocumentSelect", true, "goodsInProfile");
    }

    protected override async void ViewIsAppearing(object sender, EventArgs e)
    {
      await LoadPurchaseDocuments();                                            // load purchase documents for scanner codes and list
      _scannerHandler.enableScanner(true);
      base.ViewIsAppearing(sender, e);
      if (!_viewAppeared)
      {
        _viewAppeared = true;
      }
      // Scrolling happens after the awaited load so the preselected document is in the list. A
      // missing or invalid selection skips it.
      if (SelectedPurchaseDocument?.Valid == true)
        (CurrentPage as PurchaseDocumentSelectPage).scrollTo(SelectedPurchaseDocument);
      _viewAppeared = true;
    }



    protected override void ViewIsDisappearing(object sender, EventArgs e)
    {
      base.ViewIsDisappearing(sender, e);
      // The scanner stays off while another page covers this one.
      _scannerHandler.enableScanner(false);
    }


    async Task<Boolean> returnSelectedPurchaseDocument(PurchaseDocument purchaseDocument)
    {
      // The caller's own ModelParam instance is changed and popped back, so the previous page
      // model receives its original context with the selection filled in. The result is always
      // true.
      _modelParam.selectedPurchaseDocument = purchaseDocument;
      await CoreMethods.PopPageModel(_modelParam);
      return true;
    }

    public Boolean InfoVisible
    {
      get { return _infoVisible; }
      set
      {
        // Saved only on a change, but the notification is raised either way.
        if (_infoVisible != value)
          Preferences.Set("InfoVisiblePurchaseDocumentSelect", value, "goodsInProfile");
        _infoVisible = value;
        RaisePropertyChanged("InfoVisible");
      }
    }

    public String ScannerCode
    {
      get { return _scannerCode; }

      set
      {
        _scannerCode = value;
        RaisePropertyChanged("ScannerCode");
      }
    }

    public PurchaseDocument SelectedPurchaseDocument
    {
      get { return _selectedPurchaseDocument; }

      set
      {
        // Null becomes an empty PurchaseDocument, as happens when the preselection id matches no
        // loaded entry. Setting the same instance still raises the notification.
        if (value == null)
          _selectedPurchaseDocument = new PurchaseDocument();
        else if (!Object.ReferenceEquals(value, _selectedPurchaseDocument))
        {
          _selectedPurchaseDocument = value;
        }
        RaisePropertyChanged("SelectedPurchaseDocument");
      }
    }

    public String PurchaseDocumentsLoadedText => String.Format(rscMessages.cntPurchaseDocumentsLoaded, PurchaseDocuments.Count);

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
      get { return new AsyncCommand(async () => { if (!String.IsNullOrEmpty(ScannerCode)) await evalCode(ScannerCode); }); }
    }

    public IAsyncCommand<PurchaseDocument> PurchaseDocumentTappedCommand
    {
      // Each read builds a new command. A tap returns the tapped document directly, with no
      // project check.
      get { return new AsyncCommand<PurchaseDocument>(async (PurchaseDocument purchaseDocument) => await returnSelectedPurchaseDocument(purchaseDocument)); }
    }

    async void ScannedDataCollected(Barcode barcode)
    {
      try
      {
        // The raw scan is shown in the entry before evaluation. Exceptions become an alert because
        // this async void callback has no caller to observe them.
        ScannerCode = barcode.Data;
        if (!String.IsNullOrEmpty(barcode.Data))
          await evalCode(barcode.Data);
      }
      catch (Exception e)
      {
        await _userDialogs.AlertAsync(e.Message, rscMessages.Error);
      }
    }

    /// <summary>
    /// search purchase document by code in the list, otherwise
    /// request it by order code from the server.
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    async Task<Boolean> evalCode(String code)
    {
      if (String.IsNullOrEmpty(code))
        return false;
      String uCode = code.ToUpper();

      // The match ignores case by applying ToUpper to both sides, so a scanned "ab12" finds a
      // document whose Code is "AB12". Entries with a null Code yield null and never match.
      PurchaseDocument documentFromList = PurchaseDocuments.FirstOrDefault(tr => tr.Code?.ToUpper() == uCode);

      // A list hit returns at once, without a server call or loading indicator.
      if (documentFromList != null)
        return await returnSelectedPurchaseDocument(documentFromList);

      try
      {
        if (!String.IsNullOrEmpty(code))
        {
          // The server lookup is by order code and asks for documents but not suppliers.
          _userDialogs.ShowLoading(rscMessages.BT_btCommunication);

          // Vom Server die vollständige Auftragsinformationen anfordern.
          // die Transportbelegdaten müssen enthalten sein.
          BTSOrderInfo orderInfo = await _dwWcf.AppDataRequest<BTSOrderInfo>(BTSCommand.getOrderInfo, new BTSGetOrderInfo
          {
            orderCode        = code,
            getDocuments     = true,
            getSuppliers     = false
          });

          if (orderInfo?.documents?.Count > 0)
          {
            BTSDocument doc = orderInfo.documents.First();
            // The user is asked only when the caller fixed a project (ProjectId above 0) and the
            // document's project differs. For example, ProjectId 12 and a document of project 15
            // brings up the question, and declining returns false without leaving the page.
            if (_modelParam.ProjectId>0 && doc.projectId != _modelParam.ProjectId)
            {
              if (!await _userDialogs.ConfirmAsync(String.Format(rscMessages.PurchaseDocumentSelectPage_invalidProject, doc.projectCode, doc.projectName), true, rscMessages.Warning, rscMessages.ChangeProject))
                return false;
            }
            // Built from the same first document that was checked above.
            return await returnSelectedPurchaseDocument(new PurchaseDocument(orderInfo.documents.First(), orderInfo.suppliers));
          }
          else
            await _userDialogs.AlertAsync(String.Format(rscMessages.PurchaseDocumentSelectPage_unknownTransportCode, code), rscMessages.Error);
        }
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
      }
      finally
      {
        // Hides the indicator on every path after the server lookup, including a refused
        // confirmation and a successful return.
        _userDialogs.HideLoading();
      }
      return false;
    }


    /// <summary>
    /// load the purchase documents of the project and supplier
    /// into the purchase document list
    /// </summary>
    /// <returns></returns>
    async Task LoadPurchaseDocuments()
    {
      try
      {
        PurchaseDocuments.Clear();      // clear all yet existing purchase documents

        // The list was cleared first, so a failed or empty reply leaves it empty. The request is
        // filtered by the ModelParam's project and supplier ids.
        _userDialogs.ShowLoading(rscMessages.BT_btCommunication);

        // Vom Server die vollständige Auftragsinformationen anfordern.
        // die Transportbelegdaten müssen enthalten sein.
        BTSOrderInfo orderInfo = await _dwWcf.AppDataRequest<BTSOrderInfo>(BTSCommand.getOrderInfo, new BTSGetOrderInfo
        {
          projectId         = _modelParam.ProjectId,
          supplierCompanyId = _modelParam.SupplierCompanyId,
          includeLogo       = true,
          getDocuments      = true,
          getSuppliers      = false
        });
        // Hidden before the list is filled. The finally block covers a request that throws.
        _userDialogs.HideLoading();

        if (orderInfo?.documents?.Count > 0)
        {
          PurchaseDocuments.AddRange(orderInfo.documents.Select(t => new PurchaseDocument(t, orderInfo.suppliers)), false);

          Int32 purchaseDocumentId = _modelParam.PurchaseDocumentId;
          // -1 means no preselection and stores an empty document. An id not in the list does the
          // same, because FirstOrDefault returns null.
          SelectedPurchaseDocument = (purchaseDocumentId!=-1) ? PurchaseDocuments.FirstOrDefault(p => p.Id == purchaseDocumentId) : null;
        }

      }
      catch (Exception e)
      {
        await _userDialogs.AlertAsync(e.Message, rscMessages.Error);
      }
      finally
      {
        _userDialogs.HideLoading();
      }
      // Raised after the try block, so the binding is refreshed even after a failed load.
      RaisePropertyChanged("PurchaseDocuments");
    }
  }
}
