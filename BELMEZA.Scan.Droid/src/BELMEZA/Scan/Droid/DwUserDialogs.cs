/*
 * Wraps the Acr.UserDialogs Android implementation so that dialogs and toasts can sound a beep
 * through the shared audio service. The overridden synchronous dialog methods beep only when
 * EnableBeep has been set, and they clear the flag as they do, so each arming gives one beep. The
 * Async overloads instead take a beep argument on each call and leave the flag alone. Every beep
 * plays the file chosen by SetBeepFile on a background task through MainActivity.Audio, which must
 * be assigned before any dialog is shown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using BELMEZA.Scan.Interfaces;

namespace BELMEZA.Scan.Droid
{
  public class DwUserDialogs : UserDialogsImpl, IDwUserDialogs
  {
		private const string DEFAULT_AUDIO_FILE = "beep-10.mp3";
		private bool _enableBeep;
		private string _audioFileName = DEFAULT_AUDIO_FILE;

		public DwUserDialogs(Func<Activity> getTopActivity) : base(getTopActivity)
		{
		}

		/// <summary>
		/// Passing null, or calling with no argument, restores the default file.
		/// </summary>
		public virtual void SetBeepFile(string audioFileName = null)
		{
			_audioFileName = audioFileName ?? DEFAULT_AUDIO_FILE;
		}

		public virtual bool EnableBeep
		{
			get
			{
				return _enableBeep;
			}
			set
			{
				_enableBeep = value;
			}
		}

		private void beep()
		{
			// EnableBeep must be set again before each dialog that should beep. The first
			// overridden dialog call after arming clears it before anything is shown.
			if (_enableBeep)
			{
				// run it only once per dialog
				_enableBeep = false;
				MainActivity.Audio.PlayAudioFileAsync(_audioFileName);
			}
		}

		/// <summary>
		/// Each override first beeps if armed, then hands the config unchanged to the base
		/// implementation and returns its disposable.
		/// </summary>
		public override IDisposable ActionSheet(ActionSheetConfig config)
		{
			this.beep();
			return base.ActionSheet(config);
		}

		public override IDisposable Alert(AlertConfig config)
		{
			this.beep();
			return base.Alert(config);
		}

		public override IDisposable Confirm(ConfirmConfig config)
		{
			this.beep();
			return base.Confirm(config);
		}

		public override IDisposable DatePrompt(DatePromptConfig config)
		{
			this.beep();
			return base.DatePrompt(config);
		}

		public override IDisposable Login(LoginConfig config)
		{
			this.beep();
			return base.Login(config);
		}

		public override IDisposable Prompt(PromptConfig config)
		{
			this.beep();
			return base.Prompt(config);
		}

		public override IDisposable TimePrompt(TimePromptConfig config)
		{
			this.beep();
			return base.TimePrompt(config);
		}

		public override IDisposable Toast(ToastConfig cfg)
		{
			this.beep();
			return base.Toast(cfg);
		}

		// async versions - these cannot be overridden in DwUserDialogs (non-Virtual)

		public Task AlertAsync(string message, bool beep, string title = null, string okText = null,
										CancellationToken? cancelToken = null)
		{
			// A true beep argument plays the sound whatever EnableBeep holds.
			if (beep)
			{
				MainActivity.Audio.PlayAudioFileAsync(_audioFileName);
			}
			return base.AlertAsync(message, title, okText, cancelToken);
		}

		public Task AlertAsync(AlertConfig config, bool beep, CancellationToken? cancelToken = null)
		{
			if (beep)
			{
				MainActivity.Audio.PlayAudioFileAsync(_audioFileName);
			}
			return base.AlertAsync(config, cancelToken);
		}

		public Task<bool> ConfirmAsync(string message, bool beep, string title = null, string okText = null,
											string cancelText = null, CancellationToken? cancelToken = null)
		{
			if (beep)
			{
				MainActivity.Audio.PlayAudioFileAsync(_audioFileName);
			}
			return base.ConfirmAsync(message, title, okText, cancelText, cancelToken);
		}

		public Task<bool> ConfirmAsync(ConfirmConfig config, bool beep, CancellationToken? cancelToken = null)
		{
			if (beep)
			{
				MainActivity.Audio.PlayAudioFileAsync(_audioFileName);
			}
			return base.ConfirmAsync(config, cancelToken);
		}

		public Task<string> ActionSheetAsync(string title, bool beep, string cancel, string destructive = null,
											CancellationToken? cancelToken = null, params string[] buttons)
		{
			if (beep)
			{
				MainActivity.Audio.PlayAudioFileAsync(_audioFileName);
			}
			return base.ActionSheetAsync(title, cancel, destructive, cancelToken, buttons);
		}

		// progress dialogs
		public IProgressDialog ActiveProgressDialog { get; private set; }

		public bool ProgressDialogIsShowing
		{
			get
			{
				// Always false, because progress dialogs are not tracked here.
				return false;
			}
		}
	}
}
