/*
 * Starts the app's launcher activity. It initialises Xamarin.Essentials and Xamarin.Forms and
 * installs the beeping dialog implementation. It then registers the file, audio, media, security
 * and scanner services in the FreshMvvm container. Finally it initialises ZXing and the popup
 * plugin and loads the Forms App. The scanner is chosen from the device manufacturer, and
 * permission results, pausing and the back button are passed on to the plugins and the App.
 */
using System;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using BELMEZA.Scan.Droid;
using BELMEZA.Scan.Interfaces;
using Plugin.Permissions;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms.Android;

namespace BELMEZA.Scan.Droid
{
	[Activity(Label = "BELMEZA.Scan", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		IScanner _scanner;
		public static IAudio Audio;
		public static IMediaService MediaService;
		App _app;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(savedInstanceState);

			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
			// set native dialogs
			UserDialogs.Instance = new DwUserDialogs(() => this);
      FreshMvvm.FreshIOC.Container.Register<IFileAccessHelper, FileAccessHelper>();
      // Audio and MediaService are also kept in static fields, so code outside the container, such
      // as DwUserDialogs, can reach them.
      Audio = new AudioService();
			FreshMvvm.FreshIOC.Container.Register<IAudio>(Audio);
      MediaService = new MediaService();
      FreshMvvm.FreshIOC.Container.Register<IMediaService>(MediaService);
      FreshMvvm.FreshIOC.Container.Register<IDwSecurity, Dependencies.DwSecurity>();

      // set the scanner
			string manufacturer = DeviceInfo.Manufacturer;
			// A manufacturer name containing Zebra, in any letter case, gets the Zebra scanner;
			// every other device scans with the camera.
			if (manufacturer.Contains("Zebra", StringComparison.OrdinalIgnoreCase))
			{
				_scanner = new Zebra.Zebra();
			}
			else
			{
				// default device scanner
				_scanner = new CameraScanner();
			}
			FreshMvvm.FreshIOC.Container.Register<IScanner>(_scanner);

			ZXing.Net.Mobile.Forms.Android.Platform.Init();
			Popup.Init(activity());
			// The App is kept so that OnPause can close its connections.
			LoadApplication(_app = new App());
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Each permission result goes to both permission plugins before it reaches the base
			// class.
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

    protected override void OnResume()
    {
      base.OnResume();
		}

    protected override void OnPause()
    {
      // The scanner is disabled before the base pause, and the App's connections are closed after
      // it.
      _scanner.Disable();
      base.OnPause();
      _app.closeConnections();
    }

    public override void OnBackPressed()
		{
			// popup support: an open popup gets the back button event, otherwise the page exits
			Popup.SendBackPressed(base.OnBackPressed);
		}

		// convenience for "this"
		private Activity activity()
    {
			return this;
    }
	}
}
