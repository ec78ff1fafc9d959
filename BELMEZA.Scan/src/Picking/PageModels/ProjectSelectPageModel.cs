/*
 * Lets the user choose a project for picking, either from a list loaded from the server and
 * filtered by a pick-date range, or by scanning or typing a project code. Init must run first: it
 * creates the scanner handler, reads an optional default project id and restores the info flag and
 * the date range from preferences. Each time the view appears the list is reloaded, and only then
 * is the scanner enabled; a date change saves the range and queues another reload behind the
 * current one. Choosing a listed project or resolving a code pops this page model with that
 * Project as its result.
 */
using Acr.UserDialogs;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELMEZA.Scan.Picking.Models;
using System.Linq;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Windows.Input;
using BELMEZA.Scan.Picking.Pages;

namespace BELMEZA.Scan.Picking.PageModels
{

    public class ProjectSelectPageModel : FreshBasePageModel
    {
        private IDwUserDialogs _userDialogs;
        private IDwWcf _dwWcf;
        private ScannerHandler _scannerHandler;
        public DWObservableCollection<Project> Projects { get; private set; }
        private Project _selectedProject;
        /// <summary>
        /// Stays -1 when Init got no int; otherwise LoadProjects preselects the project with this
        /// Id.
        /// </summary>
        private int _defaultProjectId;
        private const string prefixProjectCache = "project_";
        public string EntryBarCodePlaceholder { get; set; } = rscMessages.scanProjectCodePlaceholder;
        private sDateRange _dtPickFilter = sDateRange.Empty;
        private bool _infoVisible = true;
        private string _projectCode;
        /// <summary>
        /// Last started or queued load; applyFilter chains onto it so loads never overlap, and it
        /// starts completed so a first chain runs at once.
        /// </summary>
        private Task _loadProjects = Task.CompletedTask;

        public ProjectSelectPageModel(IDwUserDialogs userDialogs, IDwWcf iDwWcf)
        {
            _userDialogs = userDialogs;
            _dwWcf = iDwWcf;
            Projects = new DWObservableCollection<Project>(false);
            // Any change to the list, including Clear and AddRange, refreshes the count text shown
            // through ProjectsLoadedText.
            Projects.CollectionChanged += (s, e) => RaisePropertyChanged("ProjectsLoadedText");
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            _scannerHandler = new ScannerHandler(ScannedDataCollected, this);
            EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;
            // A non-int initData, including null, leaves no preselection.
            _defaultProjectId = initData is int i ? i : -1;
            // Setting the field first makes the setter see no change, so it only raises the
            // notification and does not write the same preference back.
            InfoVisible = _infoVisible = Preferences.Get("InfoVisibleProjectSelect", true, "BELMEZA.scan");
            // Restores the pick-date range saved by applyFilter, or a default relative range
            // string when none is stored yet.
            _dtPickFilter.deSerializeRelativeRange(Preferences.Get("ProjectSelectFilterPickDate", "-7|31", "BELMEZA.scan"));
        }

        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            // Storing the task lets a date change made during this load queue behind it; the
            // scanner is enabled only after the list has loaded.
            await (_loadProjects = LoadProjects());
            _scannerHandler.enableScanner(true);
            base.ViewIsAppearing(sender, e);
            // The ?. covers the state before any load; after a load, a missing match is an empty
            // Project from the setter, which is only scrolled to if IsValid accepts it.
            if (SelectedProject?.IsValid() ?? false)
                ((ProjectSelectPage)CurrentPage).scrollTo(SelectedProject);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            _scannerHandler.enableScanner(false);
        }

        #region properties
        public bool InfoVisible
        {
            get => _infoVisible;
            set
            {
                // The preference is written only on an actual change, but the notification is
                // raised on every set.
                if (_infoVisible != value)
                    Preferences.Set("InfoVisibleProjectSelect", value, "BELMEZA.scan");
                _infoVisible = value;
                RaisePropertyChanged(nameof(InfoVisible));
            }
        }

        public string ScannerCode
        {
            get => _projectCode;
            set
            {
                _projectCode = value;
                RaisePropertyChanged("ScannerCode");
            }
        }

        public DateTime DtPickStartFilter
        {
            get => _dtPickFilter.dtStart;
            set
            {
                // Saving and reloading happen only when the incoming date differs from the current
                // start; whatever trySetDtStart keeps is then reported through the getter.
                if (_dtPickFilter.dtStart != value)
                {
                    _dtPickFilter.trySetDtStart(value);
                    RaisePropertyChanged(nameof(DtPickStartFilter));
                    applyFilter();
                }
            }
        }

        public DateTime DtPickEndFilter
        {
            get => _dtPickFilter.dtEnd;
            set
            {
                // Same as the start date: only a differing value saves the range and queues a
                // reload.
                if (_dtPickFilter.dtEnd != value)
                {
                    _dtPickFilter.trySetDtEnd(value);
                    RaisePropertyChanged(nameof(DtPickEndFilter));
                    applyFilter();
                }
            }
        }

        private void applyFilter()
        {
            // Saved in relative form so Init can restore the range on the next visit.
            Preferences.Set("ProjectSelectFilterPickDate", _dtPickFilter.serializeRelativeRange(), "BELMEZA.scan");
            // Reloads run on the main thread, each after the one before, so a quick second date
            // change cannot start an overlapping load that clears the same list.
            Device.BeginInvokeOnMainThread(() => _loadProjects = _loadProjects.ContinueWith(_ => LoadProjects(), TaskScheduler.FromCurrentSynchronizationContext()).Unwrap());
        }

        public Project SelectedProject
        {
            get => _selectedProject;
            set
            {
                // Null becomes a new empty Project so bindings and the IsValid check never see
                // null after a set; the notification is raised even when the same project is set
                // again.
                if (value == null)
                    _selectedProject = new Project();
                else if (value != _selectedProject)
                    _selectedProject = value;
                RaisePropertyChanged("SelectedProject");
            }
        }

        public string ProjectsLoadedText
        {
            // Formats the current list count into the resource text.
            get => string.Format(rscMessages.cntProjectsLoaded, Projects.Count);
        }
        #endregion


        #region commands
        public ICommand ToggleInfoCommand
        {
            get
            {
                // Each get builds a new command; the toggle goes through InfoVisible so the
                // preference is saved.
                return new Command(() =>
                {
                    InfoVisible = !_infoVisible;
                });
            }
        }

        public IAsyncCommand EntryCodeReturnCommand
        {
            get
            {
                // Empty input is ignored; otherwise a typed code is resolved exactly like a
                // scanned one.
                return new AsyncCommand(async () =>
                {
                    if (!string.IsNullOrEmpty(ScannerCode))
                        await evalCode(ScannerCode);
                });
            }
        }


        public IAsyncCommand<Project> ProjectSelectedCommand
        {
            get
            {
                // Pops this page and hands the chosen project back to the page model that pushed
                // it.
                return new AsyncCommand<Project>(async (project) =>
                {
                    await CoreMethods.PopPageModel(project);
                });
            }
        }

        public IAsyncCommand<Project> ProjectTappedCommand
        {
            get
            {
                // Behaves exactly like ProjectSelectedCommand, so either binding returns the
                // project to the caller.
                return new AsyncCommand<Project>(async (project) =>
                {
                    await CoreMethods.PopPageModel(project);
                });
            }
        }
        #endregion


        /// <summary>
        /// Callback from the ScannerHandler; being async void, it catches every exception itself,
        /// since none could reach a caller. The scanned text is shown in the entry before it is
        /// resolved.
        /// </summary>
        private async void ScannedDataCollected(Barcode barcode)
        {
            try
            {
                ScannerCode = barcode.Data;
                if(!string.IsNullOrEmpty(barcode.Data)) {
                    await evalCode(barcode.Data);
                }
            }
            catch (Exception e)
            {
                await _userDialogs.AlertAsync(e.Message, rscMessages.Error);
            }
        }

        /// <summary>
        /// barcode has been scanned
        /// </summary>
        private async Task<bool> evalCode(string code)
        {
            // Returning before the try means no loading indicator is shown or hidden for an empty
            // code.
            if (string.IsNullOrEmpty(code))
                return false;
            try
            {
                if (!string.IsNullOrEmpty(code))
                {
                    _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                    BTSProjectInfo projectInfo = await _dwWcf.AppDataRequest<BTSProjectInfo>(BTSCommand.getProjectInfo,
                        new BTSGetProjectInfo() { selectionType = BTSGetProjectInfo.BTSProjectSelectionT.Picking, projectCode = code, includeLogo = true });
                    // Returns true only when the server knows the code; the first returned project
                    // becomes the result, so a code matching two projects pops with the first of
                    // them.
                    if (projectInfo?.projects?.Count > 0)
                    {
                        await CoreMethods.PopPageModel(new Project(projectInfo.projects.First()));
                        return true;
                    }
                    else
                        await _userDialogs.AlertAsync(string.Format(rscMessages.TransportSelectPage_unknownProjectCode, code), rscMessages.Error);
                }
            }
            catch (Exception e)
            {
                await _userDialogs.AlertAsync(e.Message, rscMessages.Error);
            }
            finally
            {
                // Runs after a pop, an unknown code or an exception, so the loading indicator is
                // always removed.
                _userDialogs.HideLoading();
            }
            return false;
        }

        private async Task LoadProjects()
        {
            try
            {
                // Cleared before the request, so the list stays empty when the request fails or
                // returns no projects.
                Projects.Clear();
                _userDialogs.ShowLoading(rscMessages.BT_btCommunication);
                // Asks for at most 100 picking projects with outgoing transports within the
                // current pick-date range.
                BTSProjectInfo projectInfo = await _dwWcf.AppDataRequest<BTSProjectInfo>(BTSCommand.getProjectInfo,
                    new BTSGetProjectInfo()
                    {
                        selectionType = BTSGetProjectInfo.BTSProjectSelectionT.Picking,
                        outgoingTransportOnly = true,
                        includeLogo = true,
                        dtPickStart = _dtPickFilter.ToBTSDateRangeNullable(),
                        maxProjects = 100
                    });
                // Hidden here so the warning alert below is not covered by the loading indicator;
                // the call in finally covers the exception path.
                _userDialogs.HideLoading();
                if (projectInfo?.projects?.Count > 0)
                {
                    Projects.AddRange(from p in projectInfo.projects select new Project(p), false);
                    // A positive cntProjects is reported to the user in the too-many-projects
                    // warning with that number.
                    if (projectInfo.cntProjects > 0)
                        await _userDialogs.AlertAsync(string.Format(rscMessages.TooManyProjects, projectInfo.cntProjects), rscMessages.Warning);
                    // With no default id, or no project with that Id, null is passed and the
                    // setter stores an empty Project.
                    SelectedProject = _defaultProjectId != -1 ? Projects.FirstOrDefault(p => p.Id == _defaultProjectId) : null;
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
            // Raised even after a failure or an empty result, so bindings on Projects always
            // refresh.
            RaisePropertyChanged("Projects");
        }
    }
}
