/*
 * Exchanges framed JSON requests with a Bluetooth peer whose address is kept in preferences. Each
 * frame is a 4-byte command and a 4-byte payload length, followed by that many bytes of UTF-8
 * JSON. connect opens the BluetoothClient, createStream stores its stream in the shared Stream
 * property, doRequest writes one frame and reads replies, and closeConnection sends Exit and
 * clears both client and Stream. The public request methods combine these steps, either for one
 * call or reusing an open client, and differ in whether failures become alerts or exceptions. A
 * showDialog reply is answered by a local dialog before the awaited reply is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BELMEZA.Scan.Communication;
using BELMEZA.Scan.Interfaces;
using FreshMvvm;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace BELMEZA.Scan.Bluetooth
{
	public class cBt : IBt, IDisposable
	{
		public static Guid BT_SERVICE_GUID = new Guid("{4FE26AD9-9C13-4278-A6A7-9FC5750956EB}");

		/// <summary>
		/// Set only by createStream and reset to null by closeConnection; every read and write goes
		/// through it.
		/// </summary>
		public Stream Stream { get; private set; }

		private IPermissions _permissions;
		private IDwUserDialogs _userDialogs;
		private IAudio _audio;
		private BluetoothClient _client;
		private bool _enableBeep;

		/// <summary>
		/// Runs once, guarded by _permissions being null, and loads the beep setting with default
		/// true, so a value passed to enableBeep before the first initIOC call is overwritten.
		/// </summary>
		private void initIOC()
		{
			if (_permissions == null)
			{
				_permissions = FreshIOC.Container.Resolve<IPermissions>();
				_userDialogs = FreshIOC.Container.Resolve<IDwUserDialogs>();
				_audio = FreshIOC.Container.Resolve<IAudio>();

				_enableBeep = Xamarin.Essentials.Preferences.Get("soundMsgPC", true, "BELMEZA.scan");
			}
		}

		public void enableBeep(bool ena)
		{
			_enableBeep = ena;
		}

		/// <summary>
		/// True whenever the stored address text is anything but "0", even text that
		/// getPreferenceDeviceInfo cannot parse and turns into an empty info.
		/// </summary>
		public bool BtActive
		{
			get { return (Xamarin.Essentials.Preferences.Get("BtDeviceAddress", "0", "BELMEZA.scan") != "0"); }
		}

		public static BtDeviceInfo getPreferenceDeviceInfo()
		{
			ulong bt;
			// The address is stored as hex text, so "A1B2" gives 0xA1B2; missing or unparsable
			// text leaves 0, which makes the result IsEmpty.
			if (!ulong.TryParse(Xamarin.Essentials.Preferences.Get("BtDeviceAddress", "0", "BELMEZA.scan"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bt))
			{
				bt = 0;
			}
			return new BtDeviceInfo(Xamarin.Essentials.Preferences.Get("BtDeviceName", "", "BELMEZA.scan"), bt);
		}

		public void Dispose()
		{
			closeConnection();
		}

		/// <summary>
		/// Sends Exit only while the stream is writable; for Exit, doRequest writes a header with
		/// length 0 and returns without reading a reply.
		/// </summary>
		public async void closeConnection()
		{
			try
			{
				if ((Stream?.CanWrite) ?? false)
				{
					//write terminator
					await doRequest<BTSBase>(BTSCommand.Exit, null);
				}
				Stream?.Close();
				_client?.Dispose();
			}
			catch
			{
				// mostly exceptions will be raised by using a disposed object, just ignore = not connected anymore
			}
			finally
			{
				// Cleared even after a failure, so later callers see no connection and reconnect.
				Stream = null;
				_client = null;
			}
		}

		public async Task<bool> getPermissions()
		{
			initIOC();
			// Only Android checks location permission here; every other platform returns true at
			// once.
			if (Device.RuntimePlatform == Device.Android)
			{
				if ((await _permissions.CheckPermissionStatusAsync<LocationPermission>()) != PermissionStatus.Granted)
				{
					if (await _permissions.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
					{
						await _userDialogs.AlertAsync(rscMessages.BT_locationInfo, rscMessages.BT_locationAccessRequired, rscMessages.OK);
					}

					// If the request is refused, the user is told, sent to the app settings, and
					// false is returned.
					if ((await _permissions.RequestPermissionAsync<LocationPermission>()) != PermissionStatus.Granted)
					{
						await _userDialogs.AlertAsync(rscMessages.BT_noLocationPermission);
						_permissions.OpenAppSettings();
						return false;
					}
				}
			}
			return true;
		}

		public async Task<BtDeviceInfo> pickDevice()
		{
			initIOC();
			try
			{
				return new BtDeviceInfo(await new InTheHand.Net.Bluetooth.BluetoothDevicePicker().PickSingleDeviceAsync());
			}
			catch (Exception e)
			{
				// A picker failure is shown to the user and becomes an empty info rather than
				// propagating.
				await _userDialogs.AlertAsync(e.Message, rscMessages.BT_DeviceSelectionError);
				return new BtDeviceInfo();
			}
		}

		public void connect(BtDeviceInfo deviceInfo)
		{
			initIOC();
			if (_client != null)
			{
				closeConnection();
			}
			_client = new BluetoothClient();
			try
			{
				var address = new BluetoothAddress(deviceInfo.Address);
				_client.Connect(address, BT_SERVICE_GUID);

				// Connect can return without an open link; that case is reported as NotConnected.
				if (!_client.Connected)
				{
					throw new BTNotConnectedException(BTNotConnectedException.ErrorCodeT.NotConnected);
				}
			}
			catch (BTNotConnectedException)  // do not catch this exception
			{
				throw;
			}
			catch
			{
				// Any other failure from building the address or connecting becomes NotAvailable,
				// so callers only see BTNotConnectedException.
				throw new BTNotConnectedException(BTNotConnectedException.ErrorCodeT.NotAvailable);
			}
		}

		/// <summary>
		/// Needs _client set by connect; a disconnected client gives NoResponse and a null stream
		/// gives NoStream.
		/// </summary>
		public void createStream()
		{
			try
			{
				if (_client.Connected)
				{
					Stream = _client.GetStream();
					if (Stream == null)
					{
						throw new BTNotConnectedException(BTNotConnectedException.ErrorCodeT.NoStream);
					}
				}
				else
				{
					throw new BTNotConnectedException(BTNotConnectedException.ErrorCodeT.NoResponse);
				}
			}
			catch (BTNotConnectedException)     // do not catch this exception
			{
				throw;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Sends one frame and reads reply frames: a showDialog reply is answered and the next
		/// frame is read, while any other reply with a complete payload is deserialized as TResult.
		/// A short header, a length of zero or less, or a cut-off payload ends the loop with null.
		/// Relies on _userDialogs resolved by initIOC.
		/// </summary>
		private async Task<TResult> doRequest<TResult>(BELMEZA.Scan.Communication.BTSCommand command, object o) where TResult : BELMEZA.Scan.Communication.BTSBase
		{
			// A missing or unwritable stream gives null; only non-Exit commands alert, so
			// closeConnection stays silent.
			if (Stream == null)
			{
				if (command != BTSCommand.Exit) // ignore issue on terminate command
				{
					await _userDialogs.AlertAsync(rscMessages.BT_noConnection);
				}
				return null;
			}

			if (!Stream.CanWrite)
			{
				if (command != BTSCommand.Exit) // ignore issue on terminate command
				{
					await _userDialogs.AlertAsync("Cannot write to stream", "internal error");
				}
				return null;
			}

			write(command, o);
			if (command == BTSCommand.Exit)
			{
				return null;
			}

			bool waitForFinalCommand;
			do
			{
				waitForFinalCommand = false;

				// command = read(4) + read(4)
				var dataCommand = new byte[8];
				// A single Read may return fewer than 8 bytes, so the header is read until it is
				// complete or the stream ends.
				int header = 0, headerRead;
				while (header < 8 && (headerRead = Stream.Read(dataCommand, header, 8 - header)) > 0)
					header += headerRead;
				if (header == 8)
				{
					// An Error reply is alerted and then processed like any other reply.
					var commandRead = (BTSCommand)BitConverter.ToInt32(dataCommand, 0);
					if (commandRead == BTSCommand.Error)
					{
						// should not happen. Ignore Error
						await _userDialogs.AlertAsync("BELMEZA.project returned error", "internal error");
					}
					int dataLength = BitConverter.ToInt32(dataCommand, 4);

					if (dataLength > 0)
					{
						var data = new MemoryStream();
						// Reads in chunks of at most 4096 bytes: a length of 10000 is read as
						// 4096, 4096 and 1808 bytes.
						var buffer = new byte[Math.Min(dataLength, 4096)];
						int dataRead = 0;
						do
						{
							int read = Stream.Read(buffer, 0, Math.Min(buffer.Length, dataLength - dataRead));
							if (read <= 0)
							{
								break;
							}
							data.Write(buffer, 0, read);
							dataRead += read;
						} while (dataLength > dataRead);

						// When the stream ends early, dataRead falls short of dataLength and the partial
						// payload is thrown away.
						if (dataLength == dataRead)
						{
							// GetBuffer may return more than was written, so only the first dataRead
							// bytes are decoded.
							var jsonString = Encoding.UTF8.GetString(data.GetBuffer(), 0, dataRead);

							if (commandRead == BTSCommand.showDialog)
							{
								// Set before the dialog, so after the answer is written back the
								// loop reads the next frame.
								waitForFinalCommand = true;
								await showDialogAndWaitForData(Newtonsoft.Json.JsonConvert.DeserializeObject<BTSShowDialog>(jsonString));
							}
							else
							{
								return
									Newtonsoft.Json.JsonConvert.DeserializeObject<TResult>(jsonString);
							}
						}
					}
				}
			} while (waitForFinalCommand);
			return null;
		}

		/// <summary>
		/// A null object sends only the 8-byte header with length 0; a JSON body of {} gives a
		/// 10-byte frame.
		/// </summary>
		private void write(BTSCommand command, object o)
		{
			byte[] data = null;
			int dataLength = 0;
			if (o != null)
			{
				var jsonString = JsonConvert.SerializeObject(o, cBtCommunication.JsonSettings);
				data = Encoding.UTF8.GetBytes(jsonString);
				dataLength = data.Length;
			}
			var dataWrite = new byte[8 + dataLength];
			iToB(dataWrite, 0, (int)command);
			iToB(dataWrite, 4, dataLength);
			if (data != null)
			{
				Array.Copy(data, 0, dataWrite, 8, dataLength);
			}
			Stream.Write(dataWrite, 0, dataWrite.Length);
			Stream.Flush();
		}

		/// <summary>
		/// Writes the chosen result back as a showDialogResult frame and does not read the stream
		/// itself.
		/// </summary>
		private async Task showDialogAndWaitForData(BTSShowDialog btsShowDialog)
		{
			if (_enableBeep)
			{
				_audio?.PlayAudioFileAsync("beep-01a.mp3");
			}

			List<(string text, BTSDialogResult result)> buttons = new List<(string text, BTSDialogResult result)>();
			// create button list
			if (btsShowDialog.buttonText == null)
			{
				// An unlisted value leaves the button list empty.
				switch (btsShowDialog.buttons)
				{
				case BTSMessageBoxButtons.OK:
					buttons.Add((rscMessages.OK, BTSDialogResult.OK));
					break;
				case BTSMessageBoxButtons.OKCancel:
					buttons.Add((rscMessages.OK, BTSDialogResult.OK));
					buttons.Add((rscMessages.Cancel, BTSDialogResult.Cancel));
					break;
				case BTSMessageBoxButtons.YesNo:
					buttons.Add((rscMessages.Yes, BTSDialogResult.Yes));
					buttons.Add((rscMessages.No, BTSDialogResult.No));
					break;
				case BTSMessageBoxButtons.RetryCancel:
					buttons.Add((rscMessages.Retry, BTSDialogResult.Retry));
					buttons.Add((rscMessages.Cancel, BTSDialogResult.Cancel));
					break;
				case BTSMessageBoxButtons.YesNoCancel:
					buttons.Add((rscMessages.Yes, BTSDialogResult.Yes));
					buttons.Add((rscMessages.No, BTSDialogResult.No));
					buttons.Add((rscMessages.Cancel, BTSDialogResult.Cancel));
					break;
				case BTSMessageBoxButtons.AbortRetryIgnore:
					buttons.Add((rscMessages.Abort, BTSDialogResult.Abort));
					buttons.Add((rscMessages.Retry, BTSDialogResult.Retry));
					buttons.Add((rscMessages.Ignore, BTSDialogResult.Ignore));
					break;
				}
			}
			else
			{
				// custom button text
				for (int i = 0; i < btsShowDialog.buttonText.Length; i++)
				{
					// Each custom text's array index is its result, and null entries are skipped:
					// texts {"A", null, "C"} give results 0 and 2.
					if (btsShowDialog.buttonText[i] != null)
					{
						buttons.Add((btsShowDialog.buttonText[i], (BTSDialogResult)i));
					}
				}
			}

			BTSDialogResult dialogResult = BTSDialogResult.Undefined;
			do // until not BTSDialogResult.Undefined
			{
				var message = (btsShowDialog.txt.Length > 0 ? btsShowDialog.txt : btsShowDialog.caption);
				var txt = await _userDialogs.ActionSheetAsync(message, rscMessages.ShowOnPC, rscMessages.showDetails, null, buttons.Select(b => b.text).ToArray());  // geht via ToArray auch ein string[]
				if (txt == rscMessages.ShowOnPC)
				{
					// The ShowOnPC choice answers MessageOnly for standard buttons and NotSelected
					// for custom ones.
					dialogResult = btsShowDialog.buttonText == null ? BTSDialogResult.MessageOnly : BTSDialogResult.NotSelected;
				}
				else if (txt == rscMessages.showDetails)
				{
					// dialogResult stays Undefined here, so the sheet is shown again after the
					// details.
					await _userDialogs.AlertAsync(btsShowDialog.txt, btsShowDialog.caption, rscMessages.backToSelection);
				}
				else
				{
					// With duplicate labels the first match wins; an unmatched answer keeps the
					// loop running.
					foreach (var (text, result) in buttons)
					{
						if (text == txt)
						{
							dialogResult = result;
							break;
						}
					}
				}
			} while (dialogResult == BTSDialogResult.Undefined);
			write(BTSCommand.showDialogResult, new BTSShowDialogResult() { result = dialogResult });
		}

		// -----------------------------------------
		private void iToB(byte[] data, int startIndex, int iValue)
		{
			// Least significant byte first: 0x01020304 becomes 04 03 02 01.
			data[startIndex++] = (byte)(iValue & 0xff);
			data[startIndex++] = (byte)((iValue >> 8) & 0xff);
			data[startIndex++] = (byte)((iValue >> 16) & 0xff);
			data[startIndex++] = (byte)((iValue >> 24) & 0xff);
		}


		/// <summary>
		/// Opens a fresh connection for this one call and closes it in finally; an empty device
		/// gives null, and connect errors propagate before the try.
		/// </summary>
		public async Task<TResult> request<TResult>(BtDeviceInfo deviceInfo, BTSCommand command, object o) where TResult : BTSBase
		{
			closeConnection();
			if (deviceInfo.IsEmpty)
			{
				return null;
			}
			connect(deviceInfo);
			try
			{
				createStream();
				return await doRequest<TResult>(command, o);
			}
			finally
			{
				closeConnection();
			}
		}

		public async Task<TResult> requestEx<TResult>(BTSCommand command, object o) where TResult : BTSBase
		{
			// combine connect() with doRequest() and show popups if necessary

			// is BT active
			if (!BtActive)
			{
				_userDialogs.Toast(rscMessages.QualityControlPage_createConnection);
				return null;
			}

			Exception exception = null;
			int step;
			// keep connection open for performance reason
			if (!(_client?.Connected ?? false))
			{
				step = 0;
				try
				{
					closeConnection();
					var deviceInfo = getPreferenceDeviceInfo();
					if (deviceInfo.IsEmpty)
					{
						return null;
					}
					connect(deviceInfo);

					createStream();
				}
				catch (BTNotConnectedException e)
				{
					exception = e;
					step = 1;
				}
				catch (Exception e)
				{
					exception = e;
					step = 2;
				}
				// A reconnect failure is alerted and the connection closed; Stream is then null,
				// so the request below is skipped and default(TResult) is returned.
				switch (step)
				{
				case 1:
					var e1 = (BTNotConnectedException)exception;
					await _userDialogs.AlertAsync(string.Format(rscMessages.QualityControlPage_noDwProjectConnection, e1.ErrorCode), rscMessages.ConnectionError);
					closeConnection();
					break;
				case 2:
					await _userDialogs.AlertAsync(string.Format(rscMessages.QualityControlPage_noDwProjectConnection, exception.Message), rscMessages.ConnectionError);
					closeConnection();
					break;
				}
			}
			step = 0;
			try
			{
				if (Stream != null)
				{
					var oResult = await doRequest<TResult>(command, o);
					// A null reply, also from a closed stream or a cut-off frame, gets the
					// qualityControlNotActive alert.
					if (oResult == null)
					{
						await _userDialogs.AlertAsync(rscMessages.qualityControlNotActive);
					}
					else
					{
						BTSBase btsBase = oResult;
						if (btsBase != null && !string.IsNullOrEmpty(btsBase.msg))
						{
							await _userDialogs.AlertAsync(btsBase.msg);
							btsBase.msg = null; // ignore msg after first evaluation. It will not be cleared by the PC side
						}
					}
					return oResult;
				}
			}
			catch (BTNotConnectedException e)
			{
				exception = e;
				step = 1;
			}
			catch (System.Exception e)
			{
				exception = e;
				step = 2;
			}
			switch (step)
			{
			case 1:
				var e1 = (BTNotConnectedException)exception;
				await _userDialogs.AlertAsync(string.Format(rscMessages.QualityControlPage_noDwProjectConnection, e1.ErrorCode), rscMessages.ConnectionError);
				closeConnection();
				break;
			case 2:
				// Other exceptions are reported under BT_deviceNotAvailable rather than the
				// connection error text.
				await _userDialogs.AlertAsync(exception.Message, rscMessages.BT_deviceNotAvailable);
				closeConnection();
				break;
			}
			return default(TResult);
		}

		/// <summary>
		/// Unlike requestEx this overload throws: connect and createStream errors propagate
		/// unchanged, BTNotConnectedException from the request closes and rethrows, and any other
		/// exception is alerted, closed and rethrown as CommunicationError.
		/// </summary>
		public async Task<TResult> request<TResult>(BTSCommand command, object o) where TResult : BTSBase
		{
			// connect again if neccessary
			if (!(_client?.Connected ?? false))
			{
				closeConnection();
				var deviceInfo = getPreferenceDeviceInfo();
				if (deviceInfo.IsEmpty)
				{
					return null;
				}
				connect(deviceInfo);

				createStream();
			}

			try
			{
				if (Stream != null)
				{
					return await doRequest<TResult>(command, o);
				}
			}
			catch (BTNotConnectedException)
			{
				closeConnection();
				throw;
			}
			catch (Exception e)
			{
				await _userDialogs.AlertAsync(e.Message, rscMessages.BT_deviceNotAvailable);
				closeConnection();

				throw new BTNotConnectedException(BTNotConnectedException.ErrorCodeT.CommunicationError);
			}
			return null;
		}
	}
}
