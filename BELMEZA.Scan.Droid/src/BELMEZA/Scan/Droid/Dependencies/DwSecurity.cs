using Android.App;
using Android.Provider;

namespace BELMEZA.Scan.Droid.Dependencies
{
	/// <summary>
	/// The device id is Android's ANDROID_ID: stable for this device and app signing key.
	/// </summary>
	public class DwSecurity : IDwSecurity
	{
		public string DeviceId => Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
	}
}
