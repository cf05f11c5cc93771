// Stands in for a wireless irradiance meter, which can't be had here. Usage:
// DeviceStandIn.exe <udp port> <data folder>. Listens on 127.0.0.1 and answers each datagram
// "getbaselines,<device id>" with one datagram holding the text of <data folder>/<device id>.csv,
// or an empty one when the folder has no such file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DeviceStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, Convert.ToInt32(args[0])));
            while (true)
            {
                IPEndPoint remote = null;
                string[] request = Encoding.ASCII.GetString(udp.Receive(ref remote)).Split(',');
                if (request.Length != 2 || request[0] != "getbaselines")
                {
                    continue;
                }
                string device_file = Path.Combine(args[1], request[1] + ".csv");
                byte[] reply = File.Exists(device_file) ? File.ReadAllBytes(device_file) : new byte[0];
                udp.Send(reply, reply.Length, remote);
            }
        }
    }
}
