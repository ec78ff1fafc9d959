/*
 * Lets the user create a new collo in a picking project. It loads collo types from the server,
 * merges them with locally stored ones, and lets the user pick a type and enter or scan a collo
 * code. Init must run before the view appears, because it builds the scanner handler and the
 * placeholder type. On appearing, the types load, the scanner is enabled and the last used type is
 * reselected if still present. On create, the code is checked for uniqueness, the collo is stored
 * with the type's dimensions and handed back to the previous page through ModelParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Models;
using FreshMvvm;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace BELMEZA.Scan.Picking.PageModels
{
  public class CreateColloPageModel : FreshBasePageModel
  {
    private Interfaces.IDwUserDialogs _userDialogs;
    private DwWcf.IDwWcf _dwWcf;
    private Interfaces.IDocumentCache _documentCache;
    private IPickingDb _pickingDb;
    private ScannerHandler _scannerHandler;
    private string _entryBarCodePlaceholder;
    private string _scannerCode;
    private ModelParam _modelParam;
    private Models.ColloType _currentColloType;
    /// <summary>
    /// Static, so it is shared by every instance of this page for the life of the process; 0 means
    /// no type is known yet.
    /// </summary>
    private static int _recentColloTypeId;
    /// <summary>
    /// Static placeholder, built once in Init with every dimension 1, for a collo not based on a
    /// type; it heads the list but is never saved to the database.
    /// </summary>
    private static Models.ColloType _untypedCollo;
    public DWObservableCollection<Models.ColloType> ColloTypes { get; private set; }
    private bool _showProductImages = true;
    private string _newColloCode;
    private string _newColloName;
    private bool _scanColloCode;
    private bool _autoColloCode;

    public CreateColloPageModel(Interfaces.IDwUserDialogs userDialogs, DwWcf.IDwWcf iDwWcf, IPickingDb pickingDb, Interfaces.IDocumentCache documentCache)
    {
      _userDialogs = userDialogs;
      _dwWcf = iDwWcf;
      _pickingDb = pickingDb;
      _documentCache = documentCache;
      ColloTypes = new DWObservableCollection<Models.ColloType>();
      // Any change to the list refreshes the loaded-count text bound to the view.
      ColloTypes.CollectionChanged += (s, e) =>
      {
        RaisePropertyChanged(nameof(ColloTypeLoadedText));
      };
    }

    public override void Init(object initData)
    {
      base.Init(initData);
      _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
      EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;    // must follow _scannerHandler assignment
      _showProductImages = Preferences.Get("ShowProductImages", true, "BELMEZA.scan");		//30§ (false: 20§, req 20051)
      _autoColloCode = Preferences.Get("AutoColloCode", false, "pickingProfile");
      _modelParam = initData as ModelParam;
      if (_untypedCollo == null)
      {
        _untypedCollo = new Models.ColloType
        {
          ColloTypeName = rscMessages.CreateColloPageModel_notBasedOnColloType,
          WInside = 1,
          HInside = 1,
          LInside = 1,
          WOutside = 1,
          HOutside = 1,
          LOutside = 1
        };
      }
    }

    protected override async void ViewIsAppearing(object sender, EventArgs e)
    {
      await LoadColloTypes();
      _scannerHandler.enableScanner(true);
      // The preference is read only while the static id is still 0, so after the first
      // disappearance the in-memory id takes precedence over the stored one.
      if (_recentColloTypeId == 0)
      {
        _recentColloTypeId = Preferences.Get("RecentColliType", 0, "BELMEZA.scan");		//21§
      }
      if (_recentColloTypeId != 0)
      {
        // If the remembered id is no longer among the loaded types, the current selection is left
        // unchanged.
        var loadedCollo = ColloTypes.FirstOrDefault(pp => pp.Id == _recentColloTypeId);
        if (loadedCollo != null)
        {
          CurrentColloType = loadedCollo;
        }
      }
      base.ViewIsAppearing(sender, e);
    }

    protected override void ViewIsDisappearing(object sender, EventArgs e)
    {
      base.ViewIsDisappearing(sender, e);
      _scannerHandler.enableScanner(false);
      if (CurrentColloType != null)
      {
        _recentColloTypeId = CurrentColloType.Id;
      }
    }

    public string EntryBarCodePlaceholder
    {
      get { return _entryBarCodePlaceholder; }
      set
      {
        _entryBarCodePlaceholder = value;
        RaisePropertyChanged(nameof(EntryBarCodePlaceholder));
      }
    }
    
    /// <summary>
    /// With automatic codes enabled this is true even for an empty code.
    /// </summary>
    public bool CanCreateCollo => _autoColloCode || (!string.IsNullOrEmpty(NewColloCode));

    public string ScannerCode
    {
      get { return _scannerCode; }
      set
      {
        _scannerCode = value;
        RaisePropertyChanged(nameof(ScannerCode));
      }
    }

    public string NewColloCode
    {
      get { return _newColloCode; }
      set
      {
        _newColloCode = value;
        RaisePropertyChanged(nameof(NewColloCode));
        RaisePropertyChanged(nameof(CanCreateCollo));
      }
    }

    public string NewColloName
    {
      get { return _newColloName; }
      set
      {
        _newColloName = value;
        RaisePropertyChanged(nameof(NewColloName));
      }
    }

    public Models.ColloType CurrentColloType
    {
      get { return _currentColloType; }
      set
      {
        // Assigning the same instance again raises no notifications.
        if (value != _currentColloType)
        {
          _currentColloType = value;
          RaisePropertyChanged(nameof(CurrentColloType));
          RaisePropertyChanged(nameof(CanCreateCollo));
        }
      }
    }

    public bool ScanColloTypeCode
    {
      get { return _scanColloCode; }
      set
      {
        _scanColloCode = value;
        RaisePropertyChanged(nameof(ScanColloTypeCode));
      }
    }

    public string ColloTypeLoadedText => string.Format(rscMessages.cntColloTypesLoaded, ColloTypes.Count);
    public bool ShowProductImages => _showProductImages;

		#region commands
		/// <summary>
		/// Every read of this property returns a new command instance.
		/// </summary>
		public IAsyncCommand EntryCodeReturnCommand
    {
      get
      {
        return new AsyncCommand(async () =>
        {
          if (!string.IsNullOrEmpty(ScannerCode))
          {
            try
            {
              // The boolean result of evalCode is ignored here.
              evalCode(ScannerCode);
            }
            catch (Exception ex)
            {
              await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
            }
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
          // Repeats the CanCreateCollo test, so the command does nothing even if the bound control
          // invokes it while creation is not possible.
          if (_autoColloCode || (!string.IsNullOrEmpty(NewColloCode)))
          {
            await returnNewCollo();
          }
        });
      }
    }
    public IAsyncCommand DownloadUpdateCommand
    {
      get
      {
        return new AsyncCommand(async () =>
        {
          await LoadColloTypes();
        });
      }
    }
    #endregion
		/// <summary>
		/// Callers of an async void method cannot observe its exceptions, so errors are caught and
		/// shown here.
		/// </summary>
		private async void ScannedDataCollected(Barcode barcode)
    {
      try
      {
        ScannerCode = barcode.Data;
        if (!string.IsNullOrEmpty(barcode.Data))
        {
          evalCode(barcode.Data);
        }
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
      }
    }
    private bool evalCode(string code)
    {
      if (string.IsNullOrEmpty(code))
      {
        return false;
      }
      // Type-code mode lasts for one scan only. The flag is cleared whether or not a type matched,
      // so the next scan fills the collo code.
      if (_scanColloCode)
      {
        // Both sides are uppercased, so "box1" selects a type whose code is "BOX1".
        var uCode = code.ToUpper();
        // A type with a null ColloTypeCode, such as the untyped placeholder, never matches.
        var newColloType = ColloTypes.FirstOrDefault(ct => ct.ColloTypeCode?.ToUpper() == uCode);
        if (newColloType != null)
        {
          CurrentColloType = newColloType;
        }
        ScanColloTypeCode = false;
      }
      else
      {
        NewColloCode = code;
      }
      return false;
    }


    /// <summary>
    /// Merges the server list into the local table, matching by id, and rebuilds ColloTypes with
    /// the placeholder first.
    /// </summary>
    private async Task LoadColloTypes()
    {
      try
      {
        _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
        // Logo hashes are requested only when product images are shown.
        var colliTypeInfo = await _dwWcf.AppDataRequest<Communication.BTSColliTypeInfo>(Communication.BTSCommand.getColliTypeInfo, new Communication.BTSGetColliTypeInfo {
          includeProductLogo = ShowProductImages ? Communication.BTSIncludeLogo.Hash : Communication.BTSIncludeLogo.No});
        // Hides the indicator before the database work; the finally block hides it again on every
        // path.
        _userDialogs.HideLoading();
        Task tLoadLogo = null;
        if (colliTypeInfo?.colliTypes != null)
        {
          if (ShowProductImages)
          {
            // Logo loading starts without an await so that it runs alongside the merge; it is
            // awaited after the merge.
            tLoadLogo = _documentCache.LoadLogosAsync(colliTypeInfo.colliTypes.Select(m =>
            new Interfaces.cItemLogoHash
            {
              item = Common.sIdOt.FromBTSItem(m.productLogoItem),
              hash = m.productLogoHash
            }).ToList());
          }
          // After this Clear the list stays empty until AddRange. If the code below throws, the
          // catch finds it empty and falls back to local types.
          ColloTypes.Clear();
          var localDbColloTypes = await _pickingDb.GetAllItems<Models.ColloType>();
          var newColloTypes = new List<Models.ColloType> { _untypedCollo };
          foreach (var btsColloType in colliTypeInfo.colliTypes)
          {
            // Matched local types are updated from the server data and removed from
            // localDbColloTypes. What remains there are local types the server no longer lists,
            // which are passed to SaveItems as a separate argument.
            var colloType = localDbColloTypes.FirstOrDefault(pp => pp.Id == btsColloType.colliTypeId);
            if (colloType == null)
            {
              colloType = new Models.ColloType(btsColloType);
            }
            else
            {
              colloType.fill(btsColloType);
              localDbColloTypes.Remove(colloType);
            }
            newColloTypes.Add(colloType);
          }
          // Example: if the server sends 3 types, the list shows 4 with the placeholder at index
          // 0, and the 3 server types are saved.
          ColloTypes.AddRange(newColloTypes, false);
          newColloTypes.RemoveAt(0);      // untypedCollo not to be stored in the DB or deleted, if unused
          await _pickingDb.SaveItems(newColloTypes, localDbColloTypes);
        }
        else
        {
          // Without a server list, a list already on screen is kept; only an empty one is filled
          // from the local table.
          if (ColloTypes.Count == 0)
          {
            setNoColloTypes();
          }
        }
        if (tLoadLogo != null)
        {
          await tLoadLogo;
        }
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
        setNoColloTypes();
      }
      finally
      {
        _userDialogs.HideLoading();
      }
      // Raised after every path, including failures.
      RaisePropertyChanged(nameof(ColloTypes));
    }


    private async Task returnNewCollo()
    {
      try
      {
        // The code is trimmed and then passed through cut(50).
        string newCode = NewColloCode?.Trim().cut(50);
        bool autoCode = false;
        if (!string.IsNullOrEmpty(newCode))
        {
          var uCode = newCode.ToUpper();
          // The lookup uses the uppercased code, so it finds stored codes that equal that
          // uppercase form.
          var otherCollo = await _pickingDb.conn.Table<Models.Collo>().Where(c => c.Code == uCode).FirstOrDefaultAsync();
          if (otherCollo != null)
          {
            await _userDialogs.AlertAsync(String.Format(rscMessages.CreateColloPageModel_codeNotUnique, otherCollo.Code), true, rscMessages.Warning);
            return;
          }
        }
        else
        {
          // An empty code can reach this point only when automatic codes are enabled. The resource
          // text then takes the place of a real code, and the autoCode flag is passed on to
          // CreateCollo.
          autoCode = _autoColloCode;
          newCode = rscMessages.autoCode;
        };
				// A type must be selected at this point. If CurrentColloType is null, the
				// exception lands in the catch below and shows as an error alert. The preference
				// is written only when a collo is actually created.
				Preferences.Set("RecentColliType", CurrentColloType.Id, "BELMEZA.scan");    //21§
        // Dimensions are copied from the chosen type; the placeholder type yields 1 for each.
        var NewCollo = new Models.Collo(true)
        {
          Code = newCode,
          ColloName = NewColloName?.Trim().cut(50),
          ProjectId = _modelParam.ProjectId,
          WInside = CurrentColloType.WInside,
          HInside = CurrentColloType.HInside,
          LInside = CurrentColloType.LInside,
          WOutside = CurrentColloType.WOutside,
          HOutside = CurrentColloType.HOutside,
          LOutside = CurrentColloType.LOutside
        };
        var colloType = CurrentColloType;
        await _pickingDb.CreateCollo(NewCollo, colloType, autoCode);
        // The result is stored in the shared parameter object before popping, so the previous page
        // can read it.
        _modelParam.NewCollo = NewCollo;
        await CoreMethods.PopPageModel(_modelParam, false, true);           // PickTLinesPage.assignCollo()
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
      }
    }
		/// <summary>
		/// Loads only when the list is empty, putting the placeholder first and then every type
		/// stored locally.
		/// </summary>
		private async void setNoColloTypes()
    {
      if (ColloTypes.Count == 0)
      {
        var localDbColloTypes = new List<Models.ColloType>{_untypedCollo};
        localDbColloTypes.AddRange(await _pickingDb.GetAllItems<Models.ColloType>());
        ColloTypes.AddRange(localDbColloTypes, false);
      }
    }

		#region ModelParam (InnerClass)
		/// <summary>
		/// Carries the base parameters into this page and returns the created collo in NewCollo.
		/// </summary>
		internal class ModelParam : PickPageModel.ModelParamBase
    {
      internal ModelParam(PickPageModel.ModelParamBase source) : base(source) { }
      internal Models.Collo NewCollo;
    }
    #endregion
  }
}
