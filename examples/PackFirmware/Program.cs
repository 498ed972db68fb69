using System;
using System.Globalization;
using CtrlSetupLib;

namespace PackFirmware
{
    /// <summary>
    /// Packs a folder into a firmware package (Setup*.cdp) with PackFuncs.Pack.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Exit codes: 2 for bad usage, 1 when packing fails, 0 on OK.
            if (args.Length != 7)
            {
                Console.WriteLine("usage: PackFirmware <folder> <Setup*.cdp> <MIB> <DB> <n.n.n.n> <yyyy-MM-dd> <licence-free 0|1>");
                return 2;
            }

            // Only "1" means licence-free. A date not in yyyy-MM-dd, or a non-numeric MIB or DB,
            // throws instead of returning a code.
            var release = new ReleaseInfo()
            {
                version = CommonFunc.VersionFromString(args[4]),
                establishedDate = DateTime.ParseExact(args[5], "yyyy-MM-dd", CultureInfo.InvariantCulture),
                licenseFree = (args[6] == "1"),
            };
            ResultCode rc = PackFuncs.Pack(args[0], args[1], uint.Parse(args[2]), uint.Parse(args[3]), release);
            Console.WriteLine(rc);
            return rc == ResultCode.OK ? 0 : 1;
        }
    }
}
