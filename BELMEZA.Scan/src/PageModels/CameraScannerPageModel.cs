/*
 * Backs a camera barcode scanner page. The caller passes an Action<Result> as init data, and it is
 * kept in a static field. The scan command stops analysis and scanning, starts a beep and hands
 * ScanResult to that action on the main thread. The torch, analyzing and scanning flags raise
 * change notifications only when their value really changes.
 */
#region Using Directives

using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Essentials;

using ZXing;
using FreshMvvm;
using BELMEZA.Scan.Interfaces;
using Xamarin.CommunityToolkit.ObjectModel;

#endregion

namespace BELMEZA.Scan.PageModels
{
	public class CameraScannerPageModel : FreshBasePageModel
	{
        public static Action<Result> ScanDataCollected;

		/// <summary>
		/// Static, so the torch state carries over to later instances of this page model.
		/// </summary>
		static bool _isTorchOn;
		bool _isAnalyzing = true;
		bool _isScanning = true;
        readonly IAudio _audio;

        public CameraScannerPageModel(IAudio audio)
        {
            _audio = audio;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Init data of any other type leaves the callback null, and scans are then dropped
            // silently.
            ScanDataCollected = initData as Action<Result>;
        }

        public bool IsTorchOn
		{
			get => _isTorchOn;
			set
			{
				if (_isTorchOn != value)
				{
					_isTorchOn = value;
					RaisePropertyChanged();
				}
			}
		}

		public bool IsAnalyzing
		{
			get => _isAnalyzing;
			set
			{
				if (_isAnalyzing != value)
				{
					_isAnalyzing = value;
					RaisePropertyChanged();
				}
			}
		}

		public bool IsScanning
		{
			get => _isScanning;
			set
			{
				if (_isScanning != value)
				{
					_isScanning = value;
					RaisePropertyChanged();
				}
			}
		}

		public Result ScanResult
		{
			get;
			set;
		}

		public IAsyncCommand ToggleTorchCommand =>
			new AsyncCommand(async () =>
			{
				if (!IsTorchOn)
				{
					// Permission is checked only when switching the torch on. Only an explicit
					// Denied answer stops the toggle; other non-granted statuses still switch it.
					if ((await Permissions.CheckStatusAsync<Permissions.Flashlight>()) != PermissionStatus.Granted)
					{
						if ((await Permissions.RequestAsync<Permissions.Flashlight>()) == PermissionStatus.Denied)
						{
							return;
						}
					}
				}

				IsTorchOn = !IsTorchOn;
			});

		public ICommand ScanCommand => new Command(() =>
		{
			IsAnalyzing = false;
			IsScanning = false;

			// The beep task is not awaited, so the result is queued without waiting for the sound
			// to finish.
			_audio?.PlayAudioFileAsync("beep-09.mp3");

            Device.BeginInvokeOnMainThread(() =>
			{
				ScanDataCollected?.Invoke(ScanResult);
			});
		});
	}
}
