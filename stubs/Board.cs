// Stand-in for the board, a device, and its RS9110 WiFi. No radio: the
// network in range is the setting WIFI_IN_RANGE, as "SSID=RSSI".
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

namespace Microsoft.SPOT
{
    public class EventArgs : System.EventArgs { }

    public static class Debug
    {
        public static void Print(string text) => System.Console.WriteLine(text);
    }
}

namespace Microsoft.SPOT.Hardware
{
    public static class Cpu
    {
        public enum Pin { }
    }

    public static class SPI
    {
        public enum SPI_module
        {
            SPI1,
            SPI2
        }
    }

    public static class Utility
    {
        /// <summary>
        /// Only prints the time, unlike NETMF's Utility.SetLocalTime, which sets the device clock.
        /// </summary>
        public static void SetLocalTime(System.DateTime time) => Debug.Print("Clock set to " + time);
    }
}

namespace GHI.Premium.Net
{
    public class WiFiNetworkInfo
    {
        public int RSSI;
    }

    public class NetworkInterfaceExtension
    {
        public delegate void NetworkAddressChangedEventHandler(object sender, EventArgs e);
        public NetworkAddressChangedEventHandler NetworkAddressChanged;
        public string IPAddress;
        public NetworkInterfaceExtension NetworkInterface => this;
        public void EnableStaticIP(string ip, string mask, string gateway) => IPAddress = ip;
        /// <summary>
        /// Does nothing here, unlike the GHI method, which routes the networking stack through the
        /// given interface.
        /// </summary>
        public static void AssignNetworkingStackTo(NetworkInterfaceExtension nic) { }
    }

    public class WiFiRS9110 : NetworkInterfaceExtension
    {
        public delegate void WirelessConnectivityChangedEventHandler(object sender, WirelessConnectivityEventArgs e);
        public WirelessConnectivityChangedEventHandler WirelessConnectivityChanged;
        public bool IsOpen;
        public WiFiRS9110(SPI.SPI_module spi, Cpu.Pin cs, Cpu.Pin irq, Cpu.Pin reset, uint khz) { }
        public void Open() => IsOpen = true;

        public WiFiNetworkInfo[] Scan(string ssid)
        {
            var inRange = (System.Environment.GetEnvironmentVariable("WIFI_IN_RANGE") + "").Split('=');
            return inRange[0] != ssid ? new WiFiNetworkInfo[0] : new[] { new WiFiNetworkInfo { RSSI = int.Parse(inRange[1]) } };
        }

        /// <summary>
        /// The passphrase is ignored and joining always succeeds, raising both events at once,
        /// unlike the real module.
        /// </summary>
        public void Join(WiFiNetworkInfo network, string passphrase)
        {
            WirelessConnectivityChanged(this, new WirelessConnectivityEventArgs { NetworkInformation = network });
            NetworkAddressChanged(this, new EventArgs());
        }

        public class WirelessConnectivityEventArgs
        {
            public WiFiNetworkInfo NetworkInformation;
        }
    }
}
