using System.Net;

namespace CtrlSetupLib
{
    /// <summary>
    /// Fixed endpoints per connection type; each address pairs with the Port constant of the same
    /// suffix.
    /// </summary>
    public static class ControllerAddress
    {
        public static readonly System.Net.IPAddress AddrRNDIS = new IPAddress(new byte[4] { 169, 254, 0, 10 });
        public static readonly System.Net.IPAddress AddrEthernet = new IPAddress(new byte[4] { 192, 168, 0, 1 });
        public static readonly System.Net.IPAddress AddrVirtual = new IPAddress(new byte[4] { 127, 0, 0, 1 });
        public static readonly int PortRNDIS = 10010;
        public static readonly int PortEthernet = 10100;
        public static readonly int PortVirtual = 10101;
    }
}
