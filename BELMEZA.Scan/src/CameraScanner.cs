using System;
using System.Threading.Tasks;
using FreshMvvm;
using BELMEZA.Scan.Models;
using BELMEZA.Scan.PageModels;

namespace BELMEZA.Scan
{
	/// <summary>
	/// The device camera as scanner: Read opens the camera page; its result is handed to the page
	/// that asked, once that page has subscribed again after the camera page closed.
	/// </summary>
	public class CameraScanner : IScanner
	{
		private readonly object _lock = new object();
		private EventHandler<StatusEventArgs> _scanDataCollected;
		private StatusEventArgs _pendingScan;

		public event EventHandler<StatusEventArgs> OnScanDataCollected
		{
			add
			{
				lock (_lock)
					_scanDataCollected += value;
				deliverPendingScan();
			}
			remove
			{
				lock (_lock)
					_scanDataCollected -= value;
			}
		}

		public event EventHandler<string> OnStatusChanged;

		public async Task Read(FreshBasePageModel pageModel = null)
		{
			if (pageModel == null)
				return;
			Action<ZXing.Result> scanDataCollected = result => onCameraResult(pageModel, result);
			await pageModel.CoreMethods.PushPageModel<CameraScannerPageModel>(scanDataCollected);
		}

		private async void onCameraResult(FreshBasePageModel pageModel, ZXing.Result result)
		{
			lock (_lock)
				_pendingScan = new StatusEventArgs(result.Text, result.BarcodeFormat.ToString());
			// Popped without data: a page model that takes returned data would read the scan as
			// its own result.
			await pageModel.CoreMethods.PopPageModel(false, true);
			deliverPendingScan();
		}

		private void deliverPendingScan()
		{
			StatusEventArgs scan;
			EventHandler<StatusEventArgs> handler;
			lock (_lock)
			{
				scan = _pendingScan;
				handler = _scanDataCollected;
				if (scan == null || handler == null)
					return;
				_pendingScan = null;
			}
			handler(this, scan);
		}

		public void Enable()
		{
		}

		public void Disable()
		{
		}

		public void SetConfig(IScannerConfig a_config)
		{
		}
	}
}
