/*
 * Turns DataWedge scan broadcasts into OnScanDataCollected events, and asks DataWedge to scan
 * through a soft trigger broadcast. Enable registers the nested receiver for the package's action
 * and Disable unregisters it. Read only sends the trigger, so its task completes at once; the scan
 * itself arrives later through the receiver.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using BELMEZA.Scan.Models;

namespace BELMEZA.Scan.Droid.Zebra
{
	/// <summary>
	/// The built-in scanner of Zebra devices through DataWedge: the app's DataWedge profile sends
	/// each scan as a broadcast with the action "&lt;package&gt;.ACTION".
	/// </summary>
	public class Zebra : IScanner
	{
		private const string DataWedgeApiAction = "com.symbol.datawedge.api.ACTION";
		private const string SoftScanTrigger = "com.symbol.datawedge.api.SOFT_SCAN_TRIGGER";
		private const string DataString = "com.symbol.datawedge.data_string";
		private const string LabelType = "com.symbol.datawedge.label_type";

		private readonly ScanReceiver _receiver;
		private bool _enabled;

		public event EventHandler<StatusEventArgs> OnScanDataCollected;
		public event EventHandler<string> OnStatusChanged;

		public Zebra()
		{
			_receiver = new ScanReceiver(this);
		}

		private static Context Context => Application.Context;

		public Task Read(FreshMvvm.FreshBasePageModel pageModel = null)
		{
			Context.SendBroadcast(new Intent(DataWedgeApiAction).PutExtra(SoftScanTrigger, "START_SCANNING"));
			return Task.CompletedTask;
		}

		public void Enable()
		{
			// _enabled makes repeated Enable or Disable calls do nothing, so the receiver is never
			// registered twice, and Android is never asked to unregister a receiver that is not
			// registered.
			if (_enabled)
				return;
			Context.RegisterReceiver(_receiver, new IntentFilter(Context.PackageName + ".ACTION"));
			_enabled = true;
		}

		public void Disable()
		{
			if (!_enabled)
				return;
			Context.UnregisterReceiver(_receiver);
			_enabled = false;
		}

		public void SetConfig(IScannerConfig a_config)
		{
		}

		private class ScanReceiver : BroadcastReceiver
		{
			private readonly Zebra _scanner;

			public ScanReceiver(Zebra scanner)
			{
				_scanner = scanner;
			}

			public override void OnReceive(Context context, Intent intent)
			{
				// Both the data and the label type come from extras of the broadcast; a scan that
				// arrives while nobody subscribes is dropped.
				_scanner.OnScanDataCollected?.Invoke(_scanner, new StatusEventArgs(intent.GetStringExtra(DataString), intent.GetStringExtra(LabelType)));
			}
		}
	}
}
