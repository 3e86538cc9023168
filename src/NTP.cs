/*
 * Sets the device clock from an NTP server. It sends one 48-byte request over UDP port 123 and
 * waits up to three seconds for the reply. It then applies the server time, shifted by a number of
 * minutes. Any failure, such as a timeout, an unknown host or a short reply, gives false instead
 * of an exception.
 */
using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using Microsoft.SPOT.Hardware;

namespace WIFI
{
    public static class NTP
    {
        public static bool Time(string server, int offset)
        {
            try
            {
                using (var udp = new UdpClient(server, 123))
                {
                    var request = new byte[48];
                    request[0] = 0x1B;
                    udp.Send(request, request.Length);
                    // Set before Receive, so a silent server makes Receive throw after 3000 ms,
                    // which the catch turns into false.
                    udp.Client.ReceiveTimeout = 3000;
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    // Bytes 40 to 43 of the reply are the whole seconds of the server's transmit
                    // time since 1900, big-endian; the fraction bytes are ignored.
                    uint seconds = BinaryPrimitives.ReadUInt32BigEndian(udp.Receive(ref remote).AsSpan(40));
                    // The offset is in minutes, so 60 gives a clock one hour ahead of the server's
                    // UTC time.
                    Utility.SetLocalTime(new DateTime(1900, 1, 1).AddSeconds(seconds).AddMinutes(offset));
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
