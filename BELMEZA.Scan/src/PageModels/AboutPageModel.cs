/*
 * Shows the app version, build and device id on an about page. One command opens the vendor
 * website. The other shows an update alert and then opens the download in an external browser.
 */
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using Xamarin.Essentials;
using System;
using Xamarin.CommunityToolkit.ObjectModel;

namespace BELMEZA.Scan.PageModels
{
	public class AboutPageModel : FreshBasePageModel
	{
		private IDwUserDialogs _userDialogsInstance;

		public AboutPageModel()
		{
		}

		/// <summary>
		/// The constructor takes no services, so the dialog service is resolved from the container
		/// on first use and cached in the backing field.
		/// </summary>
		private IDwUserDialogs _userDialogs => _userDialogsInstance ?? (_userDialogsInstance = FreshIOC.Container.Resolve<IDwUserDialogs>());

		public string VersionText => string.Format(rscMessages.AboutVersion, AppInfo.VersionString, AppInfo.BuildString);

		/// <summary>
		/// The security service is resolved again on each read, not cached like the dialogs.
		/// </summary>
		public string DeviceID => string.Format(rscMessages.DeviceID, FreshIOC.Container.Resolve<IDwSecurity>().DeviceId);
		public IAsyncCommand OpenWebCommand => new AsyncCommand(async () =>
		{
			await Browser.OpenAsync("https://www.vendor.example");
		});
		public IAsyncCommand DownloadUpdate => new AsyncCommand(async () =>
		{
			await _userDialogs.AlertAsync(rscMessages.UpdateInfo, rscMessages.DownloadUpdate, null, null);
			// Runs only after the alert is dismissed, so the update info is read before the
			// browser leaves the app.
			await Browser.OpenAsync("https://downloads.vendor.example/downloads/scanner.apk", BrowserLaunchMode.External);
		});
	}
}
