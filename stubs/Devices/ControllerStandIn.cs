// Stand-in for the controller of a model 1 video complex (a device): it answers the UDP commands that
// the service sends to port 31517 of its address, with the state and network settings it holds.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public class ControllerStandIn
    {
        private const int ControllerPort = 31517;
        private const int StatePort = 39791;
        private const int ReplyPort = 39792;

        private readonly UdpClient _socket;

        public ControllerStandIn(IPAddress address)
        {
            Ip = address.ToString();
            _socket = new UdpClient(new IPEndPoint(address, ControllerPort));
        }

        /// <summary>The state JSON that get_condition is answered with.</summary>
        public string State { get; set; } = "{\"Heater\":false,\"GlassHeater\":false,\"Light\":false,\"PowerSupply\":true,\"Temperature\":21,\"CameraMode\":0}";
        public string Ip { get; private set; }
        public string NetMask { get; private set; } = "255.0.0.0";
        public string Gateway { get; private set; } = "127.0.0.1";
        public int CameraReloads { get; private set; }
        /// <summary>The reply to get_net_conf in place of the settings held, when set.</summary>
        public string NetConfig { get; set; }

        public void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _socket.Close();
        }

        private void Run()
        {
            while (true)
            {
                try
                {
                    var sender = new IPEndPoint(IPAddress.Any, 0);
                    Answer(Encoding.ASCII.GetString(_socket.Receive(ref sender)).Trim('\0', '\r', '\n'), sender.Address);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private void Answer(string command, IPAddress sender)
        {
            if (command == "get_condition")
            {
                Reply(State, sender, StatePort);
            }
            else if (command == "synenor_system_echo" || command == "restart_camera")
            {
                CameraReloads += command == "restart_camera" ? 1 : 0;
                Reply("OK\r\n", sender, ReplyPort);
            }
            else if (command == "get_net_conf")
            {
                Reply(NetConfig ?? string.Format("{{\"Ip\":\"{0}\",\"Msk\":\"{1}\",\"Gw\":\"{2}\"}}", Ip, NetMask, Gateway), sender, ReplyPort);
            }
            else if (command.StartsWith("set_net_conf&"))
            {
                foreach (var parameter in command.Split('&'))
                {
                    var pair = parameter.Split('=');
                    if (pair[0] == "ip") Ip = pair[1];
                    if (pair[0] == "m") NetMask = pair[1];
                    if (pair[0] == "gw") Gateway = pair[1];
                }
            }
        }

        private void Reply(string message, IPAddress address, int port)
        {
            var data = Encoding.ASCII.GetBytes(message);
            _socket.Send(data, data.Length, new IPEndPoint(address, port));
        }
    }
}
