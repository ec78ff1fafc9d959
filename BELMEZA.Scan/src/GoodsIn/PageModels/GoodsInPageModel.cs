/*
 * Runs a goods-in screen where the user picks a project and, optionally, a transport and a
 * purchase document, then scans or types codes. Each selection is stored as a recent item in the
 * goods-in database and restored from there, checked against the server, when the view first
 * appears. Pending local changes are uploaded by saveChanges, which runs before most selection
 * changes, on an explicit upload, and through a delegate that ModelParamBase hands to child pages.
 * Child pages report their choice back through ReverseInit. A static reference to the last
 * constructed instance lets ModelParamBase copy the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using FreshMvvm;
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Picking.Models;
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.LoadControl.Models;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.GoodsIn.Models;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Database;
using BELMEZA.Scan.Database.Models;
using Microsoft.AppCenter.Crashes;

namespace BELMEZA.Scan.GoodsIn.PageModels
{
	public partial class GoodsInPageModel : FreshBasePageModel
	{
		/// <summary>
		/// Each service is resolved from FreshIOC on first access and then kept in its backing
		/// field, so it is resolved at most once per instance.
		/// </summary>
		private IDwUserDialogs _userDialogsInstance = null;
		private IDwUserDialogs _userDialogs => _userDialogsInstance ?? (_userDialogsInstance = FreshIOC.Container.Resolve<IDwUserDialogs>());

		private IDwWcf _dwWcfInstance = null;
		private IDwWcf _dwWcf => _dwWcfInstance ?? (_dwWcfInstance = FreshIOC.Container.Resolve<IDwWcf>());

		private IDocumentCache _documentCacheInstance = null;
		private IDocumentCache _documentCache => _documentCacheInstance ?? (_documentCacheInstance = FreshIOC.Container.Resolve<IDocumentCache>());

		private IGoodsInDb _goodsInDbInstance = null;
		private IGoodsInDb _goodsInDb => _goodsInDbInstance ?? (_goodsInDbInstance = FreshIOC.Container.Resolve<IGoodsInDb>());

		private IMediaService _mediaServiceInstance = null;
		private IMediaService _mediaService => _mediaServiceInstance ?? (_mediaServiceInstance = FreshIOC.Container.Resolve<IMediaService>());

		private ScannerHandler _scannerHandler;
		private bool _infoVisible = true;
		private string _projectName;
		private string _scannerCode;

		private Transport _selectedTransport;
		private PurchaseDocument _selectedPurchaseDocument;

		private bool _viewAppeared;

		/// <summary>
		/// Read once, when the instance is created, from the "goodsInProfile" preference store,
		/// with false as the default. It reaches child pages only through initModelParamBase.
		/// </summary>
		private readonly bool autoUpload = Preferences.Get("AutoUpload", false, "goodsInProfile");

		/// <summary>
		/// Set by every constructor call, so it always refers to the most recently created page
		/// model. ModelParamBase(null) reads the selection from it.
		/// </summary>
		internal static GoodsInPageModel _goodsInPageModelInstance;

		public string EntryBarCodePlaceholder { get; set; } = rscMessages.scanProjectCodePlaceholder;

		public GoodsInPageModel()
		{
			_goodsInPageModelInstance = this;
		}

		/// <summary>
		/// The scanner handler calls ScannedDataCollected for each scan. Setting both selections to
		/// null swaps in empty placeholders, so later reads of Valid and Id do not meet null. On
		/// the first Init the backing fields are still null, so no recent item is cleared and
		/// restoreSelections can still find them.
		/// </summary>
		public override void Init(object initData)
		{
			base.Init(initData);
			_scannerHandler = new ScannerHandler(ScannedDataCollected, this);
			EntryBarCodePlaceholder = _scannerHandler.EntryBarCodePlaceholder;

			SelectedTransport = null;
			SelectedPurchaseDocument = null;
		}

		/// <summary>
		/// Branches on the type of data returned by a child page. Each branch that changes a
		/// selection first calls saveChanges(false). If the user cancels there, the method returns
		/// and the selection stays as it was. Any other value, including null, counts as leaving
		/// without a choice: a valid project is then saved and cleared.
		/// </summary>
		public override async void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);
			try
			{
				if (returnedData is Project selectedProject)
				{
					// Choosing the same project again keeps the transport and purchase document. A
					// different project resets both because they belong to the old one.
					if (selectedProject.Id != SelectedProject.Id)
					{
						if (!(await saveChanges(false).ConfigureAwait(false)).success) return;
						SelectedTransport = null;
						SelectedPurchaseDocument = null;
					}
					SelectedProject = selectedProject;
				}
				else if (returnedData is TransportSelectGoodsInPageModel.ModelParam transportSelectModelParam)
				{
					if (transportSelectModelParam.selectedTransport.Id != SelectedTransport.Id)
					{
						if (!(await saveChanges(false).ConfigureAwait(false)).success) return;
						// A transport from another project is ignored, but its changes have
						// already been saved at this point.
						if (transportSelectModelParam.selectedTransport.ProjectId == SelectedProject.Id)
							SelectedTransport = transportSelectModelParam.selectedTransport;
					}
				}
				else if (returnedData is PurchaseDocumentSelectPageModel.ModelParam purchaseDocumentSelectModelParam)
				{
					PurchaseDocument selectedPurchaseDocument = purchaseDocumentSelectModelParam.selectedPurchaseDocument;
					if (selectedPurchaseDocument.Id != SelectedPurchaseDocument.Id)
					{
						if (!(await saveChanges(false).ConfigureAwait(false)).success) return;
						if (selectedPurchaseDocument.ProjectId != SelectedProject.Id)
						{
							// selectProjectById shows its own alerts. A false result means the
							// document's project could not be loaded, so both project and document
							// end up empty.
							if (!await selectProjectById(selectedPurchaseDocument.ProjectId))
							{
								SelectedProject = null;
								selectedPurchaseDocument = null;
							}
							SelectedTransport = null;	// reset transport if it may not match order
						}
						SelectedPurchaseDocument = selectedPurchaseDocument;
					}
				}
				else
				{
					if (SelectedProject.Valid)
					{
						if (!(await saveChanges(false).ConfigureAwait(false)).success) return;
						SelectedProject = null;
					}
				}
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
		}

		/// <summary>
		/// Credentials and the scan profile are fetched on every appearance. Selections are
		/// restored only on the first one, guarded by _viewAppeared. Errors are shown, and
		/// base.ViewIsAppearing still runs afterwards.
		/// </summary>
		protected async override void ViewIsAppearing(object sender, EventArgs e)
		{
			try
			{
				await _dwWcf.getCredentials(this);
				await _dwWcf.setScanProfile();

				if (!_viewAppeared)
				{
					_viewAppeared = true;

					// The field is assigned before the property, so the setter sees no change,
					// writes nothing back to preferences, and still raises the visibility
					// notifications.
					InfoVisible = _infoVisible = Preferences.Get("InfoVisibleGoodsIn", true, "goodsInProfile");
					await restoreSelections(false);
				}
				((Pages.GoodsInPage)CurrentPage).hideMmiShowChangeLog();
				_scannerHandler.enableScanner(true);
				// Re-raised on each appearance so the label shows the count currently stored in
				// the database.
				RaisePropertyChanged(nameof(CntChangesText));
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
			base.ViewIsAppearing(sender, e);
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			base.ViewIsDisappearing(sender, e);
			// Scans are not processed while this page is hidden.
			_scannerHandler.enableScanner(false);
		}

		/// <summary>
		/// A missing selection becomes id 0. The saveChangesAndReload delegate lets child pages
		/// trigger an upload on this page model.
		/// </summary>
		private void initModelParamBase(ModelParamBase modelParamBase)
		{
			modelParamBase.ProjectId = SelectedProject?.Id ?? 0;
			modelParamBase.TransportId = SelectedTransport?.Id ?? 0;
			modelParamBase.PurchaseDocumentId = SelectedPurchaseDocument?.Id ?? 0;
			modelParamBase.SaveChanges = saveChangesAndReload;
			modelParamBase.autoUpload = autoUpload;
		}

		/// <summary>
		/// The getter never returns null; an empty Project stands for "none". Setting null clears
		/// the recent item and stores a new empty Project. A value different from the current one
		/// is stored as the recent item. Notifications are raised in every case, which is why
		/// callers set the field to null to force a refresh.
		/// </summary>
		private Project _selectedProject = new Project();
		public Project SelectedProject
		{
			get => _selectedProject ?? (_selectedProject = new Project());
			set
			{
				if (value == null)
				{
					if (_selectedProject != null)
						_goodsInDb.ClearRecentItem(ItemTypeT.Project);
					_selectedProject = new Project();
				}
				else if (value != _selectedProject)
				{
					_selectedProject = value;
					_goodsInDb.SetRecentItem(ItemTypeT.Project, _selectedProject);
				}
				RaisePropertyChanged();
				InfoVisible = _infoVisible;
			}
		}

		public string ScannerCode
		{
			get => _scannerCode;
			set
			{
				_scannerCode = value;
				RaisePropertyChanged();
			}
		}


		/// <summary>
		/// Follows the same rules as SelectedProject. The getter can return null only before Init
		/// has run, and InfoTransportVisible is re-raised because it depends on Valid.
		/// </summary>
		public Transport SelectedTransport
		{
			get => _selectedTransport;
			set
			{
				if (value == null)
				{
					if (_selectedTransport != null)
						_goodsInDb.ClearRecentItem(ItemTypeT.Transport);
					_selectedTransport = new Transport();
				}
				else if (value != _selectedTransport)
				{
					_selectedTransport = value;
					_goodsInDb.SetRecentItem(ItemTypeT.Transport, _selectedTransport);
				}
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(InfoTransportVisible));
			}
		}

		/// <summary>
		/// Follows the same rules as SelectedTransport. It also re-raises the visibility and header
		/// properties that depend on it.
		/// </summary>
		public PurchaseDocument SelectedPurchaseDocument
		{
			get => _selectedPurchaseDocument;
			set
			{
				if (value == null)
				{
					if (_selectedPurchaseDocument != null)
						_goodsInDb.ClearRecentItem(ItemTypeT.PurchaseDocument);
					_selectedPurchaseDocument = new PurchaseDocument();
				}
				else if (value != _selectedPurchaseDocument)
				{
					_selectedPurchaseDocument = value;
					_goodsInDb.SetRecentItem(ItemTypeT.PurchaseDocument, _selectedPurchaseDocument);
				}
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(InfoPurchaseDocumentVisible));
				RaisePropertyChanged(nameof(PurchaseDocumentHeader));
			}
		}

		/// <summary>
		/// The preference is written only when the value actually changes. All three visibility
		/// notifications are raised on every set.
		/// </summary>
		public bool InfoVisible
		{
			get => _infoVisible;
			set
			{
				if (_infoVisible != value)
					Preferences.Set("InfoVisibleGoodsIn", value, "goodsInProfile");
				_infoVisible = value;
				RaisePropertyChanged("InfoVisible");
				RaisePropertyChanged(nameof(InfoTransportVisible));
				RaisePropertyChanged(nameof(InfoPurchaseDocumentVisible));
			}
		}

		/// <summary>
		/// Shows the document's order type name once a valid document is selected, and a fixed
		/// label otherwise.
		/// </summary>
		public string PurchaseDocumentHeader => SelectedPurchaseDocument.Valid ? SelectedPurchaseDocument.OrderTypeName : rscMessages.GoodsInPage_lblPurchaseDocumentName;

		public bool InfoTransportVisible => InfoVisible && SelectedTransport.Valid;

		public bool InfoPurchaseDocumentVisible => InfoVisible && SelectedPurchaseDocument.Valid;

		public string ProjectName
		{
			get => _projectName;
			set
			{
				_projectName = value;
				RaisePropertyChanged("ProjectName");
			}
		}

		/// <summary>
		/// Returns an empty string until the database service has been resolved, so reading the
		/// label does not itself resolve it.
		/// </summary>
		public string CntChangesText => _goodsInDbInstance == null ? "" : string.Format(rscMessages.PickPageModel_cntChanges, _goodsInDb.cntChanges);

		/// <summary>
		/// Each read of a command property builds a new AsyncCommand, so the single-execution guard
		/// applies only to that one instance. The current project id is passed so the selection
		/// page knows the current choice.
		/// </summary>
		public IAsyncCommand SelectProjectCommand => new AsyncCommand(async () =>
		{
			await CoreMethods.PushPageModel<ProjectSelectGoodsInPageModel>(SelectedProject.Id, false, true);
		}, allowsMultipleExecutions: false);

		/// <summary>
		/// clearAll(true) discards pending changes after confirmation, without uploading them, and
		/// resets transport and document. Only if that succeeds is the project cleared.
		/// </summary>
		public IAsyncCommand RemoveProjectCommand => new AsyncCommand(async () =>
		{
			if (await clearAll(true))
			{
				if (SelectedProject.Valid)
					SelectedProject = null;
			}
		}, allowsMultipleExecutions: false);

		public IAsyncCommand SelectTransportCommand => new AsyncCommand(async () =>
		{
			if (!await checkProjectSelected())
				return;

			await base.CoreMethods.PushPageModel<TransportSelectGoodsInPageModel>(new TransportSelectGoodsInPageModel.ModelParam(null));
		}, allowsMultipleExecutions: false);

		/// <summary>
		/// Pending changes are offered for upload before the transport is cleared. Removing the
		/// purchase document below does not do this.
		/// </summary>
		public IAsyncCommand RemoveTransportCommand => new AsyncCommand(async () =>
		{
			try
			{
				if (!(await saveChanges(false).ConfigureAwait(false)).success) return;
				SelectedTransport = null;
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
		}, allowsMultipleExecutions: false);

		public IAsyncCommand SelectPurchaseDocumentCommand => new AsyncCommand(selectPurchaseDocument, allowsMultipleExecutions: false);

		public IAsyncCommand RemovePurchaseDocumentCommand => new AsyncCommand(async () =>
		{
			try
			{
				SelectedPurchaseDocument = null;
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
		}, allowsMultipleExecutions: false);

		/// <summary>
		/// A typed code followed by Enter is evaluated by the same evalCode path as a scanned one.
		/// </summary>
		public IAsyncCommand EntryCodeReturnCommand => new AsyncCommand(async () =>
		{
			if (!string.IsNullOrEmpty(ScannerCode))
				await evalCode(ScannerCode);
		}, allowsMultipleExecutions: false);

		public ICommand ToggleInfoCommand => new Command(() =>
		{
			InfoVisible = !_infoVisible;
		});

		/// <summary>
		/// The page header text doubles as the prompt when no transport is selected.
		/// </summary>
		public IAsyncCommand LoadTransportDocuments => new AsyncCommand(async () =>
		{
			try
			{
				if (!SelectedTransport.Valid)
				{
					await _userDialogs.AlertAsync(rscMessages.TransportSelectPageHeader);
					return;
				}
				await _documentCache.ShowDocumentList(new sIdOt(SelectedTransport.Id, objectT.WhTransport), SelectedTransport.Code);
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
		}, allowsMultipleExecutions: false);

		public IAsyncCommand LoadPurchaseLinks => new AsyncCommand(async () =>
		{
			try
			{
				if (!SelectedPurchaseDocument.Valid)
				{
					await _userDialogs.AlertAsync(rscMessages.PurchaseDocumentSelectPageHeader);
					return;
				}
				await _documentCache.ShowDocumentList(new sIdOt(SelectedPurchaseDocument.Id, objectT.purchaseMaster), SelectedPurchaseDocument.Code);
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
		}, allowsMultipleExecutions: false);

		public IAsyncCommand ShowChangeLog => new AsyncCommand(async () =>
		{
		}, allowsMultipleExecutions: false);

		/// <summary>
		/// Uploads without asking. Only on success are the selections reloaded from the database
		/// and the server.
		/// </summary>
		public IAsyncCommand UploadCommand => new AsyncCommand(async () =>
		{
			try
			{
				cSaveChangesResult result = await saveChanges(true).ConfigureAwait(false);
				if (result.success)
					await restoreSelections(false, result);
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
		}, allowsMultipleExecutions: false);

		public IAsyncCommand RemoveAllCommand => new AsyncCommand(async () =>
		{
			await clearAll(true);
		}, allowsMultipleExecutions: false);

		/// <summary>
		/// clearAll(false) keeps the selections but drops pending changes and cached packages.
		/// restoreSelections(true) then drops any transport or document the server cannot confirm,
		/// instead of keeping the stored copy.
		/// </summary>
		public IAsyncCommand RequeryCommand => new AsyncCommand(async () =>
		{
			if (await clearAll(false))
				await restoreSelections(true);
		}, allowsMultipleExecutions: false);

		public IAsyncCommand StartBlackBoxPageCommand => new AsyncCommand(async () =>
		{
			// This command alone allows several executions at once.
			await base.CoreMethods.PushPageModel<CreateBlackBoxPageModel>(new CreateBlackBoxPageModel.ModelParam(null), false, true);
		}, allowsMultipleExecutions: true);

		/// <summary>
		/// As an async void callback, its exceptions cannot reach the scanner handler, so they are
		/// caught and shown here.
		/// </summary>
		private async void ScannedDataCollected(Barcode barcode)
		{
			try
			{
				ScannerCode = barcode.Data;
				if (!string.IsNullOrEmpty(barcode.Data))
					await evalCode(barcode.Data);
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
		}

		/// <summary>
		/// Restores project, transport and document in that order. requestFailed carries through
		/// the steps: once a server call throws, later steps skip their requests and fall back to
		/// the stored copy. Example: the project request throws, restoreProject returns true, and
		/// restoreTransport then keeps the stored transport when databaseOnly is false or clears it
		/// when true. The finally block also hides the spinner after the early return for an
		/// invalid project.
		/// </summary>
		private async Task restoreSelections(bool databaseOnly, cSaveChangesResult uploadResult = null)
		{
			try
			{
				_userDialogs.ShowLoading(rscMessages.BT_btCommunication);
				bool requestFailed = await restoreProject(false);

				if (!SelectedProject.Valid)
				{
					SelectedTransport = null;
					SelectedPurchaseDocument = null;
					return;
				}

				requestFailed |= await restoreTransport(requestFailed, databaseOnly);

				requestFailed |= await restorePurchaseDocument(requestFailed, databaseOnly);
			}
			finally
			{
				_userDialogs.HideLoading();
			}
		}

		/// <summary>
		/// Does nothing and returns false when no recent project is stored. A server list with
		/// entries replaces the project with fresh data. An empty list warns and clears it. A null
		/// response or list keeps the stored copy. An exception keeps the stored copy and returns
		/// true so later steps skip the server.
		/// </summary>
		private async Task<bool> restoreProject(bool requestFailed)
		{
			Project recentProject = await _goodsInDb.GetRecentItem<Project>(ItemTypeT.Project);
			if (recentProject != null)
			{
				try
				{
					BTSProjectInfo projectInfo = requestFailed ? null : await _dwWcf.AppDataRequest<BTSProjectInfo>(BTSCommand.getProjectInfo, new BTSGetProjectInfo()
					{
						selectionType = BTSGetProjectInfo.BTSProjectSelectionT.GoodsIn,
						projectIds = new List<int>() { recentProject.Id },
						includeLogo = true
					});
					if (projectInfo?.projects != null)
					{
						if (projectInfo.projects.Count > 0)
						{
							_selectedProject = null; // force raise property changed in following setter call
							SelectedProject = new Project(projectInfo.projects.First());
						}
						else
						{
							await _userDialogs.AlertAsync(string.Format(rscMessages.PickPageModel_restoreSelection_projectMissing, recentProject.Code, recentProject.Name), true, rscMessages.Warning);
							SelectedProject = null;
						}
					}
					else
						SelectedProject = recentProject;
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
		/// Same outcomes as restoreProject, except that a null response or an exception keeps the
		/// stored transport only when databaseOnly is false.
		/// </summary>
		private async Task<bool> restoreTransport(bool requestFailed, bool databaseOnly)
		{
			Transport recentTransport = await _goodsInDb.GetRecentItem<Transport>(ItemTypeT.Transport);
			if (recentTransport != null)
			{
				try
				{
					BTSTransportInfo transportInfo = requestFailed ? null : await _dwWcf.AppDataRequest<BTSTransportInfo>(BTSCommand.getTransportInfo, new BTSGetTransportInfo()
					{
						transportIds = new List<int>() { recentTransport.Id },
						includeItems = false,
					});
					if (transportInfo?.transports != null)
					{
						if (transportInfo.transports.Count > 0)
						{
							Transport updatedTransport = new Transport(transportInfo.transports.First());

							// The picking check runs only when there are no pending changes.
							// Declining clears the transport. Accepting shows the same message
							// again as an alert.
							if (updatedTransport.IsPicking && _goodsInDb.cntChanges == 0)
							{
								if (!await _userDialogs.ConfirmAsync(rscMessages.transportPicking, true, rscMessages.Warning))
									updatedTransport = null;
								else
									await _userDialogs.AlertAsync(rscMessages.transportPicking, true, rscMessages.Warning);
							}

							if (updatedTransport == null)
								SelectedTransport = null;
							else
							{
								_selectedTransport = null; // force raise property changed in following setter call
								SelectedTransport = updatedTransport;
							}
						}
						else
						{
							await _userDialogs.AlertAsync(string.Format(rscMessages.PickPageModel_restoreSelection_transportMissing, recentTransport.Code, recentTransport.TransportName), true, rscMessages.Warning);
							SelectedTransport = null;
						}
					}
					else
						SelectedTransport = databaseOnly ? null : recentTransport;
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
		/// Same pattern as restoreTransport. The refreshed document is built from the first
		/// returned document plus the returned supplier list.
		/// </summary>
		private async Task<bool> restorePurchaseDocument(bool requestFailed, bool databaseOnly)
		{
			PurchaseDocument recentPurchaseDocument = await _goodsInDb.GetRecentItem<PurchaseDocument>(ItemTypeT.PurchaseDocument);
			if (recentPurchaseDocument != null)
			{
				try
				{
					BTSOrderInfo orderInfo = requestFailed ? null : await _dwWcf.AppDataRequest<BTSOrderInfo>(BTSCommand.getOrderInfo, new BTSGetOrderInfo()
					{
						orderMasterIds = new List<int>() { recentPurchaseDocument.Id },
						getDocuments = true,
						getSuppliers = false,
					});
					if (orderInfo?.documents != null)
					{
						if (orderInfo.documents.Count > 0)
						{
							PurchaseDocument updatedPurchaseDocument = new PurchaseDocument(orderInfo.documents.First(), orderInfo.suppliers);
							if (updatedPurchaseDocument == null)
								SelectedPurchaseDocument = null;
							else
							{
								_selectedPurchaseDocument = null; // force raise property changed in following setter call
								SelectedPurchaseDocument = updatedPurchaseDocument;
							}
						}
						else
						{
							await _userDialogs.AlertAsync(string.Format(rscMessages.GoodsInModel_restoreSelection_purchaseDocumentMissing, recentPurchaseDocument.Code, recentPurchaseDocument.OrderName, recentPurchaseDocument.SupplierCompanyName), true, rscMessages.Warning);
							SelectedPurchaseDocument = null;
						}
					}
					else
						SelectedPurchaseDocument = databaseOnly ? null : recentPurchaseDocument;
				}
				catch
				{
					SelectedPurchaseDocument = databaseOnly ? null : recentPurchaseDocument;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true only when the server returns at least one project. An empty or missing
		/// list, a DwException (shown with its own title) or any other exception all return false.
		/// The spinner is hidden in every case.
		/// </summary>
		private async Task<bool> selectProjectById(int projectId)
		{
			try
			{
				_userDialogs.ShowLoading(rscMessages.waitUpdateData);
				BTSProjectInfo projectInfo = await _dwWcf.AppDataRequest<BTSProjectInfo>(BTSCommand.getProjectInfo, new BTSGetProjectInfo()
				{
					selectionType = BTSGetProjectInfo.BTSProjectSelectionT.GoodsIn,
					projectIds = new List<int>() { projectId },
					includeLogo = true
				});
				if (projectInfo?.projects?.Count > 0)
				{
					_selectedProject = null; // force raise property changed in following setter call
					SelectedProject = new Project(projectInfo.projects.First());
					return true;
				}

				await _userDialogs.AlertAsync(rscMessages.ProjectMissing, true, rscMessages.Warning);
			}
			catch (DwException exception)
			{
				await _userDialogs.AlertAsync(exception.Message, true, exception.Title);
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
			finally
			{
				_userDialogs.HideLoading();
			}
			return false;
		}

		/// <summary>
		/// Asks the server for the project's suppliers without documents. With more than one
		/// supplier, the user can narrow the list by name. The spinner is hidden before the action
		/// sheet so it does not stay up while the user chooses.
		/// </summary>
		private async Task selectPurchaseDocument()
		{
			if (!await checkProjectSelected())
				return;
			PurchaseDocumentSelectPageModel.ModelParam modelParam = new PurchaseDocumentSelectPageModel.ModelParam(null);

			try
			{
				_userDialogs.ShowLoading(rscMessages.BT_btCommunication);
				BTSOrderInfo orderInfo = await _dwWcf.AppDataRequest<BTSOrderInfo>(BTSCommand.getOrderInfo, new BTSGetOrderInfo()
				{
					projectId = SelectedProject.Id,
					getDocuments = false,
					getSuppliers = true,
				});
				_userDialogs.HideLoading();
				if (orderInfo?.suppliers?.Count > 1)
				{
					string selectedString = await _userDialogs.ActionSheetAsync(rscMessages.SelectPurchaseDocument, rscMessages.AllSuppliers, null, null, orderInfo.suppliers.Select(supp => supp.name).ToArray());
					// The cancel button reads "all suppliers", so choosing it leaves
					// SupplierCompanyId unset. Suppliers are matched by name, so the first
					// supplier with a duplicate name wins.
					if (selectedString != rscMessages.AllSuppliers)
					{
						BTSSupplier supplier = orderInfo.suppliers.FirstOrDefault(supp => supp.name == selectedString);
						if (supplier != null)
							modelParam.SupplierCompanyId = supplier.companyId;
					}
				}

				await base.CoreMethods.PushPageModel<PurchaseDocumentSelectPageModel>(modelParam);
			}
			catch (Exception exception)
			{
				await _userDialogs.AlertAsync(exception.Message, rscMessages.Error);
			}
			finally
			{
				_userDialogs.HideLoading();
			}
		}

		/// <summary>
		/// Shared guard for commands that need a project. It alerts the user and returns false when
		/// none is selected.
		/// </summary>
		private async Task<bool> checkProjectSelected()
		{
			if (SelectedProject.Valid)
				return true;
			await _userDialogs.AlertAsync(rscMessages.PickPageModel_selectProjectFirst);
			return false;
		}

		/// <summary>
		/// success is false by default, so a freshly created result means "not saved, do not
		/// continue". leasePackageTransIdList maps a lease package id to the pair that uploadLogos
		/// reads as (bbpNr, bbpTransId).
		/// </summary>
		internal class cSaveChangesResult
		{
			internal bool success;
			internal Dictionary<int, (int, int)> leasePackageTransIdList;
			internal bool transportPicking;
		}

		/// <summary>
		/// Returns an unsuccessful result without uploading while fewer than minCntChanges are
		/// pending. Example: minCntChanges 5 with 3 pending sends nothing. Otherwise it uploads
		/// without asking and, if the server reports picking, clears the transport unless the user
		/// confirms.
		/// </summary>
		private async Task<cSaveChangesResult> saveChangesAndReload(int minCntChanges)
		{
			if (_goodsInDb.cntChanges < minCntChanges)
				return new cSaveChangesResult();
			cSaveChangesResult result = await saveChanges(true); // automatic upload
			if (result.success && result.transportPicking)
			{
				if (!await _userDialogs.ConfirmAsync(rscMessages.transportPicking, true, rscMessages.Warning))
					SelectedTransport = null;
			}
			return result;
		}

		/// <summary>
		/// With no pending changes, the result is success and nothing is sent. When not forced, the
		/// user picks Cancel (unsuccessful result), Dismiss (confirm, then clear the log without
		/// uploading), or OK (upload). Exceptions are reported to App Center with the payload
		/// attached and shown. The result is returned as it stood when the exception was thrown.
		/// </summary>
		private async ValueTask<cSaveChangesResult> saveChanges(bool force = false)
		{
			cSaveChangesResult result = new cSaveChangesResult();
			BTSGoodsIn btsChanges = null;
			try
			{
				int cntChanges = _goodsInDb.cntChanges;
				if (cntChanges > 0)
				{
					bool saveChanges = true;
					int maxId = 0;
					if (force)
					{
						saveChanges = true;
					}
					else
					{
						string answer = await _userDialogs.ActionSheetAsync(string.Format(rscMessages.SaveChangesToDW, cntChanges), true, rscMessages.Cancel, null, null, new[] { rscMessages.GoodsInPageModel_saveChangesOK, rscMessages.GoodsInPageModel_saveChangesDismiss });
						if (answer == rscMessages.Cancel)
							return result;
						else if (answer == rscMessages.GoodsInPageModel_saveChangesDismiss)
						{
							if (!await confirmClearData(_userDialogs))
								return result;
							// Discarding skips the upload and maxId stays 0, so ClearLog(0) below
							// removes the whole log; the caller may then go on.
							saveChanges = false;
							result.success = true;
						}
					}
					if (saveChanges)
					{
						try
						{
							_userDialogs.ShowLoading(rscMessages.PickPageModel_uploadData);
							// A null payload triggers a warning. maxId then stays 0, so
							// ClearLog(0) below still runs.
							btsChanges = await _goodsInDb.CreateBTSData(SelectedProject.Id, SelectedTransport.Id);
							if (btsChanges == null)
							{
								_userDialogs.HideLoading();
								await _userDialogs.AlertAsync(rscMessages.NoPendingChanges, rscMessages.Warning);
							}
							else
							{
								// The id of the last change log entry in the payload is what
								// ClearLog receives after a successful upload. Last() throws on an
								// empty list, and the outer catch handles that.
								maxId = btsChanges.changeLogs.Last().Id;

								// A rejected upload returns before ClearLog, so the pending
								// changes stay in the database for a later attempt.
								if (!await uploadData(btsChanges, result))
									return result;

								await uploadLogos(result);
							}
						}
						finally
						{
							_userDialogs.HideLoading();
						}
					}

					await _goodsInDb.ClearLog(maxId);

					RaisePropertyChanged("CntChangesText");
				}
				else
					result.success = true;
			}
			catch (Exception exception)
			{
				Crashes.TrackError(exception, new Dictionary<string, string> { { "user", _dwWcf.whoIs }, { "force", force.ToString() } }, dw.ErrorAttachment(btsChanges));
				await _userDialogs.AlertAsync(exception.Message, true, rscMessages.Error, rscMessages.OK);
			}
			return result;
		}

		/// <summary>
		/// Only BTSResult.OK counts as success, and only then are the lease package map and picking
		/// flag copied. A non-null failedFile means the upload was accepted with warnings: it is
		/// reported to App Center, and the user may open that file as a PDF under the current
		/// project.
		/// </summary>
		private async Task<bool> uploadData(BTSGoodsIn btsChanges, cSaveChangesResult result)
		{
			BTSGoodsInResult uploadResult = await _dwWcf.AppDataRequest<BTSGoodsInResult>(BTSCommand.uploadGoodsIn, btsChanges);
			if (uploadResult.result == BTSResult.OK)
			{
				result.success = true;
				result.leasePackageTransIdList = uploadResult.leasePackageTransIdList;
				result.transportPicking = uploadResult.transportPicking;

				if (uploadResult.failedFile != null)
				{
					Crashes.TrackError(new Exception("upload result: failed"), new Dictionary<string, string> { { "user", _dwWcf.whoIs } }, dw.ErrorAttachment(btsChanges), dw.ErrorAttachment(uploadResult));
					if (await _userDialogs.ConfirmAsync(rscMessages.uploadWithWarnings, true, rscMessages.Warning, rscMessages.showlog, rscMessages.OK))
						await _documentCache.downloadAndShowPdf(new sIdOt(SelectedProject.Id, objectT.Project), uploadResult.failedFile);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns at once when there are no lease packages. For each package, it takes the change
		/// row with a logo path and the highest ChangeLogId, and uploads the file only if it
		/// exists. The compression preference is read on the first such file, with
		/// Tristate.DontCare as the "not yet read" marker, and reused for the rest. A stored size
		/// with zero width or height turns compression off.
		/// </summary>
		private async Task uploadLogos(cSaveChangesResult result)
		{
			if ((result.leasePackageTransIdList?.Count ?? 0) == 0)
				return;

			Tristate compress = Tristate.DontCare;
			BTSSize imageSize = new BTSSize(0, 0);
			foreach (KeyValuePair<int, (int bbpNr, int bbpTransId)> kvp in result.leasePackageTransIdList)
			{
				ChangeBlackBoxPackage changeBlackBoxPackage = await _goodsInDb.conn.Table<ChangeBlackBoxPackage>()
					.Where(cbbp => cbbp.LeasePackageId == kvp.Key)
					.Where(cbbp => cbbp.LogoPath != null)
					.OrderByDescending(cbbp => cbbp.ChangeLogId)
					.FirstOrDefaultAsync();

				if ((changeBlackBoxPackage != null) && System.IO.File.Exists(changeBlackBoxPackage.LogoPath))
				{
					if (compress == Tristate.DontCare)
					{
						compress = Preferences.Get("CompressImageBeforeUpload", true, "goodsInProfile").Tristate();
						if (compress == Tristate.Yes)
						{
							imageSize = new BTSSize(Preferences.Get("ImageSize", "", "goodsInProfile"));
							if ((imageSize.width == 0) || (imageSize.height == 0))
								compress = Tristate.No;
						}
					}
					if (compress == Tristate.Yes)
						await _mediaService.ResizeImageAsync(changeBlackBoxPackage.LogoPath, imageSize.width, imageSize.height);
					// The logo is attached to the object identified by bbpTransId, not by the
					// lease package id used as the key.
					await _dwWcf.uploadLogoFile(changeBlackBoxPackage.LogoPath, new sIdOt(kvp.Value.bbpTransId, objectT.whBlackBoxDetail));
				}
			}
		}


		/// <summary>
		/// Static, and resolves the database itself so it can be used without an instance. It
		/// returns true without asking when no changes are pending. Otherwise it shows the count
		/// and returns the user's confirmation.
		/// </summary>
		public static async Task<bool> confirmClearData(IDwUserDialogs userDialogs)
		{
			int dataChangeCount = FreshIOC.Container.Resolve<IGoodsInDb>().cntChanges;

			if (dataChangeCount == 0)
				return true;
			return (await userDialogs.ConfirmAsync(string.Format(rscMessages.PickPageModel_verifyDismissCnt, dataChangeCount), true, rscMessages.PickPageModel_verifyDismissTitle, rscMessages.GoodsInPageModel_saveChangesDismiss, rscMessages.Cancel));
		}

		/// <summary>
		/// Asks only when the database reports changes. Declining returns false with nothing
		/// cleared. resetSelection clears transport and document but never the project. Cached
		/// packages are deleted in both cases.
		/// </summary>
		private async Task<bool> clearAll(bool resetSelection)
		{
			if (await _goodsInDb.hasChanges())
			{
				if (!await confirmClearData(_userDialogs))
					return false;
				await _goodsInDb.ClearLog(0);
			}

			if (resetSelection)
			{
				if (SelectedTransport.Valid)
					SelectedTransport = null;
				if (SelectedPurchaseDocument.Valid)
					SelectedPurchaseDocument = null;
			}
			await clearCache();

			return true;
		}

		private async Task clearCache()
		{
			// Deletes every cached BlackBoxPackage row and refreshes the change count label.
			await _goodsInDb.DeleteItemsAll<BlackBoxPackage>();
			RaisePropertyChanged("CntChangesText");
		}


		/// <summary>
		/// Base for the parameters passed to child pages. It carries the selected ids, the save
		/// delegate and the autoUpload flag.
		/// </summary>
		internal abstract class ModelParamBase
		{
			internal int ProjectId;
			internal int TransportId;
			internal int PurchaseDocumentId;

			internal dlgSaveChanges SaveChanges;
			internal bool autoUpload;

			internal delegate Task<cSaveChangesResult> dlgSaveChanges(int minCntChanges); // min counter for saveChanges request

			/// <summary>
			/// Members start at 1, so an InstanceT left at its default of 0 matches no member.
			/// initModelParamBase does not set Instance.
			/// </summary>
			public enum InstanceT { Transport = 1, PickRequest };
			internal InstanceT Instance;

			internal ModelParamBase()
			{ }

			/// <summary>
			/// A null source copies the current selection from the static page model instance.
			/// Otherwise every field is copied from source, including the delegate, so chained
			/// child pages all upload through the same page model.
			/// </summary>
			internal ModelParamBase(ModelParamBase source)
			{
				if (source == null)
					_goodsInPageModelInstance.initModelParamBase(this);
				else
				{
					ProjectId = source.ProjectId;
					TransportId = source.TransportId;
					PurchaseDocumentId = source.PurchaseDocumentId;
					Instance = source.Instance;
					SaveChanges = source.SaveChanges;
					autoUpload = source.autoUpload;
				}
			}
		}
	}
}
