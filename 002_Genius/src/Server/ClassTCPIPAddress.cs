/*
 * Wraps one IPAddress built from text; ClassTCPClient connects to it and Program hands one to the
 * server's init.
 */
using System;
using System.Net;

namespace Server
{
    public class ClassTCPIPAddress
    {
        public IPAddress address;

        /// <summary>
        /// Takes a dotted address or a host name; null when the name cannot be resolved.
        /// </summary>
        public static ClassTCPIPAddress getIPAddress(String Address)
        {
            try
            {
                IPAddress ip;
                if (!IPAddress.TryParse(Address, out ip))
                {
                    // For a host name the first IPv4 address wins, otherwise the first of any
                    // family. A name with no addresses makes [0] throw, which the catch turns into
                    // null.
                    ip = Array.Find(Dns.GetHostAddresses(Address), a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? Dns.GetHostAddresses(Address)[0];
                }
                return new ClassTCPIPAddress() { address = ip };
            }
            catch (Exception e)
            {
                Console.WriteLine("ClassTCPIPAddress::getIPAddress: Cannot resolve '" + Address + "': " + e.Message);
                return null;
            }
        }
    }
}
