/*
 * Sets up the application shell: it starts crash reporting, registers service implementations in
 * the FreshMvvm container, and then builds a side-menu layout. The work-area pages in that menu
 * depend on stored licence flags and user switches. The welcome, preferences and about pages are
 * always added. When the app goes to sleep, it resolves the Bluetooth and WCF services from the
 * container and closes their connections.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FreshMvvm;

using BELMEZA.Scan.PageModels;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.DwWcf;
using Acr.UserDialogs;
using Plugin.Permissions;
using BELMEZA.Scan.Interfaces;
using Xamarin.Essentials;
using BELMEZA.Scan.Common;
using BELMEZA.Scan.Picking;
using BELMEZA.Scan.Picking.PageModels;
using BELMEZA.Scan.GoodsIn;
using BELMEZA.Scan.GoodsIn.PageModels;
using BELMEZA.Scan.LoadControl.PageModels;

namespace BELMEZA.Scan
{
	public partial class	App : Application
	{
		public	App ()
		{
			InitializeComponent();

			AppCenter.Start("android=<APPCENTER_APP_SECRET>", typeof(Crashes));
			// Registration comes before the menu is built because AddPage resolves each page model
			// through FreshIOC, so constructor dependencies on these interfaces must already be
			// registered.
			SetupIOC();

			setupMasterDetail();
		}

		private	void	setupSinglePage()
		{
			// Builds a plain navigation stack rooted at the welcome page, with no side menu.
			FreshNavigationContainer navigationContainer = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<WelcomePageModel>());
			MainPage = navigationContainer;
		}

		private	void	setupMasterDetail()
		{
			FreshMasterDetailNavigationContainer	masterPage = new FreshMasterDetailNavigationContainer();
			// A work area gets a menu page only when its licence flag is set and the user's switch
			// for it is on. The switches default to on, and all settings live in the
			// "BELMEZA.scan" store.
			activeFeaturesT							activeFeatures = (activeFeaturesT)Preferences.Get("ActiveFeatures", (int)activeFeaturesT.All, "BELMEZA.scan");
			bool									bUseGoodsIn = activeFeatures.HasFlag(activeFeaturesT.GoodsIn) && Preferences.Get("UseGoodsInPage", true, "BELMEZA.scan");
			bool									bUseCommission = activeFeatures.HasFlag(activeFeaturesT.Picking) && Preferences.Get("UseCommissionPage", true, "BELMEZA.scan");
			bool									bUseTransport = activeFeatures.HasFlag(activeFeaturesT.LoadControl) && Preferences.Get("UseTransportPage", true, "BELMEZA.scan");
			bool									bUseQualityControl = activeFeatures.HasFlag(activeFeaturesT.QualityControl) && Preferences.Get("UseQualityControlPage", true, "BELMEZA.scan");

			// Menu entries appear in AddPage order: welcome, then each enabled work area, then
			// preferences and about.
			masterPage.AddPage<WelcomePageModel>(rscMessages.welcomePageHeader, null);
			if	(bUseGoodsIn)
			{
				masterPage.AddPage<GoodsInPageModel>(rscMessages.GoodsInPageHeader, null);
			}
			if	(bUseCommission)
			{
				masterPage.AddPage<PickPageModel>(rscMessages.PickPageHeader, null);
			}
			if	(bUseTransport)
			{
				masterPage.AddPage<TransportPageModel>(rscMessages.loadControlPageHeader, null);
			}
			if (bUseQualityControl)
			{
				masterPage.AddPage<QualityControlPageModel>(rscMessages.qsPageHeader, null);
			}
			masterPage.AddPage<PreferencesPageModel>(rscMessages.preferencesPageHeader, null);
			masterPage.AddPage<AboutPageModel>(rscMessages.infoPageHeader, null);

			// Init runs only after all AddPage calls so the menu is built from the complete page
			// list.
			masterPage.Init(rscMessages.mainMenuHeader, null);

			MainPage = masterPage;
		}

		private	void	SetupIOC()
		{
			// Some services are registered as ready-made platform instances; the others are
			// interface-to-class mappings that the container constructs.
			FreshIOC.Container.Register<IDwUserDialogs>((IDwUserDialogs)UserDialogs.Instance);
			FreshIOC.Container.Register<Plugin.Permissions.Abstractions.IPermissions>(Plugin.Permissions.CrossPermissions.Current);
			FreshIOC.Container.Register<ITransportDb, TransportDb>();
			FreshIOC.Container.Register<IPickingDb, PickingDb>();
			FreshIOC.Container.Register<IGoodsInDb, GoodsInDb>();
			FreshIOC.Container.Register<IBt, cBt>();
			FreshIOC.Container.Register<IDwWcf, cDwWcf>();
			FreshIOC.Container.Register<IDocumentCache, Services.DocumentCache>();
		}

		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		/// <summary>
		/// Going to the background drops the Bluetooth and WCF connections, and OnResume does not
		/// reopen them.
		/// </summary>
		protected override void OnSleep ()
		{
			// Handle when your app sleeps
			closeConnections();
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}

		public	void	closeConnections()
		{
			// Services are resolved from the container on each call instead of being kept in
			// fields, and a null result is skipped.
			IBt	iBt = FreshIOC.Container.Resolve<IBt>();

			if	(iBt != null)
				iBt.closeConnection();

			FreshIOC.Container.Resolve<IDwWcf>()?.closeConnection();
		}
	}
}
