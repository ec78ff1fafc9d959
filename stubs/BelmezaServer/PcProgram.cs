// Part of the server stand-in: the PC program on the Bluetooth link.
using BELMEZA.Scan.Communication;
using Newtonsoft.Json;

namespace BelmezaServer
{
    sealed class PcProgram
    {
        readonly ServerData _data;
        readonly Dispatcher _dispatcher;

        public PcProgram(ServerData data, Dispatcher dispatcher)
        {
            _data = data;
            _dispatcher = dispatcher;
        }

        public void Handle(Frames link, BTSCommand command, string json)
        {
            switch (command)
            {
                case BTSCommand.getDwProject:
                    link.Write(command, JsonConvert.SerializeObject(new BTSDwInfo
                    {
                        programName = _data.pc.programName, dwVersion = _data.pc.dwVersion, machineName = _data.pc.machineName, userName = _data.pc.userName,
                    }, cBtCommunication.JsonSettings));
                    break;
                default:
                    link.Write(command, _dispatcher.Handle(command, json));
                    break;
            }
        }
    }
}
