// Part of the server stand-in: a TCP listener on loopback that serves each connection on its own task.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace BelmezaServer
{
    abstract class LoopbackListener : IDisposable
    {
        readonly TcpListener _listener;

        public IPEndPoint Endpoint => (IPEndPoint)_listener.LocalEndpoint;

        protected LoopbackListener(IPEndPoint endpoint)
        {
            _listener = new TcpListener(endpoint);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() =>
                {
                    using (client)
                    using (var stream = client.GetStream())
                    {
                        try { Serve(stream); }
                        catch (IOException) { }
                    }
                });
            }
        }

        /// <summary>Serves one connection until it ends.</summary>
        protected abstract void Serve(Stream stream);

        public void Dispose() => _listener.Stop();
    }
}
