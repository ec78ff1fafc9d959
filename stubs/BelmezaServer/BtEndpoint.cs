// Part of the server stand-in: the PC program's Bluetooth link on a loopback TCP port. Frames are
// int32 command, int32 length (little-endian), then UTF-8 JSON.
using System;
using System.IO;
using System.Net;
using System.Text;
using BELMEZA.Scan.Communication;

namespace BelmezaServer
{
    sealed class BtEndpoint : LoopbackListener
    {
        readonly PcProgram _pc;

        public BtEndpoint(IPEndPoint endpoint, PcProgram pc) : base(endpoint)
        {
            _pc = pc;
        }

        protected override void Serve(Stream stream)
        {
            var link = new Frames(stream);
            while (link.Read(out var command, out var json))
            {
                if (command == BTSCommand.Exit)
                    return;
                _pc.Handle(link, command, json);
            }
        }
    }

    /// <summary>One Bluetooth link: reads and writes frames, and raw bytes after sendPhoto.</summary>
    sealed class Frames
    {
        readonly Stream _stream;

        public Frames(Stream stream) { _stream = stream; }

        public bool Read(out BTSCommand command, out string json)
        {
            command = BTSCommand.Error;
            json = null;
            var header = ReadBytes(8);
            if (header == null)
                return false;
            command = (BTSCommand)BitConverter.ToInt32(header, 0);
            var length = BitConverter.ToInt32(header, 4);
            if (length > 0)
            {
                var body = ReadBytes(length);
                if (body == null)
                    return false;
                json = Encoding.UTF8.GetString(body);
            }
            return true;
        }

        public byte[] ReadBytes(long count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = _stream.Read(buffer, read, (int)count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        /// <summary>Header and body in one write.</summary>
        public void Write(BTSCommand command, string json)
        {
            var body = json == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(json);
            var frame = new byte[8 + body.Length];
            BitConverter.GetBytes((int)command).CopyTo(frame, 0);
            BitConverter.GetBytes(body.Length).CopyTo(frame, 4);
            body.CopyTo(frame, 8);
            _stream.Write(frame, 0, frame.Length);
            _stream.Flush();
        }
    }
}
