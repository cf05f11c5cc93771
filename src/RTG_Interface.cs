using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace EVTANEX
{
    /// <summary>
    /// The link to one wireless device, at one address and UDP port of the wireless device list.
    /// </summary>
    class RTG_Interface
    {
        private string ip_address;
        private string udp_port;

        public RTG_Interface(string ip_address_in, string udp_port_in)
        {
            ip_address = ip_address_in;
            udp_port = udp_port_in;
        }

        /// <summary>
        /// Asks the device for its stored baselines and returns the reply's lines: 257 "label,value"
        /// lines a baseline, each starting with an "Add On" line. Returns 1 on any failure,
        /// including no reply within a few seconds.
        /// </summary>
        public int getbaselines(string device_id, ref List<string> baseline_data)
        {
            try
            {
                using (UdpClient udp = new UdpClient())
                {
                    udp.Client.ReceiveTimeout = 3000;
                    udp.Connect(ip_address, Convert.ToInt32(udp_port));
                    byte[] request = Encoding.ASCII.GetBytes("getbaselines," + device_id);
                    udp.Send(request, request.Length);
                    IPEndPoint remote = null;
                    string reply = Encoding.ASCII.GetString(udp.Receive(ref remote));
                    baseline_data = new List<string>(reply.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            catch
            {
                return 1;   //no device at this address or no reply
            }
            return 0;
        }
    }
}
