/*
 * Drives a Bluetooth test page. The scan command checks permissions, lets the user pick a device,
 * connects and opens a stream. It then writes a fixed ASCII greeting and shows one reply in the
 * Messages list that the page binds to. The selectable service ids are kept in an array that the
 * toggle command steps through; with its single entry, every toggle lands back on index 0.
 */
using BELMEZA.Scan.Bluetooth;
using BELMEZA.Scan.Interfaces;
using BELMEZA.Scan.Models;
using FreshMvvm;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace BELMEZA.Scan.PageModels
{
	public class BTPageModel : FreshBasePageModel
	{
		IDwUserDialogs _userDialogs;
		IPermissions _permissions;
		IBt _bt;
		public ObservableCollection<Message> Messages { get; private set; }

		public BTPageModel(IDwUserDialogs userDialogs, IPermissions permissions, IBt bt)
		{
			_userDialogs = userDialogs;
			_permissions = permissions;
			_bt = bt;

			// Only one service id is listed, so Service starts at cBt.BT_SERVICE_GUID and toggling
			// cannot move it elsewhere.
			_services = new Guid[] { cBt.BT_SERVICE_GUID };
			_serviceIndex = 0;
			Service = _services[_serviceIndex];

			Messages = new ObservableCollection<Message>();
		}

		public void addMsg(string title, string msg)
		{
			// Messages is an ObservableCollection, so adding to it already notifies a bound list.
			Messages.Add(new Message(title, msg));
			RaisePropertyChanged(nameof(addMsg));
		}

		private Guid _service;
		private int _serviceIndex;
		private Guid[] _services;

		public Guid Service
		{
			get { return _service; }
			set
			{
				_service = value;
				RaisePropertyChanged();
			}
		}

		public ICommand ToggleService
		{
			get
			{
				return new Command(() =>
				{
					// Wraps to the first entry once the index passes the end; with one service, 0
					// becomes 1, which is reset to 0.
					if (++_serviceIndex >= _services.Length)
						_serviceIndex = 0;

					Service = _services[_serviceIndex];
				});
			}
		}

		public IAsyncCommand ScanDevices
		{
			get
			{
				return new AsyncCommand(async () =>
				{
					// A refused permission or an empty pick ends the command silently, with no
					// message to the user.
					if (!await _bt.getPermissions()) return;
					var item = await _bt.pickDevice();
					if (item.IsEmpty) return;
					_bt.connect(item);
					_bt.createStream();
					// If createStream leaves Stream null, nothing is sent or read.
					if (_bt.Stream != null)
					{
						var writeBuffer = Encoding.ASCII.GetBytes("Hello world!");
						_bt.Stream.Write(writeBuffer, 0, writeBuffer.Length);

						if (_bt.Stream.CanRead)
						{
							var readBuffer = new byte[100];
							// Reads at most 100 bytes in a single call; a longer reply is cut off
							// at whatever this one read returns. The read is awaited, so a device
							// that does not answer leaves the page usable.
							var bytes = await _bt.Stream.ReadAsync(readBuffer, 0, readBuffer.Length);

							if (bytes > 0)
							{
								var response = Encoding.ASCII.GetString(readBuffer, 0, bytes);
								// The title carries the byte count; a 5-byte reply is listed as
								// "Received (5: " with the text as its body.
								addMsg("Received (" + bytes + ": ", response);
							}
						}
					}
				});
			}
		}

	}
}
