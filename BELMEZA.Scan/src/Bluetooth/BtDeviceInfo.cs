/*
 * Holds a Bluetooth device's name and address, treats address 0 as empty, and can give the address
 * as eight bytes.
 */
using InTheHand.Net.Sockets;

namespace BELMEZA.Scan.Bluetooth
{
	public class BtDeviceInfo
	{
		public string Name { get; private set; }
		public ulong Address { get; private set; }

		// Create empty device info
		internal BtDeviceInfo()
		{
			Name = null;
			Address = 0;
		}

		// Create device info with preferences. Check IsEmpty for information about preferences (android specific)
		internal BtDeviceInfo(string name, ulong address)
		{
			Name = name;
			Address = address;
		}

		/// <summary>
		/// A null device gives an empty name and address 0, so IsEmpty reports it as empty.
		/// </summary>
		internal BtDeviceInfo(BluetoothDeviceInfo device)
		{
			if (device != null)
			{
				Name = device.DeviceName;
				Address = (ulong)device.DeviceAddress;
			}
			else
			{
				Name = "";
				Address = 0;
			}
		}

		public bool IsEmpty
		{
			get { return Address == 0; }
		}

		public byte[] Bytes
		{
			get
			{
				// Least significant byte first: address 0xAABBCCDDEEFF gives FF EE DD CC BB AA 00
				// 00.
				return new byte[]
				{
					(byte)((Address) & 0xff),
					(byte)((Address >> 8) & 0xff),
					(byte)((Address >> 16) & 0xff),
					(byte)((Address >> 24) & 0xff),
					(byte)((Address >> 32) & 0xff),
					(byte)((Address >> 40) & 0xff),
					(byte)((Address >> 48) & 0xff),
					(byte)((Address >> 56) & 0xff)
				};
			}
		}
	}
}
