// Part of the server stand-in: the DwConnect SOAP 1.1 operations the app calls (wrapped
// document/literal, namespace http://Belmeza.WcfService), with DwWcfExceptionDetails faults for
// unknown session tokens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Xml.Linq;
using BELMEZA.Scan.Communication;

namespace BelmezaServer
{
    sealed class WcfService
    {
        const string Ns = "http://Belmeza.WcfService";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        const int ChunkSize = 32768;

        readonly ServerData _data;
        readonly Dispatcher _dispatcher;
        readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<string, string> _errors = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<int, Stream> _downloads = new ConcurrentDictionary<int, Stream>();
        readonly ConcurrentDictionary<int, (string fileName, MemoryStream content)> _uploads = new ConcurrentDictionary<int, (string, MemoryStream)>();
        int _lastHandle;

        /// <summary>Sessions logged on and not yet logged off.</summary>
        public int OpenSessions => _sessions.Count;

        public WcfService(ServerData data, Dispatcher dispatcher)
        {
            _data = data;
            _dispatcher = dispatcher;
        }

        public (int status, string body) Handle(string action, string body)
        {
            var operation = action.Substring(action.LastIndexOf('/') + 1);
            var request = XDocument.Parse(body).Root.Element(XName.Get("Body", SoapNs)).Elements().First();
            string Arg(string name) => request.Element(XName.Get(name, Ns))?.Value;
            int IntArg(string name) => int.Parse(Arg(name));
            var token = Arg("sessionToken");
            try
            {
                switch (operation)
                {
                    case "Logon":
                        return Reply(operation, Logon(Arg("userName"), Arg("password"), out var logonToken), ("sessionToken", logonToken));
                    case "ConnectDwProject":
                        return Reply(operation, Open("DwProject", out var projectToken), ("sessionToken", projectToken));
                    case "Logoff":
                        _sessions.TryRemove(token ?? "", out _);
                        return (202, null);
                    case "GetError":
                        return Result(operation, _errors.TryGetValue(token ?? "", out var error) ? error : "");
                    case "Ping":
                        User(token);
                        return Result(operation, true);
                    case "GetDwInfo":
                        var user = User(token);
                        return Result(operation, new XElement[] {
                            new XElement(XName.Get("dwVersion", Ns), _data.server.dwVersion),
                            new XElement(XName.Get("machineName", Ns), _data.server.machineName),
                            new XElement(XName.Get("programName", Ns), _data.server.programName),
                            new XElement(XName.Get("userName", Ns), user) });
                    case "AppDataRequest":
                        User(token);
                        var appData = request.Element(XName.Get("appData", Ns));
                        var command = (BTSCommand)int.Parse(appData.Element(XName.Get("command", Ns)).Value);
                        var json = appData.Element(XName.Get("json", Ns));
                        var replyJson = _dispatcher.Handle(command, json == null || json.IsEmpty ? null : json.Value);
                        return Result(operation, new XElement[] {
                            new XElement(XName.Get("command", Ns), (int)command),
                            new XElement(XName.Get("json", Ns), replyJson) });
                    case "OpenFile":
                        User(token);
                        return Result(operation, OpenFile(Arg("path")));
                    case "GetChunk":
                        User(token);
                        var chunk = new byte[ChunkSize];
                        int read = _downloads.TryGetValue(IntArg("handle"), out var download) ? download.Read(chunk, 0, chunk.Length) : 0;
                        return Reply(operation, read, ("b", Convert.ToBase64String(chunk, 0, read)));
                    case "ReleaseStream":
                        User(token);
                        if (_downloads.TryRemove(IntArg("handle"), out var released))
                            released.Dispose();
                        return Reply(operation, null);
                    case "BeginUpLogo":
                        User(token);
                        var uploadHandle = Interlocked.Increment(ref _lastHandle);
                        _uploads[uploadHandle] = (Path.GetFileName(Arg("imageFileName")), new MemoryStream());
                        return Result(operation, uploadHandle);
                    case "UploadChunk":
                        User(token);
                        if (!_uploads.TryGetValue(IntArg("handle"), out var upload))
                            return Result(operation, false);
                        upload.content.Write(Convert.FromBase64String(Arg("b")), 0, IntArg("count"));
                        return Result(operation, true);
                    case "EndUpLogo":
                        User(token);
                        if (_uploads.TryRemove(IntArg("handle"), out var finished))
                            _dispatcher.StoreUpload(new BTSItem { id = IntArg("id"), ot = (FacProductObjectT)IntArg("iOt") }, finished.fileName, finished.content.ToArray());
                        return (202, null);
                    default:
                        return Fault(operation, $"operation {operation} is not served", false);
                }
            }
            catch (SessionInvalidException)
            {
                return Fault(operation, "The session is not valid", true);
            }
        }

        bool Logon(string userName, string password, out string token)
        {
            if (_data.users.Any(u => u.name == userName && u.password == (password ?? "")))
                return Open(userName, out token);
            token = Guid.NewGuid().ToString("N");
            _errors[token] = $"Logon failed: wrong user name or password for '{userName}'";
            return false;
        }

        bool Open(string userName, out string token)
        {
            token = Guid.NewGuid().ToString("N");
            _sessions[token] = userName;
            return true;
        }

        string User(string token)
        {
            if (token == null || !_sessions.TryGetValue(token, out var user))
                throw new SessionInvalidException();
            return user;
        }

        /// <summary>Opens a shipped document or an upload report by the path handed out; 0 when there is none.</summary>
        int OpenFile(string path)
        {
            Stream content;
            lock (_data.Lock)
            {
                var link = _data.links.FirstOrDefault(l => l.file == path);
                if (link != null && File.Exists(_data.FilePath(link.file)))
                    content = File.OpenRead(_data.FilePath(link.file));
                else if (path != null && _data.reports.TryGetValue(path, out var report))
                    content = new MemoryStream(report);
                else
                    return 0;
            }
            var handle = Interlocked.Increment(ref _lastHandle);
            _downloads[handle] = content;
            return handle;
        }

        static (int, string) Result(string operation, object value)
            => Reply(operation, value);

        static (int, string) Reply(string operation, object result, params (string name, object value)[] more)
        {
            var response = new XElement(XName.Get(operation + "Response", Ns));
            if (result != null)
                response.Add(new XElement(XName.Get(operation + "Result", Ns), Value(result)));
            foreach (var (name, value) in more)
                response.Add(new XElement(XName.Get(name, Ns), Value(value)));
            return (200, Envelope(response));
        }

        static object Value(object value) => value is bool b ? (b ? "true" : "false") : value;

        static (int, string) Fault(string operation, string message, bool sessionInvalid)
        {
            var fault = new XElement(XName.Get("Fault", SoapNs),
                new XElement("faultcode", "s:Client"),
                new XElement("faultstring", message),
                new XElement("detail",
                    new XElement(XName.Get("DwWcfExceptionDetails", Ns),
                        new XElement(XName.Get("Message", Ns), message),
                        new XElement(XName.Get("SessionInvalid", Ns), sessionInvalid ? "true" : "false"))));
            return (500, Envelope(fault));
        }

        static string Envelope(XElement content)
            => new XDocument(new XElement(XName.Get("Envelope", SoapNs), new XAttribute(XNamespace.Xmlns + "s", SoapNs),
                new XElement(XName.Get("Body", SoapNs), content))).ToString(SaveOptions.DisableFormatting);

        sealed class SessionInvalidException : Exception { }
    }
}
