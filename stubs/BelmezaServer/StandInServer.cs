// Part of the server stand-in: one data set, served over SOAP and over the Bluetooth frames.
using System;
using System.Net;
using System.Net.Sockets;

namespace BelmezaServer
{
    public sealed class StandInServer : IDisposable
    {
        readonly HttpEndpoint _http;
        readonly BtEndpoint _bt;
        readonly WcfService _wcf;

        public ServerData Data { get; }
        public string ServiceUrl => $"http://{_http.Endpoint}/Dw.WcfService.svc";
        /// <summary>host:port as the app's WcfServerName preference takes it.</summary>
        public string ServerName => _http.Endpoint.ToString();
        public string BtEndpoint => _bt?.Endpoint.ToString();
        public int OpenSessions => _wcf.OpenSessions;

        StandInServer(ServerData data, IPEndPoint http, IPEndPoint bt)
        {
            Data = data;
            var dispatcher = new Dispatcher(data);
            _wcf = new WcfService(data, dispatcher);
            _http = new HttpEndpoint(http, _wcf);
            if (bt != null)
                _bt = new BtEndpoint(bt, new PcProgram(data, dispatcher));
        }

        /// <summary>Starts on the given loopback endpoints ("127.0.0.1:0" picks a free port).</summary>
        public static StandInServer Start(string http, string bt, string dataFile)
            => new StandInServer(ServerData.Load(dataFile), Loopback(http), bt == null ? null : Loopback(bt));

        static IPEndPoint Loopback(string endpoint)
        {
            var parsed = IPEndPoint.Parse(endpoint);
            if (!IPAddress.IsLoopback(parsed.Address))
                throw new ArgumentException($"{endpoint} is not a loopback address");
            return parsed;
        }

        public void Dispose()
        {
            _http.Dispose();
            _bt?.Dispose();
        }
    }
}
