// Part of the server stand-in: a small HTTP/1.1 listener (keep-alive, Content-Length bodies) for
// the SOAP endpoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace BelmezaServer
{
    sealed class HttpEndpoint : LoopbackListener
    {
        readonly WcfService _service;

        public HttpEndpoint(IPEndPoint endpoint, WcfService service) : base(endpoint)
        {
            _service = service;
        }

        protected override void Serve(Stream stream)
        {
            while (true)
            {
                var requestLine = ReadLine(stream);
                if (string.IsNullOrEmpty(requestLine))
                    return;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string line;
                while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0)
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                // The body length comes only from Content-Length, so this stub reads a body sent
                // with Transfer-Encoding: chunked as empty and then takes its first chunk-size
                // line as the next request line, unlike an HTTP/1.1 server, which must accept
                // chunked request bodies.
                var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
                for (int read = 0; read < body.Length;)
                {
                    int n = stream.Read(body, read, body.Length - read);
                    if (n <= 0)
                        return;
                    read += n;
                }
                var path = requestLine.Split(' ')[1];
                headers.TryGetValue("SOAPAction", out var action);
                var (status, reply) = path.EndsWith("/Dw.WcfService.svc", StringComparison.OrdinalIgnoreCase) && action != null
                    ? _service.Handle(action.Trim('"'), Encoding.UTF8.GetString(body))
                    : (404, null);
                Write(stream, status, reply);
            }
        }

        static void Write(Stream stream, int status, string body)
        {
            var bytes = body == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(body);
            var reason = status == 200 ? "OK" : status == 202 ? "Accepted" : status == 500 ? "Internal Server Error" : "Not Found";
            var head = $"HTTP/1.1 {status} {reason}\r\nContent-Length: {bytes.Length}\r\n" + (body == null ? "" : "Content-Type: text/xml; charset=utf-8\r\n") + "\r\n";
            var headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                    return line.ToString().TrimEnd('\r');
                line.Append((char)b);
            }
            return line.Length == 0 ? null : line.ToString();
        }

    }
}
