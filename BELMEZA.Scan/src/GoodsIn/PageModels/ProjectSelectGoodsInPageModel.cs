/*
 * Shows the projects fetched from the server for goods-in and returns the one the user picks to
 * the page model that opened this one. The user can tap a list entry, or type or scan a project
 * code, which is looked up on the server. Init reads an optional default project id and the saved
 * info-panel and runtime-filter settings from the goodsInProfile preferences. Each appearance
 * reloads the list, enables the scanner and scrolls to the preselected project. Changing the
 * runtime filter saves it, and once the view has appeared it also chains a reload onto
 * _loadProjects.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.DwWcf;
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

  public class ProjectSelectGoodsInPageModel : FreshBasePageModel
  {
    IDwUserDialogs _userDialogs;
    IDwWcf         _dwWcf;
    bool           _viewAppeared = false;
    /// <summary>
    /// Tail of the chain of filter-triggered reloads. It starts completed, so the first
    /// continuation runs at once and each later reload waits for the one before.
    /// </summary>
    Task           _loadProjects = Task.CompletedTask;

    ScannerHandler _scannerHandler;
    bool            _applyRuntimeFilter = false;
    public DWObservableCollection<Project> Projects { get; private set; }
    sDateRange _dtProjectRuntime            = sDateRange.Empty;
    Project     _selectedProject;
    /// <summary>
    /// Id of the project to preselect after loading. -1 is kept when Init gets anything but an
    /// Int32.
    /// </summary>
    int         _defaultProjectId           = -1;

    bool      _infoVisible = true;

    public String EntryBarCodePlaceholder { get; set; } = rscMessages.scanProjectCodePlaceholder;

    String     _projectCode = null;

    public ProjectSelectGoodsInPageModel(IDwUserDialogs   userDialogs,
                                         IDwWcf           iDwWcf)
    {
      _userDialogs = userDialogs;
      _dwWcf = iDwWcf;
      Projects = new DWObservableCollection<Project>();

      // ProjectsLoadedText is computed from Projects.Count, so every clear or add on the
      // collection raises its change notification for the bound label.
      Projects.CollectionChanged += (s, e) => RaisePropertyChanged("ProjectsLoadedText");
    }

    public override void Init(object initData)
    {
      base.Init(initData);

      _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
      EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

      // Any initData that is not a boxed Int32, null included, leaves the default id at -1.
      _defaultProjectId = (initData is Int32 value) ? value : -1;

      // The field is set before the property, so the setter sees no change and does not write the
      // value it just read back to preferences, yet it still raises InfoVisible for the view.
      InfoVisible = _infoVisible = Preferences.Get("InfoVisibleProjectSelect", true, "goodsInProfile");

      _dtProjectRuntime.deSerializeRelativeRange(Preferences.Get("ProjectSelectRuntimeDate", "-7|31", "goodsInProfile"));
      // Here the equal field makes the setter skip everything: no notification, no save and no
      // applyFilter call, so Init never starts a reload.
      ApplyRuntimeFilter = _applyRuntimeFilter = Preferences.Get("ApplyRuntimeFilter", false, "goodsInProfile");
   }

    protected override async void ViewIsAppearing(object sender, EventArgs e)
    {
      await LoadProjects();                                           // load projects for scanner codes and projects list
      _scannerHandler.enableScanner(true);
      base.ViewIsAppearing(sender, e);
      // Scrolling comes after the awaited load, so the selected item is already in the list. A
      // null or invalid selection skips it.
      if (SelectedProject?.IsValid() == true)
        (CurrentPage as GoodsIn.Pages.ProjectSelectGoodsInPage).scrollTo(SelectedProject);
      _viewAppeared = true;
    }

    protected override void ViewIsDisappearing(object sender, EventArgs e)
    {
      base.ViewIsDisappearing(sender, e);
      // Turning the scanner off keeps scans made while another page is on top from reaching this
      // page model.
      _scannerHandler.enableScanner(false);
    }

    public Boolean InfoVisible
    {
      get { return _infoVisible; }
      set
      {
        // Only a real change is written to preferences, but PropertyChanged is raised even when
        // the value is unchanged.
        if (_infoVisible != value)
          Preferences.Set("InfoVisibleProjectSelect", value, "goodsInProfile");
        _infoVisible = value;
        RaisePropertyChanged("InfoVisible");
      }
    }

    public String ScannerCode
    {
      get { return _projectCode; }

      set
      {
        _projectCode = value;
        RaisePropertyChanged("ScannerCode");
      }
    }

    public Boolean ApplyRuntimeFilter
    {
      get { return _applyRuntimeFilter; }
      set
      {
        // An equal value returns early, so rebinding the same switch state neither saves nor
        // reloads.
        if (_applyRuntimeFilter != value)
        {
          _applyRuntimeFilter = value;
          RaisePropertyChanged("ApplyRuntimeFilter");
          applyFilter();
        }
      }
    }

    public DateTime DtRuntimeStartFilter
    {
      get { return _dtProjectRuntime.dtStart; }
      set
      {
        // Setting the current start date does nothing. Otherwise trySetDtStart receives the value,
        // and the notification and applyFilter run whatever trySetDtStart did with it.
        if (_dtProjectRuntime.dtStart != value)
        {
          _dtProjectRuntime.trySetDtStart(value);
          RaisePropertyChanged("DtRuntimeStartFilter");
          applyFilter();
        }
      }
    }

    public DateTime DtRuntimeEndFilter
    {
      get { return _dtProjectRuntime.dtEnd; }
      set
      {
        if (_dtProjectRuntime.dtEnd != value)
        {
          _dtProjectRuntime.trySetDtEnd(value);
          RaisePropertyChanged("DtRuntimeEndFilter");
          applyFilter();
        }
      }
    }

    /// <summary>
    /// Saves the current filter state and reloads the list. Before the view first appears no reload
    /// runs here, because ViewIsAppearing loads the list itself. Reloads run on the main thread,
    /// each after the one before, so two loads never clear and fill the list at once.
    /// </summary>
    void applyFilter()
    {
      Preferences.Set("ProjectSelectRuntimeDate", _dtProjectRuntime.serializeRelativeRange(), "goodsInProfile");
      Preferences.Set("ApplyRuntimeFilter", _applyRuntimeFilter, "goodsInProfile");
      if (_viewAppeared)
        Device.BeginInvokeOnMainThread(() => _loadProjects = _loadProjects.ContinueWith(_ => LoadProjects(), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());
    }

    public Project SelectedProject
    {
      get { return _selectedProject; }

      set
      {
        // Null is replaced by an empty Project, so the getter returns null only before the first
        // assignment. The notification is raised even when the same instance is set again.
        if (value == null)
          _selectedProject = new Project();
        else if (!Object.ReferenceEquals(value, _selectedProject))
        {
          _selectedProject = value;
        }
        RaisePropertyChanged("SelectedProject");
      }
    }

    public String ProjectsLoadedText => String.Format(rscMessages.cntProjectsLoaded, Projects.Count);

    public ICommand ToggleInfoCommand
    {
      get
      {
        // Each read of the property builds a new Command. It flips the panel through the
        // InfoVisible setter, which also persists the choice.
        return new Command(() =>
        {
          InfoVisible = !_infoVisible;
        });
      }
    }


    public IAsyncCommand EntryCodeReturnCommand
    {
      // A null or empty typed code is ignored. Otherwise it goes through the same server lookup as
      // a scanned code.
      get { return new AsyncCommand(async () => { if (!String.IsNullOrEmpty(ScannerCode)) await evalCode(ScannerCode); }); }
    }

    public IAsyncCommand<Project> ProjectSelectedCommand
    {
      // Hands the project back to the previous page model through FreshMvvm's PopPageModel.
      // ProjectTappedCommand below does the same.
      get { return new AsyncCommand<Project>(async (Project project) => await CoreMethods.PopPageModel(project)); }
    }

    public IAsyncCommand<Project> ProjectTappedCommand
    {
      get { return new AsyncCommand<Project>(async (Project project) => await CoreMethods.PopPageModel(project)); }
    }



    /// <summary>
    /// This callback is async void, so the catch turns any exception from evalCode into an alert
    /// instead of letting it escape. The scanned text is also shown in the entry field.
    /// </summary>
    async void ScannedDataCollected(Barcode barcode)
    {
      try
      {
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
    /// search project by code at order code and
    /// back table to list if project.
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    async Task<Boolean> evalCode(String code)
    {
      if (String.IsNullOrEmpty(code))
        return false;

      try
      {
        if (!String.IsNullOrEmpty(code))
        {
          _userDialogs.ShowLoading(rscMessages.BT_btCommunication);

          // The server is asked for the project with this code under the goods-in selection type;
          // the loaded list is not consulted. An unknown code returns no projects and leads to the
          // alert below with the code inserted.
          BTSProjectInfo projectInfo = await _dwWcf.AppDataRequest<BTSProjectInfo>(BTSCommand.getProjectInfo, new BTSGetProjectInfo
          {
            selectionType = BTSGetProjectInfo.BTSProjectSelectionT.GoodsIn,
            projectCode = code,
            includeLogo = true
          });

          if (projectInfo?.projects?.Count > 0)
          {
            // The first returned project is wrapped and popped back to the caller, and only this
            // path returns true.
            await CoreMethods.PopPageModel(new Project(projectInfo.projects.First()));
            return true;
          }
          else
            await _userDialogs.AlertAsync(String.Format(rscMessages.TransportSelectPage_unknownProjectCode, code), rscMessages.Error);
        }
      }
      catch (Exception ex)
      {
        await _userDialogs.AlertAsync(ex.Message, rscMessages.Error);
      }
      finally
      {
        // Runs on every path out of the try, including the return true above, so the loading
        // indicator is always hidden after a lookup.
        _userDialogs.HideLoading();
      }
      return false;
    }


    /// <summary>
    /// Alle Projekte vom Server holen.
    /// </summary>
    /// <returns></returns>
    async Task LoadProjects()
    {
      try
      {
        // alle bereits vorhandenen Projekte löschen
        Projects.Clear();
        // The list is emptied before the request, so it stays empty if the request fails or
        // returns no projects.
        _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
        // With the filter off the request carries no runtime range. With it on, the saved range is
        // converted and sent.
        BTSProjectInfo projectInfo = await _dwWcf.AppDataRequest<BTSProjectInfo>(BTSCommand.getProjectInfo, new BTSGetProjectInfo
        {
          includeLogo = true,
          dtProjectRuntime = _applyRuntimeFilter ? _dtProjectRuntime.ToBTSDateRangeNullable() : null
        });
        // Hidden as soon as the reply arrives, before the list is filled. The finally block covers
        // a request that throws.
        _userDialogs.HideLoading();
        if (projectInfo?.projects?.Count > 0)
        {
          var projects = projectInfo.projects.Select(p => new Project(p));
          Projects.AddRange(projects, false);

          Project project = Projects.FirstOrDefault(p => p.Id == _defaultProjectId);
          // Re-selects the default project after every load. If it is missing or not valid, null
          // is passed and the setter stores an empty Project.
          SelectedProject = (project?.IsValid() == true) ? project : null;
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
    }
  }
}
