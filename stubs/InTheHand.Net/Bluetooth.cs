// Stand-in for InTheHand.Net (32feet), not served here. There is no Bluetooth radio: the paired
// devices come from the BELMEZA_BT_DEVICES setting ("name|hexaddress|host:port", entries separated
// by ';'), and an RFCOMM connection to a device is a TCP connection to its loopback endpoint.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress : IEquatable<BluetoothAddress>
    {
        readonly ulong _address;
        public BluetoothAddress(ulong address) { _address = address; }
        public static explicit operator ulong(BluetoothAddress address) => address._address;
        public bool Equals(BluetoothAddress other) => other != null && other._address == _address;
        public override bool Equals(object obj) => Equals(obj as BluetoothAddress);
        public override int GetHashCode() => _address.GetHashCode();
        public override string ToString() => _address.ToString("X12");
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        internal BluetoothDeviceInfo(string name, BluetoothAddress address, string endpoint)
        {
            DeviceName = name;
            DeviceAddress = address;
            Endpoint = endpoint;
        }

        public string DeviceName { get; }
        public BluetoothAddress DeviceAddress { get; }
        internal string Endpoint { get; }

        /// <summary>The paired devices listed in BELMEZA_BT_DEVICES.</summary>
        internal static List<BluetoothDeviceInfo> Paired()
        {
            var setting = Environment.GetEnvironmentVariable("BELMEZA_BT_DEVICES") ?? "";
            return setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split('|'))
                .Where(parts => parts.Length == 3)
                .Select(parts => new BluetoothDeviceInfo(parts[0].Trim(), new BluetoothAddress(ulong.Parse(parts[1].Trim(), NumberStyles.HexNumber)), parts[2].Trim()))
                .ToList();
        }
    }

    public class BluetoothClient : IDisposable
    {
        TcpClient _tcp;

        public bool Connected => _tcp?.Connected ?? false;

        /// <summary>Connects to the listed endpoint of the paired device; an unknown device cannot be reached.</summary>
        public void Connect(BluetoothAddress address, Guid service)
        {
            var device = BluetoothDeviceInfo.Paired().FirstOrDefault(d => d.DeviceAddress.Equals(address))
                ?? throw new SocketException((int)SocketError.HostUnreachable);
            var separator = device.Endpoint.LastIndexOf(':');
            _tcp = new TcpClient();
            _tcp.Connect(device.Endpoint.Substring(0, separator), int.Parse(device.Endpoint.Substring(separator + 1)));
        }

        public Stream GetStream() => _tcp?.GetStream() ?? throw new InvalidOperationException("Not connected");

        public void Dispose()
        {
            _tcp?.Dispose();
            _tcp = null;
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    using InTheHand.Net.Sockets;

    /// <summary>Lists the paired devices on the console and reads the person's choice.</summary>
    public class BluetoothDevicePicker
    {
        public Task<BluetoothDeviceInfo> PickSingleDeviceAsync()
        {
            var devices = BluetoothDeviceInfo.Paired();
            var choice = ConsolePerson.Choose("[bluetooth] select a device", devices.Select(d => $"{d.DeviceName} ({d.DeviceAddress})").ToList());
            return Task.FromResult(choice.HasValue ? devices[choice.Value] : null);
        }
    }
}
