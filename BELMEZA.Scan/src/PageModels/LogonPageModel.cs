/*
 * Backs a logon popup. Each time the view appears, it fills in the stored user name and the
 * decrypted stored password from preferences. PopupClosedTask reports the outcome: OK completes it
 * with true after a successful connection test, Cancel completes it with false, and both close the
 * popup. A new TaskCompletionSource is made on every appearance, so the task must be read after
 * the view has appeared.
 */
using BELMEZA.Scan.DwWcf;
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using FreshMvvm.Popups;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELMEZA.Scan.PageModels
{
	public class LogonPageModel : FreshBasePageModel
	{
		IDwUserDialogs _userDialogs;
		IDwWcf _dwWcf;
		string _wcfUserName;
		string _wcfPassword;
		TaskCompletionSource<bool> taskCompletionSource;

		public Task<bool> PopupClosedTask
		{
			get { return taskCompletionSource.Task; }
		}

		public LogonPageModel(IDwUserDialogs userDialogs, IDwWcf iDwWcf)
		{
			_userDialogs = userDialogs;
			_dwWcf = iDwWcf;
		}

		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			// Each appearance of the popup gets its own result task.
			taskCompletionSource = new TaskCompletionSource<bool>();
			// Sets the field and then the property, so the setter raises the change and the bound
			// entries are refilled.
			WcfUserName = _wcfUserName = Preferences.Get("WcfUserName", null, "BELMEZA.scan");
			WcfPassword = _wcfPassword = _dwWcf.decrypt(Preferences.Get("WcfPassword", null, "BELMEZA.scan"));
        }

        public string WcfUserName
		{
			get { return _wcfUserName; }
			set
			{
				_wcfUserName = value;
				RaisePropertyChanged(nameof(WcfUserName));
			}
		}

		public string WcfPassword
		{
			get { return _wcfPassword; }
			set
			{
				_wcfPassword = value;
				RaisePropertyChanged(nameof(WcfPassword));
			}
		}

		public IAsyncCommand OKCommand
		{
			get
			{
				return new AsyncCommand(async () =>
				{
					try
					{
						// A null password is sent as an empty string. A false result keeps the
						// popup open with no message; only an exception shows an alert.
						if (await _dwWcf.tryConnect(WcfUserName, WcfPassword ?? ""))
						{
							// SetResult throws on a task that has already completed, so the result
							// is set only once per appearance and before the popup is popped.
							taskCompletionSource.SetResult(true);
							await CoreMethods.PopPopupPageModel();
						}
					}
					catch (Exception ex)
					{
						await _userDialogs.AlertAsync(ex.Message, rscMessages.ConnectionError);
					}
				});
			}
		}
		public IAsyncCommand CancelCommand
		{
			get
			{
				return new AsyncCommand(async () =>
				{
					taskCompletionSource.SetResult(false);
					await CoreMethods.PopPopupPageModel();
				});
			}

		}

	}
}
