/*
 * Plays sound files from the app's assets through Android's MediaPlayer, either on the caller's
 * thread or on a background task. Both public methods first block until the last background play
 * task has finished, so one play waits for the one before it.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using BELMEZA.Scan.Interfaces;

namespace BELMEZA.Scan
{
	public class AudioService : IAudio
	{
		/// <summary>
		/// Task of the last PlayAudioFileAsync call. It becomes null once it has been waited on or
		/// once its play has returned.
		/// </summary>
		private Task _runningPlayerTask;

		public void PlayAudioFile(string audioFileName)
		{
			waitForPreviousSound();
			play(audioFileName);
		}

		public void PlayAudioFileAsync(string audioFileName)
		{
			waitForPreviousSound();
			_runningPlayerTask = Task.Run(() => {
				play(audioFileName);
			});
		}

		private void play(string audioFileName)
		{
			MediaPlayer player = new MediaPlayer();

			AssetFileDescriptor fd = Application.Context.Assets.OpenFd(audioFileName);
			player.Prepared += (s, e) =>
			{
				player.Start();
			};
			// The player is released once the sound has played; the descriptor is closed once
			// the player has taken its data source.
			player.Completion += (s, e) => player.Release();
			player.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
			fd.Close();
			player.Prepare();

			_runningPlayerTask = null;
		}

		private void waitForPreviousSound()
		{
			if (_runningPlayerTask == null || !_runningPlayerTask.IsCompleted)
			{
				_runningPlayerTask?.Wait();
			}
			_runningPlayerTask = null;
		}
	}
}
