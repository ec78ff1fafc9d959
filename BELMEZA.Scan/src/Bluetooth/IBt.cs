/*
 * Contract for a Bluetooth scanner link: permission request, device picking, connection and Stream
 * setup, beep control, and typed request calls that send a BTSCommand with an optional argument
 * and return a BTSBase-derived reply.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BELMEZA.Scan.Communication;

namespace BELMEZA.Scan.Bluetooth
{
    public interface IBt : IDisposable
    {
        Task<Boolean> getPermissions();
        Task<BtDeviceInfo> pickDevice();
        Boolean BtActive { get; }
        void enableBeep(Boolean ena);
        void connect(BtDeviceInfo deviceInfo);
        void createStream();
        void closeConnection();
        Stream Stream { get; }
        Task<TResult> request<TResult>(BtDeviceInfo deviceInfo, BTSCommand command, Object o = null) where TResult : BTSBase;
        Task<TResult> request<TResult>(BTSCommand command, Object o = null) where TResult : BTSBase;
        /// <summary>
        /// requestEx takes o without a default, unlike both request overloads.
        /// </summary>
        Task<TResult> requestEx<TResult>(BTSCommand command, Object o) where TResult : BTSBase;
    }
}
