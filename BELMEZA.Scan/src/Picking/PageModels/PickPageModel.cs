/*
 * Drives a picking screen that holds a current project, transport, pick request, collo and lease
 * package. Each selection is saved as a recent item in the picking database and re-checked against
 * the server the first time the page appears. Scanned or typed codes go to evalCode, which asks
 * the server what kind of object a code names and updates the matching selection; colli and lease
 * packages are looked up in the local tables first. Local changes are uploaded through saveChanges
 * and uploadData, on demand or automatically through saveChangesAndReload, and updateContent then
 * refreshes transports, materials, lease packages and colli in the local tables. Child pages
 * receive a ModelParamBase filled from the current selections through the static instance
 * reference, and hand their results back through ReverseInit.
 */
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Database.Models;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.Picking.Models;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.Picking.PageModels
{
  public class PickPageModel : FreshMvvm.FreshBasePageModel
  {
    /// <summary>
    /// Read once, when the page model is created. Changing the preference later has no effect on
    /// this instance. The default is false.
    /// </summary>
    private readonly bool autoUpload = Preferences.Get( "AutoUpload" , false , "pickingProfile" );
    /// <summary>
    /// Set by the constructor, so it always points at the most recently created page model.
    /// ModelParamBase(null) uses it to fill a parameter object from the current selections.
    /// </summary>
    internal static PickPageModel _pickPageModelInstance;
    private IDwUserDialogs _userDialogsInstance;
    /// <summary>
    /// Each service below is resolved from the FreshIOC container on first access and then kept in
    /// its backing field. CntChangesText reads _pickingDbInstance directly, so a binding alone
    /// never triggers resolution of the database.
    /// </summary>
    private IDwUserDialogs _userDialogs => _userDialogsInstance ?? ( _userDialogsInstance = FreshMvvm.FreshIOC.Container.Resolve<IDwUserDialogs>() );
    private DwWcf.IDwWcf _dwWcfInstance;
    private DwWcf.IDwWcf _dwWcf => _dwWcfInstance ?? ( _dwWcfInstance = FreshMvvm.FreshIOC.Container.Resolve<DwWcf.IDwWcf>() );
    private IDocumentCache _documentCacheInstance;
    private IDocumentCache _documentCache => _documentCacheInstance ?? ( _documentCacheInstance = FreshMvvm.FreshIOC.Container.Resolve<IDocumentCache>() );
    private IPickingDb _pickingDbInstance;
    private IPickingDb _pickingDb => _pickingDbInstance ?? ( _pickingDbInstance = FreshMvvm.FreshIOC.Container.Resolve<IPickingDb>() );
    private ScannerHandler _scannerHandler;
    private string _projectName;
    private string _scannerCode;
    private Transport _selectedTransport;
    private bool _viewAppeared;
    private PickRequest _selectedPickRequest;
    private bool _infoVisible = true;
    /// <summary>
    /// Project, lease package and collo start as empty objects, and their getters swap null for a
    /// new empty object. Callers can therefore read .Id and .Valid without null checks. The
    /// transport field starts null until Init assigns it.
    /// </summary>
    private Project _selectedProject = new Project();
    private LeasePackage _selectedLeasePackage = new LeasePackage();
    private Collo _selectedCollo = new Collo();
    /// <summary>
    /// Replaced in Init by the placeholder the scanner handler provides.
    /// </summary>
    public string EntryBarCodePlaceholder { get; set; } = rscMessages.scanProjectCodePlaceholder;
    public PickPageModel()
    {
      _pickPageModelInstance = this;
    }
    public override void Init( object initData )
    {
      base.Init( initData );
      // The scanner handler calls ScannedDataCollected for each barcode. It is switched on in
      // ViewIsAppearing and off in ViewIsDisappearing.
      _scannerHandler = new ScannerHandler( ScannedDataCollected , this );
      EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
      // At this point _selectedTransport is still null, so the setter skips ClearRecentItem and
      // only stores an empty Transport. The stored recent transport therefore survives for
      // restoreSelections to read.
      SelectedTransport = null;
    }
    /// <summary>
    /// Receives whatever a pushed child page returns and dispatches on its runtime type. The method
    /// is async void, so every exception is caught here and shown as an alert instead of being
    /// thrown to the caller.
    /// </summary>
    public override async void ReverseInit( object returnedData )
    {
      base.ReverseInit( returnedData );
      try
      {
        switch ( returnedData )
        {
          case Project selectedProject:
            // Choosing a different project means the old project's cache no longer applies.
            // Pending changes are saved first, then the cached tables and every dependent
            // selection are cleared. Choosing the same project only replaces the project object.
            if ( selectedProject.Id != SelectedProject.Id )
            {
              // saveChanges reports success only when nothing was pending or the upload went
              // through. Cancel, discard and a failed upload all return here and keep the current
              // selections.
              if ( !( await saveChanges().ConfigureAwait( false ) ).success ) return;
              await clearCache().ConfigureAwait( false );
              SelectedTransport = null;
              SelectedCollo = null;
              SelectedLeasePackage = null;
              SelectedPickRequest = null;
            }
            // Runs for the same id as well, so a freshly returned project object replaces the old
            // one and is stored again as the recent item.
            SelectedProject = selectedProject;
            break;
          // The same selection page serves both transports and pick requests. Instance records
          // which of the two was being chosen.
          case TransportSelectPageModel.ModelParam transportSelectionModelParam:
            switch ( transportSelectionModelParam.Instance )
            {
              case ModelParamBase.InstanceT.Transport:
                // SelectedTransport is non-null after Init, so reading Id is safe. Re-choosing the
                // current transport changes nothing.
                if ( transportSelectionModelParam.selectedTransport.Id != SelectedTransport.Id )
                {
                  if ( !( await saveChanges().ConfigureAwait( false ) ).success ) return;
                  // A transport from another project is not taken over. The current transport is
                  // dropped only when it no longer belongs to the selected project either.
                  if ( transportSelectionModelParam.selectedTransport.ProjectId == SelectedProject.Id )
                  {
                    SelectedTransport = transportSelectionModelParam.selectedTransport;
                    // Reloads the server data for the new transport. updateContent refuses to run
                    // while change-log rows remain.
                    await updateContent().ConfigureAwait( false );
                  }
                  else if ( SelectedTransport.ProjectId != SelectedProject.Id ) SelectedTransport = null;
                  SelectedCollo = null;
                  SelectedLeasePackage = null;
                }
                break;
              case ModelParamBase.InstanceT.PickRequest:
                // The page returns a transport object, which is compared with the current pick
                // request and then wrapped in a new PickRequest.
                if ( transportSelectionModelParam.selectedTransport.Id != SelectedPickRequest.Id )
                {
                  if ( !( await saveChanges().ConfigureAwait( false ) ).success ) return;
                  if ( transportSelectionModelParam.selectedTransport.ProjectId == SelectedProject.Id )
                  {
                    SelectedPickRequest = new PickRequest( transportSelectionModelParam.selectedTransport );
                    await updateContent().ConfigureAwait( false );
                  }
                  else if ( SelectedPickRequest.ProjectId != SelectedProject.Id ) SelectedPickRequest = null;
                  SelectedCollo = null;
                  SelectedLeasePackage = null;
                }
                break;
            }
            break;
          case ColloSelectPageModel.ModelParam colloSelectionModelParam:
            // A collo from another project is not selected. The current collo is cleared only if
            // it also belongs to a different project.
            if ( colloSelectionModelParam.SelectedCollo.ProjectId == SelectedProject.Id )
            {
              var changesSaved = false;
              // With auto upload enabled, pending changes are uploaded once at least 3 are
              // recorded. When that succeeds, saveChangesAndReload reloads the content itself and
              // selects the server's collo for a new one, so the chosen collo is set directly when
              // no upload took place or when it already exists on the server.
              if ( autoUpload ) changesSaved = ( await saveChangesAndReload( PickingDb.cntChangesAutosavePackage , colloSelectionModelParam.SelectedCollo.Id , SelectedLeasePackage.Id ) ).success;
              // For example, with three pending changes and a chosen collo with Id -4, a
              // successful upload sets changesSaved to true. Because -4 is not greater than 0,
              // this line is skipped and the collo selected inside saveChangesAndReload stays.
              if ( !changesSaved || colloSelectionModelParam.SelectedCollo.Id > 0 ) setSelectedCollo( colloSelectionModelParam.SelectedCollo );
            }
            else if ( SelectedCollo.ProjectId != SelectedProject.Id ) SelectedCollo = null;
            break;
          case LeasePackageSelectPageModel.ModelParam leasePackageSelectionModelParam:
            if ( leasePackageSelectionModelParam.SelectedLeasePackage.ProjectId == SelectedProject.Id )
            {
              var changesSaved = false;
              // Mirrors the collo case. The current collo id is passed along so that the upload
              // payload still refers to it.
              if ( autoUpload ) changesSaved = ( await saveChangesAndReload( PickingDb.cntChangesAutosavePackage , SelectedCollo.Id , leasePackageSelectionModelParam.SelectedLeasePackage.Id ) ).success;
              // setSelectedLeasePackage writes the recent item even when the object is the one
              // already selected.
              if ( !changesSaved || leasePackageSelectionModelParam.SelectedLeasePackage.Id > 0 ) setSelectedLeasePackage( leasePackageSelectionModelParam.SelectedLeasePackage );
            }
            else if ( SelectedLeasePackage.ProjectId != SelectedProject.Id ) SelectedLeasePackage = null;
            break;
          // The pick request page returns nothing to apply here. Its new ids are read from
          // _pickRequestModelParam in ViewIsAppearing.
          case PickRequestPageModel.ModelParam _:
            break;
          // Any other returned value, including null, clears the project. This happens only after
          // pending changes have been saved, and it also empties the cache.
          default:
            if ( SelectedProject.Valid )
            {
              if ( !( await saveChanges().ConfigureAwait( false ) ).success ) return;
              await clearCache().ConfigureAwait( false );
              SelectedProject = null;
            }
            break;
        }
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    }
    /// <summary>
    /// Holds the parameter object last pushed to PickRequestPageModel. Its newColloId and
    /// newLeasePackageId are read back on the next appearance and the field is then reset.
    /// </summary>
    private PickRequestPageModel.ModelParam _pickRequestModelParam;
    /// <summary>
    /// Credentials and the scan profile are refreshed on every appearance. Selections are restored
    /// from the server only on the first one.
    /// </summary>
    protected override async void ViewIsAppearing( object sender , EventArgs e )
    {
      try
      {
        await _dwWcf.getCredentials( this );
        await _dwWcf.setScanProfile();
        if ( !_viewAppeared )
        {
          _viewAppeared = true;
          // _infoVisible is assigned first, so the InfoVisible setter sees no change and writes no
          // preference. It still raises the notifications for all the info panels.
          InfoVisible = _infoVisible = Preferences.Get( "InfoVisiblePick" , true , "pickingProfile" );
          // false means the server is queried and stored items are kept whenever the server gives
          // no answer.
          await restoreSelections( false );
        }
        // The change-log menu item is hidden unless the ShowChangeLog preference is on.
        if ( !Preferences.Get( "ShowChangeLog" , false , "BELMEZA.scan" ) )
          ( CurrentPage as Pages.PickPage ).hideMmiShowChangeLog();
        try
        {
          // Set by the edit commands before they push the pick request page. A zero id means there
          // is nothing new to select.
          if ( _pickRequestModelParam != null )
          {
            if ( _pickRequestModelParam.newLeasePackageId != 0 )
            {
              // The new id is looked up in the local table. If no row is found, the current
              // selection stays as it was.
              var selectedLeasePackage = await _pickingDb.conn.Table<LeasePackage>().FirstOrDefaultAsync( lp => lp.Id == _pickRequestModelParam.newLeasePackageId );
              if ( selectedLeasePackage != null ) SelectedLeasePackage = selectedLeasePackage;
            }
            if ( _pickRequestModelParam.newColloId != 0 )
            {
              var selectedCollo = await _pickingDb.conn.Table<Collo>().FirstOrDefaultAsync( co => co.Id == _pickRequestModelParam.newColloId );
              if ( selectedCollo != null ) SelectedCollo = selectedCollo;
            }
          }
        }
        finally
        {
          // Cleared in finally, so the ids are applied at most once, even when a lookup throws.
          _pickRequestModelParam = null;
        }
        _scannerHandler.enableScanner( true );
        // The change counter may have moved while a child page was open.
        RaisePropertyChanged( "CntChangesText" );
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
      // Runs after the awaited work above has completed.
      base.ViewIsAppearing( sender , e );
    }
    protected override void ViewIsDisappearing( object sender , EventArgs e )
    {
      base.ViewIsDisappearing( sender , e );
      // Scanning stops whenever the page is hidden, so barcodes are not handled while a child page
      // is on top.
      _scannerHandler.enableScanner( false );
    }
    /// <summary>
    /// Fills a parameter object from the current selections, using 0 for each id that is null.
    /// Instance is always set to PickRequest here. Callers that need Transport override it in their
    /// object initializer, which runs after the constructor has called this method.
    /// </summary>
    private void initModelParamBase( ModelParamBase modelParamBase )
    {
      modelParamBase.ProjectId = SelectedProject?.Id ?? 0;
      modelParamBase.TransportId = SelectedTransport?.Id ?? 0;
      modelParamBase.ColloId = SelectedCollo?.Id ?? 0;
      modelParamBase.LeasePackageId = SelectedLeasePackage?.Id ?? 0;
      modelParamBase.PickRequestId = SelectedPickRequest?.Id ?? 0;
      // Lets child pages start an upload with their own collo and lease package ids, through the
      // same threshold logic used for auto upload.
      modelParamBase.SaveChanges = saveChangesAndReload;
      modelParamBase.autoUpload = autoUpload;
      modelParamBase.Instance = ModelParamBase.InstanceT.PickRequest;
    }
    /// <summary>
    /// The getter never returns null. A null value clears the recent item and stores an empty
    /// Project. A value that compares unequal to the current one is stored and saved as the recent
    /// item. An equal value only raises notifications.
    /// </summary>
    public Project SelectedProject
    {
      get { return _selectedProject ?? ( _selectedProject = new Project() ); }
      set
      {
        if ( value == null )
        {
          if ( _selectedProject != null ) _pickingDb.ClearRecentItem( ItemTypeT.Project );
          _selectedProject = new Project();
        }
        else if ( value != _selectedProject )
        {
          _selectedProject = value;
          _pickingDb.SetRecentItem( ItemTypeT.Project , _selectedProject );
        }
        RaisePropertyChanged( "SelectedProject" );
        // Assigning the unchanged flag re-raises the Info*Visible notifications without rewriting
        // the preference.
        InfoVisible = _infoVisible;
      }
    }
    public string ScannerCode
    {
      get { return _scannerCode; }
      set
      {
        _scannerCode = value;
        RaisePropertyChanged( "ScannerCode" );
      }
    }
    /// <summary>
    /// Unlike the other selections, the getter does not replace null. Init gives the field an empty
    /// Transport before the page uses it.
    /// </summary>
    public Transport SelectedTransport
    {
      get { return _selectedTransport; }
      set
      {
        if ( value == null )
        {
          if ( _selectedTransport != null ) _pickingDb.ClearRecentItem( ItemTypeT.Transport );
          _selectedTransport = new Transport();
        }
        else if ( value != _selectedTransport )
        {
          _selectedTransport = value;
          _pickingDb.SetRecentItem( ItemTypeT.Transport , _selectedTransport );
        }
        RaisePropertyChanged( "SelectedTransport" );
        // InfoTransportVisible depends on SelectedTransport.Valid, so it is raised together with
        // the selection.
        RaisePropertyChanged( "InfoTransportVisible" );
      }
    }
    public LeasePackage SelectedLeasePackage
    {
      get { return _selectedLeasePackage ?? ( _selectedLeasePackage = new LeasePackage() ); }
      set
      {
        if ( value == null )
        {
          if ( _selectedLeasePackage != null ) _pickingDb.ClearRecentItem( ItemTypeT.LeasePackage );
          _selectedLeasePackage = new LeasePackage();
        }
        else if ( value != _selectedLeasePackage )
        {
          _selectedLeasePackage = value;
          _pickingDb.SetRecentItem( ItemTypeT.LeasePackage , _selectedLeasePackage );
        }
        RaisePropertyChanged( "SelectedLeasePackage" );
        RaisePropertyChanged( "InfoLeasePackageVisible" );
      }
    }
    /// <summary>
    /// Bypasses the setter's equality check and null branch. The recent item is always written and
    /// the object is stored as given; a null argument is turned into an empty package by the getter
    /// on the next read.
    /// </summary>
    private void setSelectedLeasePackage( LeasePackage leasePackage )
    {
      _pickingDb.SetRecentItem( ItemTypeT.LeasePackage , leasePackage );
      _selectedLeasePackage = leasePackage;
      RaisePropertyChanged( "SelectedLeasePackage" );
      RaisePropertyChanged( "InfoLeasePackageVisible" );
    }
    public Collo SelectedCollo
    {
      get { return _selectedCollo ?? ( _selectedCollo = new Collo() ); }
      set
      {
        if ( value == null )
        {
          if ( _selectedCollo != null ) _pickingDb.ClearRecentItem( ItemTypeT.Collo );
          _selectedCollo = new Collo();
        }
        else if ( value != _selectedCollo )
        {
          _selectedCollo = value;
          _pickingDb.SetRecentItem( ItemTypeT.Collo , _selectedCollo );
        }
        RaisePropertyChanged( "SelectedCollo" );
        RaisePropertyChanged( "InfoColloVisible" );
      }
    }
    /// <summary>
    /// Same as setSelectedLeasePackage, but for the collo selection.
    /// </summary>
    private void setSelectedCollo( Collo collo )
    {
      _pickingDb.SetRecentItem( ItemTypeT.Collo , collo );
      _selectedCollo = collo;
      RaisePropertyChanged( "SelectedCollo" );
      RaisePropertyChanged( "InfoColloVisible" );
    }
    public PickRequest SelectedPickRequest
    {
      get { return _selectedPickRequest ?? ( _selectedPickRequest = new PickRequest() ); }
      // Same rules as the other selections: null clears the recent item, and a different object is
      // stored and saved as the recent item.
      set
      {
        if ( value == null )
        {
          if ( _selectedPickRequest != null ) _pickingDb.ClearRecentItem( ItemTypeT.PickRequest );
          _selectedPickRequest = new PickRequest();
        }
        else if ( value != _selectedPickRequest )
        {
          _selectedPickRequest = value;
          _pickingDb.SetRecentItem( ItemTypeT.PickRequest , _selectedPickRequest );
        }
        RaisePropertyChanged( "SelectedPickRequest" );
        RaisePropertyChanged( "InfoPickRequestVisible" );
      }
    }
    public bool InfoVisible
    {
      get { return _infoVisible; }
      set
      {
        // The preference is written only when the value actually changes. Notifications are raised
        // on every assignment.
        if ( _infoVisible != value ) Preferences.Set( "InfoVisiblePick" , value , "pickingProfile" );
        _infoVisible = value;
        RaisePropertyChanged( "InfoVisible" );
        RaisePropertyChanged( "InfoPickRequestVisible" );
        RaisePropertyChanged( "InfoTransportVisible" );
        RaisePropertyChanged( "InfoColloVisible" );
        RaisePropertyChanged( "InfoLeasePackageVisible" );
      }
    }
    /// <summary>
    /// Each panel is shown only when the global info toggle is on and its own selection is valid.
    /// </summary>
    public bool InfoPickRequestVisible => InfoVisible && SelectedPickRequest.Valid;
    public bool InfoTransportVisible => InfoVisible && SelectedTransport.Valid;
    public bool InfoColloVisible => InfoVisible && SelectedCollo.Valid;
    public bool InfoLeasePackageVisible => InfoVisible && SelectedLeasePackage.Valid;
    public string ProjectName
    {
      get { return _projectName; }
      set
      {
        _projectName = value;
        RaisePropertyChanged( "ProjectName" );
      }
    }
    /// <summary>
    /// The setter ignores the assigned value and only raises a notification, so bindings re-read
    /// SelectedTransport.Valid.
    /// </summary>
    public bool ValidTransport
    {
      get { return SelectedTransport.Valid; }
      set
      {
        RaisePropertyChanged( "ValidTransport" );
      }
    }
    /// <summary>
    /// Returns an empty string until the picking database has been resolved, for example before
    /// Init has used it.
    /// </summary>
    public string CntChangesText => _pickingDbInstance != null ? string.Format( rscMessages.PickPageModel_cntChanges , _pickingDb.cntChanges ) : "";
    #region commands
    /// <summary>
    /// Every command property creates a new command object each time it is read.
    /// </summary>
    public IAsyncCommand SelectProjectCommand => new AsyncCommand( async () =>
    {
      // The current project id is passed to the project selection page. The chosen project comes
      // back through ReverseInit.
      await CoreMethods.PushPageModel<ProjectSelectPageModel>( SelectedProject.Id );
    } );
    public IAsyncCommand RemoveProjectCommand => new AsyncCommand( async () =>
    {
      // clearAll returns false when the user declines to discard pending changes. In that case the
      // project stays selected.
      if ( await clearAll( true ) && SelectedProject.Valid ) SelectedProject = null;
    } );
    public IAsyncCommand EntryCodeReturnCommand => new AsyncCommand( async () =>
    {
      // A typed code takes the same path as a scanned one.
      if ( !string.IsNullOrEmpty( ScannerCode ) ) await evalCode( ScannerCode );
    } );
    public IAsyncCommand SelectTransportCommand => new AsyncCommand( async () =>
    {
      if ( !await checkProjectSelected() ) return;
      // ModelParam(null) first fills every id from the current selections. The initializer then
      // switches Instance to Transport, so ReverseInit treats the result as a transport.
      await CoreMethods.PushPageModel<TransportSelectPageModel>(
        new TransportSelectPageModel.ModelParam( null )
        {
          Instance = ModelParamBase.InstanceT.Transport , header = rscMessages.TransportSelectPageHeader ,
          backColor = ( CurrentPage as Pages.PickPage ).ColorTransport
        }
      );
    } );
    public IAsyncCommand RemoveTransportCommand => new AsyncCommand( async () =>
    {
      try
      {
        // Pending changes are saved, or the save is declined, before the transport is removed. If
        // the save does not succeed, the transport stays selected.
        if ( !( await saveChanges().ConfigureAwait( false ) ).success ) return;
        SelectedTransport = null;
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    } );
    public System.Windows.Input.ICommand RemoveColloCommand => new Command( () =>
    {
      // Removing a collo or lease package only clears the selection. Nothing is saved first.
      SelectedCollo = null;
    } );
    public IAsyncCommand SelectColloCommand => new AsyncCommand( async () =>
    {
      if ( !await checkProjectSelected() ) return;
      // Colli and lease packages are chosen only inside a selected pick request, so both checks
      // must pass before the page is pushed.
      if ( !await checkPickRequestSelected() ) return;
      await CoreMethods.PushPageModel<ColloSelectPageModel>( new ColloSelectPageModel.ModelParam( null )
      {
        Header = rscMessages.ColloSelectPageHeader
      } );
    } );
    public System.Windows.Input.ICommand RemoveLeasePackageCommand => new Command( () =>
    {
      SelectedLeasePackage = null;
    } );
    public IAsyncCommand SelectLeasePackageCommand => new AsyncCommand( async () =>
    {
      if ( !await checkProjectSelected() ) return;
      if ( !await checkPickRequestSelected() ) return;
      await CoreMethods.PushPageModel<LeasePackageSelectPageModel>( new LeasePackageSelectPageModel.ModelParam( (ModelParamBase)null )
      {
        Header = rscMessages.LeasePackageSelectPageHeader
      } );
    } );
    public IAsyncCommand RemovePickRequestCommand => new AsyncCommand( async () =>
    {
      try
      {
        if ( !( await saveChanges().ConfigureAwait( false ) ).success ) return;
        SelectedPickRequest = null;
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    } );
    public IAsyncCommand SelectPickRequestCommand => new AsyncCommand( async () =>
    {
      if ( !await checkProjectSelected() ) return;
      // Same selection page as SelectTransportCommand. Instance remains PickRequest, so
      // ReverseInit builds a PickRequest from the result.
      await CoreMethods.PushPageModel<TransportSelectPageModel>(
        new TransportSelectPageModel.ModelParam( null )
        {
          Instance = ModelParamBase.InstanceT.PickRequest , header = rscMessages.PickRequestSelectPageHeader ,
          backColor = ( CurrentPage as Pages.PickPage ).ColorPickRequest
        }
      );
    } );
    /// <summary>
    /// Edits the selected transport as the pick request target. It must be valid and differ from
    /// the current pick request.
    /// </summary>
    public IAsyncCommand EditTransportCommand => new AsyncCommand( async () =>
    {
      if ( SelectedTransport.Valid )
      {
        if ( SelectedTransport.Id != SelectedPickRequest.Id )
        {
          // TransportId carries the pick request id, or 0 when none is selected. The collo and
          // lease package ids are reset to 0. The object is kept in _pickRequestModelParam so
          // ViewIsAppearing can read the new ids once the page closes.
          _pickRequestModelParam = new PickRequestPageModel.ModelParam( null )
          {
            Instance = ModelParamBase.InstanceT.Transport ,
            TransportId = SelectedPickRequest.Valid ? SelectedPickRequest.Id : 0 ,
            LeasePackageId = 0 ,
            ColloId = 0 ,
            pickRequest = new PickRequest( SelectedTransport ) ,
            backColor = ( CurrentPage as Pages.PickPage ).ColorTransport ,
          };
          await CoreMethods.PushPageModel<PickRequestPageModel>( _pickRequestModelParam );
        }
        else await _userDialogs.AlertAsync( rscMessages.PickPageModel_selectPickRequestDifferentFromTransport );
      }
      else await _userDialogs.AlertAsync( rscMessages.PickPageModel_selectTransport );
    } );
    /// <summary>
    /// Needs a selected pick request and at least one target: a transport, a lease package or a
    /// collo. Otherwise the user is asked to pick one.
    /// </summary>
    public IAsyncCommand EditPickRequestCommand => new AsyncCommand( async () =>
    {
      if ( !await checkPickRequestSelected() ) return;
      if ( SelectedTransport.Valid || SelectedLeasePackage.Valid || SelectedCollo.Valid )
      {
        _pickRequestModelParam = new PickRequestPageModel.ModelParam( null )
        {
          Instance = ModelParamBase.InstanceT.PickRequest ,
          pickRequest = SelectedPickRequest ,
          backColor = CurrentPage.BackgroundColor
        };
        await CoreMethods.PushPageModel<PickRequestPageModel>( _pickRequestModelParam );
      }
      else await _userDialogs.AlertAsync( rscMessages.PickPageModel_selectPickTarget );
    } );
    /// <summary>
    /// Shows the materials of the selected lease package. Nothing happens when no package is
    /// selected.
    /// </summary>
    public IAsyncCommand ShowLeasePackageCommand => new AsyncCommand( async () =>
    {
      if ( SelectedLeasePackage.Valid )
      {
        await CoreMethods.PushPageModel<MaterialPageModel>(
          new MaterialPageModel.ModelParam( (ModelParamBase)null )
          {
            DisplayLeasePackageId = SelectedLeasePackage.Id ,
            Header = rscMessages.PackageProductPageHeader
          }
        );
      }
    } );
    /// <summary>
    /// Reuses the lease package selection page, filtered to the content of the selected collo.
    /// </summary>
    public IAsyncCommand ShowColloCommand => new AsyncCommand( async () =>
    {
      if ( !await checkProjectSelected() ) return;
      if ( SelectedCollo.Valid )
      {
        await CoreMethods.PushPageModel<LeasePackageSelectPageModel>(
          new LeasePackageSelectPageModel.ModelParam( (ModelParamBase)null )
          {
            DisplayColloId = SelectedCollo.Id ,
            Header = rscMessages.LeasePackageSelect_DisplayColloContent
          }
        );
      }
    } );
    public System.Windows.Input.ICommand ToggleInfoCommand => new Command( () => InfoVisible = !_infoVisible );
    public IAsyncCommand LoadTransportDocuments => new AsyncCommand( async () =>
    {
      try
      {
        // When no transport is selected, the transport selection header text is shown as the
        // alert.
        if ( !SelectedTransport.Valid )
        {
          await _userDialogs.AlertAsync( rscMessages.TransportSelectPageHeader );
          return;
        }
        await _documentCache.ShowDocumentList( new sIdOt( SelectedTransport.Id , objectT.WhTransport ) , SelectedTransport.Code );
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    } );
    /// <summary>
    /// The pick request's documents are requested with the WhTransport object type, just like a
    /// transport's, but with a pick request caption.
    /// </summary>
    public IAsyncCommand LoadPickRequestDocuments => new AsyncCommand( async () =>
    {
      try
      {
        if ( await checkPickRequestSelected() )
          await _documentCache.ShowDocumentList( new sIdOt( SelectedPickRequest.Id , objectT.WhTransport ) , SelectedPickRequest.Code , rscMessages.PickRequest );
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    } );
    public IAsyncCommand ShowChangeLog => new AsyncCommand( async () =>
    {
      await CoreMethods.PushPageModel<ChangeLogPageModel>( true );
    } );
    /// <summary>
    /// A forced upload that skips the save question. On success, restoreSelections receives the
    /// result, so new server ids and codes replace the local collo and lease package ids. The
    /// content is then reloaded.
    /// </summary>
    public IAsyncCommand UploadCommand => new AsyncCommand( async () =>
    {
      try
      {
        var result = await saveChanges( true ).ConfigureAwait( false );
        if ( result.success )
        {
          await restoreSelections( false , result );
          await updateContent();
        }
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    } );
    public IAsyncCommand RemoveAllCommand => new AsyncCommand( async () =>
    {
      // Clears the selections and the cache after confirming any discard. The project is kept.
      await clearAll( true );
    } );
    /// <summary>
    /// Keeps the selections but drops the cache, then restores every selection from the server in
    /// database-only mode and reloads the content. If the user declines to discard pending changes,
    /// nothing happens.
    /// </summary>
    public IAsyncCommand RequeryCommand => new AsyncCommand( async () =>
    {
      if ( await clearAll( false ) )
      {
        await restoreSelections( true );
        await updateContent();
      }
    } );
    #endregion
    /// <summary>
    /// Called by the scanner handler. The code is shown in the entry field first, then evaluated.
    /// Exceptions are shown as alerts, including the black-box warning thrown by
    /// resolveCodeFromCache.
    /// </summary>
    private async void ScannedDataCollected( Barcode barcode )
    {
      try
      {
        ScannerCode = barcode.Data;
        if ( !string.IsNullOrEmpty( barcode.Data ) ) await evalCode( barcode.Data );
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    }
    /// <summary>
    /// Restores in a fixed order: project, transport, collo, lease package, pick request. Once any
    /// server request throws, requestFailed stays true, and the remaining steps skip the server and
    /// fall back to the stored items. databaseOnly clears a selection instead of keeping the stored
    /// item whenever the server gives no data.
    /// </summary>
    private async Task restoreSelections( bool databaseOnly , cSaveChangesResult uploadResult = null )
    {
      try
      {
        _userDialogs.ShowLoading( rscMessages.BT_btCommunication );
        var requestFailed = false;
        #region Project
        requestFailed = await restoreProject( requestFailed );
        // Without a valid project, every dependent selection is cleared and restoring stops.
        if ( !SelectedProject.Valid )
        {
          SelectedTransport = null;
          SelectedCollo = null;
          SelectedLeasePackage = null;
          SelectedPickRequest = null;
          return;
        }
        #endregion
        #region Transport
        // The non-short-circuit | ensures each later restore step still runs after a failure, so
        // that its stored item can be applied.
        requestFailed = requestFailed | await restoreTransport( requestFailed , databaseOnly );
        #endregion
        #region Collo
        requestFailed = requestFailed | await restoreCollo( requestFailed , uploadResult , databaseOnly );
        #endregion
        #region LeasePackage
        requestFailed = requestFailed | await restoreLeasePackage( requestFailed , uploadResult , databaseOnly );
        #endregion
        #region PickRequest
        // Its failure flag is not needed, because no step follows.
        await restorePickRequest( requestFailed , databaseOnly );
        #endregion
      }
      finally
      {
        _userDialogs.HideLoading();
      }
    }
    /// <summary>
    /// Returns true only when the server request threw. In that case the stored project is kept as
    /// it is.
    /// </summary>
    private async Task<bool> restoreProject( bool requestFailed )
    {
      var recentProject = await _pickingDb.GetRecentItem<Project>( ItemTypeT.Project );
      if ( recentProject != null )
      {
        try
        {
          // After an earlier failure no request is sent, and the null result leads to the stored
          // project.
          var projectInfo = requestFailed ? null : await _dwWcf.AppDataRequest<BTSProjectInfo>( BTSCommand.getProjectInfo , new BTSGetProjectInfo()
          {
            selectionType = BTSGetProjectInfo.BTSProjectSelectionT.Picking ,
            projectIds = new List<int> { recentProject.Id } ,
            includeLogo = true
          } );
          if ( projectInfo?.projects != null )
          {
            if ( projectInfo.projects.Count > 0 )
            {
              // Clearing the field makes the setter's inequality check pass, so the server version
              // is stored and saved as the recent item.
              _selectedProject = null;
              SelectedProject = new Project( projectInfo.projects.First() );
            }
            else
            {
              // The server knows no such project any more. The user is warned and the project is
              // cleared, which then clears everything in restoreSelections.
              await _userDialogs.AlertAsync( string.Format( rscMessages.PickPageModel_restoreSelection_projectMissing , recentProject.Code , recentProject.Name ) , true , rscMessages.Warning );
              SelectedProject = null;
            }
          }
          else SelectedProject = recentProject;
        }
        catch
        {
          SelectedProject = recentProject;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Same pattern as restoreProject. The server copy replaces the stored transport, a transport
    /// missing on the server is cleared, and with no server answer the stored transport is kept
    /// unless databaseOnly is set.
    /// </summary>
    private async Task<bool> restoreTransport( bool requestFailed , bool databaseOnly )
    {
      var recentTransport = await _pickingDb.GetRecentItem<Transport>( ItemTypeT.Transport );
      if ( recentTransport != null )
      {
        try
        {
          var transportInfo = requestFailed ? null : await _dwWcf.AppDataRequest<BTSTransportInfo>( BTSCommand.getTransportInfo , new BTSGetTransportInfo()
          {
            transportIds = new List<int> { recentTransport.Id } ,
            includeItems = false
          } );
          if ( transportInfo?.transports != null )
          {
            if ( transportInfo.transports.Count > 0 )
            {
              var updatedTransport = new Transport( transportInfo.transports.First() );
              // With the TransportPickingOnly preference on, a non-picking transport triggers an
              // alert. It is dropped only when there are no pending changes; otherwise it stays
              // selected.
              if ( !updatedTransport.IsPicking && Preferences.Get( "TransportPickingOnly" , false , "pickingProfile" ) )
              {
                await _userDialogs.AlertAsync( rscMessages.transportNotPicking , true );
                if ( _pickingDb.cntChanges == 0 )
                  updatedTransport = null;
              }
              if ( updatedTransport == null )
                SelectedTransport = null;
              else
              {
                _selectedTransport = null;
                SelectedTransport = updatedTransport;
              }
            }
            else
            {
              await _userDialogs.AlertAsync( string.Format( rscMessages.PickPageModel_restoreSelection_transportMissing , recentTransport.Code , recentTransport.TransportName ) , true , rscMessages.Warning );
              SelectedTransport = null;
            }
          }
          else SelectedTransport = databaseOnly ? null : recentTransport;
        }
        catch
        {
          SelectedTransport = databaseOnly ? null : recentTransport;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// uploadResult comes from UploadCommand. Its new id and code take the place of a collo that
    /// was created locally, so the server lookup below can find it.
    /// </summary>
    private async Task<bool> restoreCollo( bool requestFailed , cSaveChangesResult uploadResult , bool databaseOnly )
    {
      var recentCollo = await _pickingDb.GetRecentItem<Collo>( ItemTypeT.Collo );
      if ( recentCollo != null )
      {
        if ( uploadResult != null )
        {
          if ( uploadResult.newColloId > 0 )
            recentCollo.Id = uploadResult.newColloId;
          if ( uploadResult.newColloCode != null )
            recentCollo.Code = uploadResult.newColloCode;
        }
        try
        {
          // Only positive ids are looked up on the server. A collo with a zero or negative id
          // exists only in the local table.
          if ( recentCollo.Id > 0 )
          {
            var colloInfo = requestFailed ? null : await _dwWcf.AppDataRequest<BTSColliInfo>( BTSCommand.getColliInfo , new BTSGetColliInfo()
            {
              colliIds = new List<int> { recentCollo.Id } ,
              includeTransports = false ,
            } );
            if ( colloInfo?.colli != null )
            {
              if ( colloInfo.colli.Count > 0 )
              {
                // The server copy becomes the selection and is written back to the local table.
                setSelectedCollo( new Collo( colloInfo.colli.FirstOrDefault() ) );
                await _pickingDb.UpsertItem( SelectedCollo );
              }
              else
              {
                await _userDialogs.AlertAsync( string.Format( rscMessages.PickPageModel_restoreSelection_colloMissing , recentCollo.Code , recentCollo.ColloName ) , true , rscMessages.Warning );
                // A collo that no longer exists on the server is removed from the local table as
                // well as from the selection.
                await _pickingDb.DeleteItem( recentCollo );
                SelectedCollo = null;
              }
            }
            else if ( databaseOnly )
              SelectedCollo = null;
            else setSelectedCollo( recentCollo );
          }
          else
          {
            // A local-only collo is re-read from the table. If its row is gone, the setter
            // receives null and the selection is cleared.
            SelectedCollo = databaseOnly ? null : await _pickingDb.FindItemById<Collo>( recentCollo.Id );
          }
        }
        catch
        {
          SelectedCollo = databaseOnly ? null : recentCollo;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Same flow as restoreCollo, using AppDataRequest2 and without colli, materials or transports
    /// in the reply.
    /// </summary>
    private async Task<bool> restoreLeasePackage( bool requestFailed , cSaveChangesResult uploadResult , bool databaseOnly )
    {
      var recentLeasePackage = await _pickingDb.GetRecentItem<LeasePackage>( ItemTypeT.LeasePackage );
      if ( recentLeasePackage != null )
      {
        try
        {
          if ( uploadResult != null )
          {
            if ( uploadResult.newLeasePackageId > 0 )
              recentLeasePackage.Id = uploadResult.newLeasePackageId;
            if ( uploadResult.newLeasePackageCode != null )
              recentLeasePackage.Code = uploadResult.newLeasePackageCode;
          }
          if ( recentLeasePackage.Id > 0 )
          {
            var leasePackageInfo = requestFailed ? null : await _dwWcf.AppDataRequest2<BTSLeasePackageInfo>( BTSCommand.getLeasePackageInfo , new BTSGetLeasePackageInfo()
            {
              leasePackageIds = new List<int> { recentLeasePackage.Id } ,
              includeMaterial = false ,
              includeColli = false ,
              includeTransports = false
            } );
            if ( leasePackageInfo?.leasePackages != null )
            {
              if ( leasePackageInfo.leasePackages.Count > 0 )
              {
                _selectedLeasePackage = null;
                SelectedLeasePackage = new LeasePackage( leasePackageInfo.leasePackages.FirstOrDefault() );
                await _pickingDb.UpsertItem( SelectedLeasePackage );
              }
              else
              {
                await _userDialogs.AlertAsync( string.Format( rscMessages.PickPageModel_restoreSelection_leasePackageMissing , recentLeasePackage.Code , recentLeasePackage.Name ) , true , rscMessages.Warning );
                await _pickingDb.DeleteItem( recentLeasePackage );
                SelectedLeasePackage = null;
              }
            }
            else if ( databaseOnly )
              SelectedLeasePackage = null;
            else setSelectedLeasePackage( recentLeasePackage );
          }
          else if ( databaseOnly ) SelectedLeasePackage = null;
          else
          {
            // A local-only package stays selected only if its row still exists. If the row is
            // gone, the current selection is left unchanged.
            var leasePackage = await _pickingDb.FindItemById<LeasePackage>( recentLeasePackage.Id );
            if ( leasePackage != null ) SelectedLeasePackage = recentLeasePackage;
          }
        }
        catch
        {
          SelectedLeasePackage = databaseOnly ? null : recentLeasePackage;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Pick requests are fetched with the transport request. The server data is wrapped in a
    /// Transport only to check IsPicking, and the selection is then built as a PickRequest from the
    /// same entry.
    /// </summary>
    private async Task<bool> restorePickRequest( bool requestFailed , bool databaseOnly )
    {
      var recentPickRequest = await _pickingDb.GetRecentItem<PickRequest>( ItemTypeT.PickRequest );
      if ( recentPickRequest != null )
      {
        try
        {
          var pickRequestInfo = requestFailed ? null : await _dwWcf.AppDataRequest<BTSTransportInfo>( BTSCommand.getTransportInfo , new BTSGetTransportInfo()
          {
            transportIds = new List<int> { recentPickRequest.Id } ,
            includeItems = false
          } );
          if ( pickRequestInfo?.transports != null )
          {
            if ( pickRequestInfo.transports.Count > 0 )
            {
              var updatedPickRequest = new Transport( pickRequestInfo.transports.First() );
              if ( !updatedPickRequest.IsPicking && Preferences.Get( "TransportPickingOnly" , false , "pickingProfile" ) )
              {
                await _userDialogs.AlertAsync( rscMessages.pickRequestNotPicking , true );
                // As with transports, a non-picking pick request stays selected while pending
                // changes exist.
                if ( _pickingDb.cntChanges == 0 )
                  updatedPickRequest = null;
              }
              if ( updatedPickRequest == null )
                SelectedPickRequest = null;
              else
              {
                _selectedPickRequest = null;
                SelectedPickRequest = new PickRequest( pickRequestInfo.transports.First() );
              }
            }
            else
            {
              await _userDialogs.AlertAsync( string.Format( rscMessages.PickPageModel_restoreSelection_pickRequestMissing , recentPickRequest.Code , recentPickRequest.TransportName ) , true , rscMessages.Warning );
              SelectedPickRequest = null;
            }
          }
          else SelectedPickRequest = databaseOnly ? null : recentPickRequest;
        }
        catch
        {
          SelectedPickRequest = databaseOnly ? null : recentPickRequest;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// The server maps the code to an id and an object type, and the switch updates the selection
    /// of that type. Codes the server does not resolve, and unknown types, produce an UnknownScan
    /// alert. The method always returns false.
    /// </summary>
    private async Task<bool> evalCode( string code )
    {
      var codeInfo = await _dwWcf.AppDataRequest<BTSIdOtCode>( BTSCommand.getIdFromCode , new BTSGetIdFromCode() { code = code } );
      if ( codeInfo != null )
      {
        switch ( (objectT)(int)codeInfo.ot )
        {
          case objectT.Project:
            var projectInfo = await _dwWcf.AppDataRequest<BTSProjectInfo>( BTSCommand.getProjectInfo , new BTSGetProjectInfo()
            {
              selectionType = BTSGetProjectInfo.BTSProjectSelectionT.Picking ,
              projectIds = new List<int> { codeInfo.id } ,
              includeLogo = true
            } );
            // The scanned project replaces the selection directly. This path does not call
            // saveChanges or clearCache.
            if ( ( projectInfo != null ) && ( projectInfo.projects != null ) && ( projectInfo.projects.Count > 0 ) ) SelectedProject = new Project( projectInfo.projects.First() );
            break;
          case objectT.WhTransport:
            // Transports are resolved only inside a selected project. The request is scoped to
            // that project.
            if ( !SelectedProject.Valid )
            {
              await _userDialogs.AlertAsync( rscMessages.PickPageModel_selectProjectFirst );
              break;
            }
            var transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>( BTSCommand.getTransportInfo , new BTSGetTransportInfo()
            {
              transportIds = new List<int> { codeInfo.id } ,
              includeItems = false ,
              tagNumber = "" ,
              projectId = SelectedProject.Id
            } );
            if ( ( transportInfo != null ) && ( transportInfo.transports != null ) && ( transportInfo.transports.Count > 0 ) )
            {
              // A transport from another project is ignored without any message.
              if ( transportInfo.transports.First().projectId == SelectedProject.Id )
              {
                var updatedTransport = new Transport( transportInfo.transports.First() );
                // A result other than OK means the server rejected the transport. Its message is
                // shown and the transport selection is cleared.
                if ( transportInfo.result > BTSResult.OK )
                {
                  await _userDialogs.AlertAsync( transportInfo.msg );
                  SelectedTransport = null;
                }
                else
                {
                  // A non-picking transport is rejected when the TransportPickingOnly preference
                  // is on.
                  if ( !updatedTransport.IsPicking && Preferences.Get( "TransportPickingOnly" , false , "pickingProfile" ) )
                  {
                    await _userDialogs.AlertAsync( rscMessages.transportNotPicking , true , rscMessages.Error );
                    SelectedTransport = null;
                  }
                  else SelectedTransport = updatedTransport;
                }
              }
            }
            break;
          case objectT.whLeasePackage:
            LeasePackage leasePackageFromCache = null;
            // When resolveCodeFromCache finds the code locally, it has already set the selections
            // and no server request is made.
            if ( !( await resolveCodeFromCache( code ) ) )
            {
              var leasePackageInfo = await _dwWcf.AppDataRequest2<BTSLeasePackageInfo>( BTSCommand.getLeasePackageInfo , new BTSGetLeasePackageInfo()
              {
                leasePackageIds = new List<int> { codeInfo.id } ,
                includeColli = false ,
                includeTransports = false ,
                projectId = SelectedProject.Id
              } );
              if ( leasePackageInfo != null )
              {
                // The server's invalid-transport message is shown, but the returned package is
                // still processed.
                if ( leasePackageInfo.invalidTransport != null ) await _userDialogs.AlertAsync( leasePackageInfo.invalidTransport );
                if ( ( leasePackageInfo.leasePackages != null ) && ( leasePackageInfo.leasePackages.Count > 0 ) )
                {
                  // The cached row with the same id is fetched first. It is used when the server
                  // copy is a black box or has a positive id.
                  leasePackageFromCache = await _pickingDb.conn.Table<LeasePackage>().FirstOrDefaultAsync( lp => lp.Id == leasePackageInfo.leasePackages.First().leasePackageId );
                  var newLeasePackage = new LeasePackage( leasePackageInfo.leasePackages.First() );
                  if ( !newLeasePackage.IsBlackBox )
                  {
                    // A package with a negative id is written to the local table together with its
                    // dependent tables, then re-read from the table before it is selected.
                    if ( newLeasePackage.Id < 0 )
                    {
                      var savedLeasePackage = newLeasePackage;
                      await _pickingDb.UpsertItem( savedLeasePackage ).ConfigureAwait( false );
                      await _pickingDbInstance.UpdateDependentTables( savedLeasePackage );
                      var leasePackage = await _pickingDb.conn.Table<LeasePackage>().FirstOrDefaultAsync( lp => lp.Id == savedLeasePackage.Id );
                      if ( leasePackage != null )
                        SelectedLeasePackage = leasePackage;
                    }
                    else
                      SelectedLeasePackage = leasePackageFromCache ?? newLeasePackage;
                  }
                  else
                  {
                    // Black-box packages are never taken from the server. The selection falls back
                    // to the cached row, which may be null and then becomes an empty package.
                    await _userDialogs.AlertAsync( rscMessages.BlackBoxPackage , true , rscMessages.Error , rscMessages.Close );
                    SelectedLeasePackage = leasePackageFromCache;
                  }
                  // The current collo is written to the local table whenever the server returned
                  // at least one package.
                  await _pickingDb.UpsertItem( SelectedCollo );
                }
                else
                  SelectedLeasePackage = leasePackageFromCache;
              }
            }
            break;
          case objectT.WhColli:
            // Same cache-first lookup as for lease packages. A local hit ends the processing here.
            if ( !( await resolveCodeFromCache( code ) ) )
            {
              var colloInfo = await _dwWcf.AppDataRequest<BTSColliInfo>( BTSCommand.getColliInfo , new BTSGetColliInfo()
              {
                colliIds = new List<int> { codeInfo.id } ,
                includeTransports = false ,
                projectId = SelectedProject.Id
              } );
              if ( colloInfo?.colli != null )
              {
                if ( colloInfo.invalidTransport != null ) await _userDialogs.AlertAsync( colloInfo.invalidTransport );
                if ( colloInfo.colli.Count > 0 )
                {
                  var newCollo = new Collo( colloInfo.colli.First() );
                  // A negative id follows the same store, update dependents and re-read path as a
                  // lease package.
                  if ( newCollo.Id < 0 )
                  {
                    var savedCollo = newCollo;
                    await _pickingDb.UpsertItem( savedCollo ).ConfigureAwait( false );
                    await _pickingDbInstance.UpdateDependentTables( savedCollo );
                    var collo = await _pickingDb.conn.Table<Collo>().FirstOrDefaultAsync( co => co.Id == savedCollo.Id );
                    if ( collo != null )
                      setSelectedCollo( collo );
                  }
                  else
                    setSelectedCollo( await _pickingDb.FindItemById<Collo>( newCollo.Id ) ?? newCollo );
                  await _pickingDb.UpsertItem( SelectedCollo );
                }
              }
            }
            break;
          default:
            await _userDialogs.AlertAsync( rscMessages.UnknownScan , true , rscMessages.Error );
            break;
        }
      }
      else await _userDialogs.AlertAsync( rscMessages.UnknownScan , true , rscMessages.Error );
      return false;
    }
    private async Task<bool> checkProjectSelected()
    {
      if ( SelectedProject.Valid ) return true;
      await _userDialogs.AlertAsync( rscMessages.PickPageModel_selectProjectFirst );
      return false;
    }
    private async Task<bool> checkPickRequestSelected()
    {
      if ( SelectedPickRequest.Valid ) return true;
      await _userDialogs.AlertAsync( rscMessages.PickPageModel_selectPickRequest );
      return false;
    }
    /// <summary>
    /// Searches lease packages by code first and then colli. A black-box package throws a
    /// warning-level DwException, which the caller shows as an alert. A package also selects its
    /// collo when that collo is cached. A collo looks up a package inside it only for the transport
    /// check below. Returns true when either was found.
    /// </summary>
    private async Task<bool> resolveCodeFromCache( string code )
    {
      Collo colloFromCache = null;
      var leasePackageFromCache = await _pickingDb.conn.Table<LeasePackage>().FirstOrDefaultAsync( lp => lp.Code == code );
      if ( leasePackageFromCache != null )
      {
        if ( leasePackageFromCache.IsBlackBox )
          throw new Database.DwException( rscMessages.BlackBoxPackage , Database.DwException.SeverityT.Warning , null , null );
        colloFromCache = await _pickingDb.FindItemById<Collo>( leasePackageFromCache.ColloId );
      }
      else
        colloFromCache = await _pickingDb.conn.Table<Collo>().FirstOrDefaultAsync( co => co.Code == code );
      if ( leasePackageFromCache != null )
      {
        SelectedLeasePackage = leasePackageFromCache;
        if ( colloFromCache != null ) SelectedCollo = colloFromCache;
      }
      else if ( colloFromCache != null )
      {
        SelectedCollo = colloFromCache;
        leasePackageFromCache = await _pickingDb.conn.Table<LeasePackage>().FirstOrDefaultAsync( lp => lp.ColloId == colloFromCache.Id );
      }
      // For example, a package with TransportId 40 while pick request 40 is selected makes the
      // pick request object the selected transport as well.
      if ( leasePackageFromCache != null && SelectedPickRequest.Valid && ( leasePackageFromCache.TransportId == SelectedPickRequest.Id ) )
        SelectedTransport = SelectedPickRequest;
      return ( colloFromCache != null ) || ( leasePackageFromCache != null );
    }
    /// <summary>
    /// Refuses to refresh while any change-log row exists: it shows an alert and returns false.
    /// Otherwise it loads the selected transports with materials and reloads both selection objects
    /// from the reply. It then refreshes materials, lease packages and colli. It always returns
    /// false.
    /// </summary>
    private async Task<bool> updateContent( bool showLoading = true )
    {
      if ( await _pickingDb.conn.Table<ChangeLog>().CountAsync() > 0 )
      {
        await _userDialogs.AlertAsync( rscMessages.PickPageModel_pendingChanges , true );
        return false;
      }
      try
      {
        if ( showLoading ) _userDialogs.ShowLoading( rscMessages.waitUpdateData );
        var showProductImages = Preferences.Get( "ShowProductImages" , true , "BELMEZA.scan" );
        // For pick request 40 and transport 41, UsedTransportIds is [40, 41]. Product logos are
        // requested as hashes only when images are enabled.
        var transportInfo = await _dwWcf.AppDataRequest<BTSTransportInfo>( BTSCommand.getTransportInfo , new BTSGetTransportInfo()
        {
          transportIds = UsedTransportIds ,
          includeItems = false ,
          includeMaterial = true ,
          includeProductLogo = showProductImages ? BTSIncludeLogo.Hash : BTSIncludeLogo.No
        } );
        if ( showLoading ) _userDialogs.ShowLoading( rscMessages.waitUpdateData );
        // A missing reply, an empty list or a first entry with id 0 is treated as an invalid
        // transport.
        if ( ( transportInfo?.transports?.FirstOrDefault()?.transportId ?? 0 ) != 0 )
        {
          var btsMaterials = transportInfo.transports.Where( tr => tr.material != null ).SelectMany( tr => tr.material ).toListNull();
          if ( ( btsMaterials != null ) && showProductImages )
          {
            // Started without await, so loading the logos does not hold up the table updates.
            _documentCache.LoadLogosAsync( btsMaterials
              .Select( m => new cItemLogoHash()
              {
                item = sIdOt.FromBTSItem( m.productLogoItem ) ,
                hash = m.productLogoHash
              } )
              .ToList() );
          }
          if ( SelectedTransport.Valid )
          {
            var transport = transportInfo.transports.FirstOrDefault( tr => tr.transportId == SelectedTransport.Id );
            if ( transport != null )
            {
              // Clearing the field lets the setter take the store-and-persist branch for the
              // refreshed transport.
              _selectedTransport = null;
              SelectedTransport = new Transport( transport );
            }
          }
          if ( SelectedPickRequest.Valid )
          {
            var pickRequest = transportInfo.transports.FirstOrDefault( tr => tr.transportId == SelectedPickRequest.Id );
            if ( pickRequest != null )
            {
              _selectedPickRequest = null;
              SelectedPickRequest = new PickRequest( pickRequest );
            }
          }
          await updatePickRequestDetails( btsMaterials , false );
        }
        else
        {
          if ( showLoading ) _userDialogs.HideLoading();
          await _userDialogs.AlertAsync( rscMessages.InvalidTransport );
        }
      }
      catch ( Exception ex )
      {
        _userDialogs.HideLoading();
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
      finally
      {
        if ( showLoading ) _userDialogs.HideLoading();
      }
      return false;
    }
    /// <summary>
    /// Materials of the transports come first, then the lease packages with their materials, then
    /// the colli. With resetModified false, locally modified materials keep their edits.
    /// </summary>
    private async Task updatePickRequestDetails( List<BTSMaterial> materials , bool resetModified = false )
    {
      await fillMaterial<TransportProduct>( materials , resetModified , btsM =>new TransportProduct( btsM ) );
      await _pickingDb.conn.Table<TransportProduct>().ToListAsync();
      await fillLeasePackages();
      await fillColli();
    }
    /// <summary>
    /// Merges the server's lease packages for the project and its used transports into the local
    /// table. Errors are shown as an alert and not thrown.
    /// </summary>
    public async Task fillLeasePackages()
    {
      try
      {
        var showProductImages = Preferences.Get( "ShowProductImages" , true , "BELMEZA.scan" );
        var leasePackageInfo = await _dwWcf.AppDataRequest<BTSLeasePackageInfo>( BTSCommand.getLeasePackageInfo , new BTSGetLeasePackageInfo()
        {
          projectId = SelectedProject.Id ,
          transportIds = UsedTransportIds ,
          includeColli = false ,
          includeMaterial = true ,
          includeTransports = false ,
          emptyPackagesIfNoTransportOnly = true ,
          includeProductLogo = showProductImages ? BTSIncludeLogo.Hash : BTSIncludeLogo.No
        } );
        var allRows = await _pickingDb.conn.Table<LeasePackage>().ToListAsync();
        if ( leasePackageInfo?.leasePackages != null )
        {
          var btsMaterials = leasePackageInfo.leasePackages.Where( lp => lp.material != null ).SelectMany( lp => lp.material ).toListNull();
          if ( ( btsMaterials != null ) && showProductImages )
          {
            _documentCache.LoadLogosAsync( btsMaterials
              .Select( m => new cItemLogoHash()
              {
                item = sIdOt.FromBTSItem( m.productLogoItem ) ,
                hash = m.productLogoHash
              } )
              .ToList() );
          }
          var newRows = new List<LeasePackage>();
          // Rows are matched by id. A matched row is refilled and moved out of allRows. For
          // example, local rows 1, 2 and 3 with server rows 2 and 4 give newRows [2, 4] and leave
          // [1, 3] in allRows.
          foreach ( var btsLeasePackage in leasePackageInfo.leasePackages )
          {
            var existingItem = allRows.FirstOrDefault( ti => ti.Id == btsLeasePackage.leasePackageId );
            if ( existingItem == null )
            {
              existingItem = new LeasePackage( btsLeasePackage );
              newRows.Add( existingItem );
            }
            else
            {
              existingItem.fill( btsLeasePackage );
              newRows.Add( existingItem );
              allRows.Remove( existingItem );
            }
          }
          // The refreshed and new rows are passed first, and the rows the server did not return
          // are passed second.
          await _pickingDb.SaveItems( newRows , allRows );
          await fillMaterial<PackageProduct>( btsMaterials , false , btsM =>new PackageProduct( btsM ) );
          await _pickingDb.conn.Table<PackageProduct>().ToListAsync();
        }
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    }
    /// <summary>
    /// Merges server materials into the local table for one material type. A null list leaves the
    /// table untouched.
    /// </summary>
    public async Task fillMaterial<TMaterial>( List<BTSMaterial> btsMaterials , bool resetModified , Func<BTSMaterial , TMaterial> create ) where TMaterial : Material , new()
    {
      var materialsFromCache = await _pickingDb.GetAllItems<TMaterial>();
      if ( btsMaterials != null )
      {
        var newItems = new List<TMaterial>();
        foreach ( var btsMaterial in btsMaterials )
        {
          var existingItem = materialsFromCache.FirstOrDefault( ti => ti.Id == btsMaterial.Id );
          if ( existingItem == null )
          {
            existingItem = create( btsMaterial );
            newItems.Add( existingItem );
          }
          else
          {
            // A locally modified item is refilled only when resetModified is set, which also
            // clears its flag. Otherwise it is left out of both lists passed to SaveItems.
            // Example: cached A (modified) and B, server A and C, no reset: the first list is [C],
            // the second is [B], and A is untouched.
            if ( resetModified || !existingItem.IsModified )
            {
              if ( resetModified ) existingItem.IsModified = false;
              existingItem.fill( btsMaterial );
              newItems.Add( existingItem );
            }
            materialsFromCache.Remove( existingItem );
          }
        }
        await _pickingDb.SaveItems( newItems , materialsFromCache );
      }
    }
    #region useables
    /// <summary>
    /// The pick request comes first, then the transport. The list is empty when neither is valid.
    /// </summary>
    private List<int> UsedTransportIds
    {
      get
      {
        var result = new List<int>();
        if ( SelectedPickRequest.Valid ) result.Add( SelectedPickRequest.Id );
        if ( SelectedTransport.Valid ) result.Add( SelectedTransport.Id );
        return result;
      }
    }
    /// <summary>
    /// Same merge as fillLeasePackages, applied to the colli of the project and its used
    /// transports.
    /// </summary>
    public async Task fillColli()
    {
      try
      {
        var colloInfo = await _dwWcf.AppDataRequest<BTSColliInfo>( BTSCommand.getColliInfo , new BTSGetColliInfo()
        {
          projectId = SelectedProject.Id ,
          transportIds = UsedTransportIds ,
          includeLeasePackages = false ,
        } );
        var allRows = await _pickingDb.conn.Table<Collo>().ToListAsync();
        if ( colloInfo?.colli != null )
        {
          var newRows = new List<Collo>();
          foreach ( var btsCollo in colloInfo.colli )
          {
            var existingItem = allRows.FirstOrDefault( ti => ti.Id == btsCollo.colliId );
            if ( existingItem == null )
            {
              existingItem = new Collo( btsCollo );
              newRows.Add( existingItem );
            }
            else
            {
              existingItem.fill( btsCollo );
              newRows.Add( existingItem );
              allRows.Remove( existingItem );
            }
          }
          await _pickingDb.SaveItems( newRows , allRows );
        }
      }
      catch ( Exception ex )
      {
        await _userDialogs.AlertAsync( ex.Message , rscMessages.Error );
      }
    }
    #endregion
    #region Upload
    /// <summary>
    /// Shared base of the parameters passed to child pages. The copy constructor sets the collo and
    /// lease package backing fields directly, so a copy raises no change events. A null source is
    /// filled from the current page model through the static instance.
    /// </summary>
    internal abstract class ModelParamBase
    {
      public enum InstanceT
      {
        Transport = 1 ,
        PickRequest = 2
      }
      /// <summary>
      /// Its signature matches saveChangesAndReload, which is what initModelParamBase assigns to
      /// it.
      /// </summary>
      internal delegate Task<cSaveChangesResult> dlgSaveChanges( int minCntChanges , int colloId , int leasePackageId );
      internal int ProjectId;
      internal int TransportId;
      public Color TransportMarkerBackColor
      {
        get
        {
          if ( TransportId != 0 )
          {
            // The marker uses the other kind's color: a PickRequest instance takes
            // BackColorTransport, and a Transport instance takes BackColorPickRequest. It is
            // transparent when TransportId is 0 or the resource is missing.
            if ( Application.Current.Resources.TryGetValue( Instance == ModelParamBase.InstanceT.PickRequest ? "BackColorTransport" : "BackColorPickRequest" , out var found ) && found is Color foundColor )
              return foundColor;
          }
          return Color.Transparent;
        }
      }
      internal virtual int PickRequestId { get; set; } = 0;
      private int _colloId = 0;
      internal int ColloId
      {
        get { return _colloId; }
        set
        {
          // Setting the same id again raises no event.
          if ( _colloId != value )
          {
            _colloId = value;
            ColloIdChanged?.Invoke( this , new EventArgs() );
          }
        }
      }
      private int _leasePackageId = 0;
      internal int LeasePackageId
      {
        get { return _leasePackageId; }
        set
        {
          if ( _leasePackageId != value )
          {
            _leasePackageId = value;
            LeasePackageIdChanged?.Invoke( this , new EventArgs() );
          }
        }
      }
      internal InstanceT Instance;
      internal dlgSaveChanges SaveChanges;
      internal bool autoUpload = false;
      /// <summary>
      /// Swapped in the same way as the marker color: a PickRequest instance shows the transport
      /// header.
      /// </summary>
      public string TransportMarkerText => Instance == ModelParamBase.InstanceT.PickRequest ? rscMessages.TransportPageHeader : rscMessages.PickRequestPageHeader;
      public event EventHandler ColloIdChanged;
      public event EventHandler LeasePackageIdChanged;
      internal ModelParamBase()
      {
      }
      internal ModelParamBase( ModelParamBase source )
      {
        if ( source == null )
          PickPageModel._pickPageModelInstance.initModelParamBase( this );
        else
        {
          ProjectId = source.ProjectId;
          TransportId = source.TransportId;
          PickRequestId = source.PickRequestId;
          _colloId = source._colloId;
          _leasePackageId = source._leasePackageId;
          Instance = source.Instance;
          SaveChanges = source.SaveChanges;
          autoUpload = source.autoUpload;
        }
      }
    }
    /// <summary>
    /// A new instance reports failure. New ids stay 0 when the upload created no collo or lease
    /// package.
    /// </summary>
    internal class cSaveChangesResult
    {
      internal bool success;
      internal int newColloId;
      internal string newColloCode;
      internal int newLeasePackageId;
      internal string newLeasePackageCode;
      internal Dictionary<int , int> colliTransIdList;
      internal Dictionary<int , int> leasePackageTransIdList;
      internal bool pickRequestNotPicking;
      internal bool transportNotPicking;
    }
    /// <summary>
    /// Uploads only once at least minCntChanges changes exist. For example, with a threshold of 3
    /// and 2 changes, it returns an unsuccessful result without sending anything. After a
    /// successful upload it reports non-picking targets, reloads the content and selects the rows
    /// the server created for negative ids.
    /// </summary>
    private async Task<cSaveChangesResult> saveChangesAndReload( int minCntChanges , int colloId , int leasePackageId )
    {
      if ( _pickingDb.cntChanges < minCntChanges ) return new cSaveChangesResult();
      var result = await saveChanges( true , colloId , leasePackageId );
      if ( result.success )
      {
        if ( result.pickRequestNotPicking || result.transportNotPicking )
        {
          var sb = new System.Text.StringBuilder();
          if ( result.pickRequestNotPicking )
          {
            sb.AppendLine( rscMessages.pickRequestNotPicking );
            SelectedPickRequest = null;
          }
          if ( result.transportNotPicking )
          {
            sb.AppendLine( rscMessages.transportNotPicking );
            SelectedTransport = null;
            // Set after the pick request check above, so it changes only what callers see in the
            // result, not the message.
            result.pickRequestNotPicking = true;
          }
          await _userDialogs.AlertAsync( sb.ToString() , true , rscMessages.Warning );
        }
        // false keeps updateContent from showing its own loading indicator.
        await updateContent( false );
        // A negative id marks a collo created locally. It is swapped for the server row with the
        // new id.
        if ( colloId < 0 )
          setSelectedCollo( await _pickingDb.FindItemById<Collo>( result.newColloId ) );
        if ( leasePackageId < 0 )
          setSelectedLeasePackage( await _pickingDb.FindItemById<LeasePackage>( result.newLeasePackageId ) );
      }
      return result;
    }
    /// <summary>
    /// With nothing pending it succeeds at once. Otherwise the user is asked, unless force is set.
    /// Cancel returns a failed result. Discard, once confirmed, drops local-only collo and package
    /// selections and clears the log. Upload sends the changes and clears the log up to the last
    /// uploaded entry. Any exception is reported to App Center Crashes and shown as an alert.
    /// </summary>
    private async ValueTask<cSaveChangesResult> saveChanges( bool force = false , int colloId = 0 , int leasePackageId = 0 )
    {
      var result = new cSaveChangesResult();
      BTSPicking btsChanges = null;
      try
      {
        var cntChanges = _pickingDb.cntChanges;
        if ( cntChanges > 0 )
        {
          var saveChanges = true;
          var maxId = 0;
          if ( force ) saveChanges = true;
          else
          {
            var answer = await _userDialogs.ActionSheetAsync( string.Format( rscMessages.SaveChangesToDW , cntChanges ) , true , rscMessages.Cancel , null , null , new string[] { rscMessages.PickPageModel_saveChangesOK , rscMessages.PickPageModel_saveChangesDismiss } );
            if ( answer == rscMessages.Cancel ) return result;
            if ( answer == rscMessages.PickPageModel_saveChangesDismiss )
            {
              // Declining the discard confirmation returns a failed result with the log intact.
              if ( !await confirmClearData( _userDialogs ) ) return result;
              saveChanges = false;
            }
          }
          if ( saveChanges )
          {
            try
            {
              _userDialogs.ShowLoading( rscMessages.PickPageModel_uploadData );
              // A colloId or leasePackageId of 0 means the current selection is used. Callers pass
              // a nonzero id to send another one.
              btsChanges = await _pickingDb.CreateBTSData( SelectedProject.Id , SelectedPickRequest.Id , SelectedTransport.Id , colloId == 0 ? SelectedCollo.Id : colloId , leasePackageId == 0 ? SelectedLeasePackage.Id : leasePackageId );
              if ( btsChanges == null )
              {
                _userDialogs.HideLoading();
                await _userDialogs.AlertAsync( rscMessages.NoPendingChanges , rscMessages.Warning );
              }
              else
              {
                // maxId becomes the id of the last change-log entry in the payload. When
                // CreateBTSData returns null, maxId stays 0 for ClearLog.
                maxId = btsChanges.changeLogs.Last().Id;
                // A rejected upload returns before ClearLog, so the pending changes are kept.
                if ( ! await uploadData( btsChanges , result ) ) return result;
              }
            }
            finally
            {
              _userDialogs.HideLoading();
            }
          }
          else
          {
            // Negative ids belong to objects that exist only locally. They are dropped together
            // with the discarded changes.
            if ( SelectedCollo.Id < 0 ) SelectedCollo = null;
            if ( SelectedLeasePackage.Id < 0 ) SelectedLeasePackage = null;
          }
          await _pickingDb.ClearLog( maxId );
          RaisePropertyChanged( nameof( CntChangesText ) );
        }
        else result.success = true;
      }
      catch ( Exception ex )
      {
        Crashes.TrackError( ex , new Dictionary<string , string>() { { "user" , _dwWcf.whoIs } , { "force" , force.ToString() } } , dw.ErrorAttachment( btsChanges ) );
        await _userDialogs.AlertAsync( ex.Message , true , rscMessages.Error , rscMessages.OK );
      }
      return result;
    }
    /// <summary>
    /// Returns false when the server result is not OK. On OK it copies new ids and codes only when
    /// they are positive, plus the id translation maps and the non-picking flags. A returned
    /// failedFile is reported to App Center Crashes, and the user may open it as a PDF.
    /// </summary>
    private async Task<bool> uploadData( BTSPicking btsChanges , cSaveChangesResult result )
    {
      BTSPickingResult uploadResult = null;
      uploadResult = await _dwWcf.AppDataRequest<BTSPickingResult>( BTSCommand.uploadPicking , btsChanges );
      if ( uploadResult.result == BTSResult.OK )
      {
        result.success = true;
        if ( uploadResult.NewColloId > 0 )
        {
          result.newColloId = uploadResult.NewColloId;
          result.newColloCode = uploadResult.NewColloCode;
        }
        if ( uploadResult.NewLeasePackageId > 0 )
        {
          result.newLeasePackageId = uploadResult.NewLeasePackageId;
          result.newLeasePackageCode = uploadResult.NewLeasePackageCode;
        }
        result.colliTransIdList = uploadResult.colliTransIdList;
        result.leasePackageTransIdList = uploadResult.leasePackageTransIdList;
        if ( uploadResult.transportNotPicking != TransportNotPicking.None )
        {
          result.pickRequestNotPicking = uploadResult.transportNotPicking.HasFlag( TransportNotPicking.PickRequest );
          result.transportNotPicking = uploadResult.transportNotPicking.HasFlag( TransportNotPicking.Transport );
        }
        if ( uploadResult.failedFile != null )
        {
          Crashes.TrackError( new Exception( $"upload result: failed" ) , new Dictionary<string , string>() { { "user" , _dwWcf.whoIs } } , dw.ErrorAttachment( btsChanges ) , dw.ErrorAttachment( uploadResult ) );
          if ( await _userDialogs.ConfirmAsync( rscMessages.uploadWithWarnings , true , rscMessages.Warning , rscMessages.showlog , rscMessages.OK ) )
            await _documentCache.downloadAndShowPdf( new sIdOt( SelectedProject.Id , objectT.Project ) , uploadResult.failedFile );
        }
      }
      else return false;
      return true;
    }
    /// <summary>
    /// Static, so other pages can use it. It resolves the database from the container, and with
    /// zero changes it returns true without asking.
    /// </summary>
    public static async Task<bool> confirmClearData( IDwUserDialogs userDialogs )
    {
      var cntChanges = FreshMvvm.FreshIOC.Container.Resolve<IPickingDb>().cntChanges;
      if ( cntChanges == 0 ) return true;
      return await userDialogs.ConfirmAsync(
        message: string.Format( rscMessages.PickPageModel_verifyDismissCnt , cntChanges ) , beep: true ,
        title: rscMessages.PickPageModel_verifyDismissTitle , okText: rscMessages.PickPageModel_saveChangesDismiss , cancelText: rscMessages.Cancel );
    }
    /// <summary>
    /// Returns false and changes nothing when the user declines to discard. Only valid selections
    /// are cleared, and the project is never touched. The cache is cleared in every other case.
    /// </summary>
    private async Task<bool> clearAll( bool resetSelection )
    {
      if ( await _pickingDb.hasChanges() )
      {
        if ( !await confirmClearData( _userDialogs ) ) return false;
        await _pickingDb.ClearLog( 0 );
      }
      if ( resetSelection )
      {
        if ( SelectedTransport.Valid ) SelectedTransport = null;
        if ( SelectedCollo.Valid ) SelectedCollo = null;
        if ( SelectedLeasePackage.Valid ) SelectedLeasePackage = null;
        if ( SelectedPickRequest.Valid ) SelectedPickRequest = null;
      }
      await clearCache();
      return true;
    }
    /// <summary>
    /// Empties the cached data tables. The change log is not touched here.
    /// </summary>
    private async Task clearCache()
    {
      await _pickingDb.DeleteItemsAll<LeasePackage>();
      await _pickingDb.DeleteItemsAll<Collo>();
      await _pickingDb.DeleteItemsAll<PackageProduct>();
      await _pickingDb.DeleteItemsAll<ColloType>();
      await _pickingDb.DeleteItemsAll<PackagingProduct>();
      await _pickingDb.DeleteItemsAll<TransportProduct>();
      RaisePropertyChanged( "CntChangesText" );
    }
    #endregion
  }
}
