using System;
using System.Linq;
using System.Threading;
using Android.App;
using FreshMvvm;
using Xamarin.Forms.Platform.Android;

namespace BELMEZA.Scan.Droid
{
	/// <summary>
	/// The start example: plays the Android launcher's part. It creates MainActivity, runs
	/// OnCreate and OnResume, prints the main page with its menu, and pauses the activity when
	/// standard input ends.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			ConsolePerson.StartReading();
			var host = new Instrumentation();
			var activity = new MainActivity();
			host.CallActivityOnCreate(activity, null);
			host.CallActivityOnResume(activity);

			var mainPage = Xamarin.Forms.Application.Current.MainPage;
			if (mainPage is FreshMasterDetailNavigationContainer menu)
			{
				ConsolePerson.Say($"[{menu.Master.Title}]");
				foreach (var title in menu.PageNames)
					ConsolePerson.Say($"  {title}");
				ConsolePerson.Say($"[shown] {menu.Detail?.Title}");
			}
			else
				ConsolePerson.Say($"[shown] {mainPage?.Title}");

			ConsolePerson.EndOfInput.Wait();
			// Typed answers still waiting for their dialogs are given the time to be taken.
			for (int idle = 0; ConsolePerson.PendingLines > 0 && idle < 50; idle++)
				Thread.Sleep(100);
			host.CallActivityOnPause(activity);
			return 0;
		}
	}
}
