/*
 * One IPv4 address of a network interface, recorded by App.FindAdapter along with the interface's
 * name and description.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

namespace DeviceAPP
{
    internal class ICUIFAdapter
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string IPAddress { get; set; }
    }
}
