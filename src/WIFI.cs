/*
 * Brings up a WiFi module on SPI2, joins a fixed network and, once an address is assigned, starts
 * a shell on port 23 that checks logins against two fixed accounts. The constructor must run
 * first, because it stores the shared event queue and creates the module that every static member
 * uses. Start_WIFI_Network then opens the module, wires the two event handlers, hands the
 * networking stack to the module and calls JoinNetwork. Progress goes out as INTERNET_JOINED,
 * INTERNET_READY and INTERNET_CONNECTED signals on the queue.
 */
using System;
using Microsoft.SPOT;
using GHI.Premium.Net;
using Microsoft.SPOT.Hardware;

namespace WIFI
{
    public class WiFi
    {
        #region Vars
            /// <summary>
            /// These fields are static, so constructing a second instance replaces both the queue
            /// and the module for every caller.
            /// </summary>
            private static HSM.SynchronizedEventQueue _anEventQ;
            private static WiFiRS9110 _wifi;
            private static bool _useDebug = false;
            private const Cpu.Pin WiFiChipSelectPin = (Cpu.Pin)10;
            private const Cpu.Pin WiFiInterruptPin = (Cpu.Pin)18;
            private const Cpu.Pin WiFiResetPin = (Cpu.Pin)20;
        #endregion
        public WiFi(HSM.SynchronizedEventQueue eq)
        {
            _anEventQ = eq;

            _wifi = new WiFiRS9110(SPI.SPI_module.SPI2,
            WiFiChipSelectPin,
            WiFiInterruptPin,
            WiFiResetPin,
            4000);
        }

        public static void Start_WIFI_Network()
        {
            
            // Open is skipped when the module is already open, but calling this method again still
            // attaches both event handlers a second time.
            if (!_wifi.IsOpen) 
                _wifi.Open();

            // Set wifi IP address to static
            _wifi.NetworkInterface.EnableStaticIP("203.0.113.58", "255.255.254.0", "203.0.113.1");
            _wifi.NetworkAddressChanged += new NetworkInterfaceExtension.NetworkAddressChangedEventHandler(wifi_NetworkAddressChanged);
            _wifi.WirelessConnectivityChanged += new WiFiRS9110.WirelessConnectivityChangedEventHandler(wifi_WirelessConnectivityChanged);

            NetworkInterfaceExtension.AssignNetworkingStackTo(_wifi);
            
            JoinNetwork();
        }
        public static void JoinNetwork()
        {
            try
            {
                // Only the first scan result is joined; a null or empty result posts no signal and
                // prints only when debugging is on.
                WiFiNetworkInfo[] networks = _wifi.Scan("OBVAREX WiFi");
                if (networks != null && networks.Length > 0)
                {
                    _wifi.Join(networks[0],"");

                    _anEventQ.Add(HSM.Signal.INTERNET_JOINED, 0, DateTime.Now.ToString());
                    if (_useDebug)
                    {
                        Debug.Print("***Joined to OBVAREX WiFi...");
                    }

                }
                else
                {
                    if (_useDebug)
                    {
                        Debug.Print("***OBVAREX WiFi was not found");
                    }

                }
            }
             catch  (Exception ex)
            {
                // Any failure in scanning or joining is swallowed here, so no signal reaches the
                // queue and, with _useDebug false, nothing is printed.
                if (_useDebug) { Debug.Print("!!! Exception : " + ex.Message); }
            }

        }   

        public static void wifi_NetworkAddressChanged(object sender, Microsoft.SPOT.EventArgs e)
        {
            // The time call finishes before INTERNET_READY is posted, so the posted timestamp is
            // read after it returns.
            NTP.Time("us.pool.ntp.org", -420);
                        
            _anEventQ.Add(HSM.Signal.INTERNET_READY, 0, DateTime.Now.ToString());
            
            RunServer();
        }
        public static void wifi_WirelessConnectivityChanged(object sender, WiFiRS9110.WirelessConnectivityEventArgs e)
        {
            
            string ip = _wifi.NetworkInterface.IPAddress;
            int rssi = e.NetworkInformation.RSSI;
            
            // The signal carries the current signal strength as its number and the interface's IP
            // address as its text.
            _anEventQ.Add(HSM.Signal.INTERNET_CONNECTED, rssi, ip);

        }

        private static void RunServer()
        {
            var Socket = new IntegratedSocket("", 23);
            var Shell = new ShellCore(Socket);
            Shell.OnDisconnected += new ShellCore.ConnectionStateChange(Shell_OnDisconnected);

            var Auth = new Auth(Shell);
            Auth.OnAuthorize += new Auth.IsAuthorized(Auth_OnAuthorize);

            ShellCommands.Bind(Shell);

            Shell.Start();
        }

        private static void Shell_OnDisconnected(ShellCore Shell, string RemoteAddress, DateTime Time)
        {
            // After a one-second pause the same shell is started again, so a new client can
            // connect once the last one leaves.
            System.Threading.Thread.Sleep(1000);
            Shell.Start();
        }

        private static bool Auth_OnAuthorize(ShellCore Shell, string Username, string Password, string RemoteAddress)
        {
            // Either of two fixed username and password pairs is accepted; any other pair prints a
            // message to the client and is refused.
            if (Username == "operator1" && Password == "<PASSWORD_1>") return true;
            if (Username == "operator2" && Password == "<PASSWORD_2>") return true;
            Shell.TelnetServer.Print("Answer correctly or you will be assimilated! :-)", false, false);
            return false;
        }

            
    }
}
