// Part of the server stand-in: a TCP listener on loopback that serves each connection on its own
// thread (connections are kept open by their clients) until the client or the server closes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BelmezaServer
{
    abstract class LoopbackListener : IDisposable
    {
        readonly TcpListener _listener;
        readonly List<TcpClient> _clients = new List<TcpClient>();

        public IPEndPoint Endpoint => (IPEndPoint)_listener.LocalEndpoint;

        protected LoopbackListener(IPEndPoint endpoint)
        {
            _listener = new TcpListener(endpoint);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = $"listener {Endpoint}" }.Start();
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (_clients)
                    _clients.Add(client);
                new Thread(() => ServeClient(client)) { IsBackground = true, Name = $"connection {Endpoint}" }.Start();
            }
        }

        void ServeClient(TcpClient client)
        {
            try
            {
                using (var stream = client.GetStream())
                    Serve(stream);
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException) { }
            finally
            {
                lock (_clients)
                    _clients.Remove(client);
                client.Dispose();
            }
        }

        /// <summary>Serves one connection until it ends.</summary>
        protected abstract void Serve(Stream stream);

        public void Dispose()
        {
            _listener.Stop();
            lock (_clients)
                foreach (var client in _clients)
                    client.Dispose();
        }
    }
}
