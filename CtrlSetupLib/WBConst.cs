/*
 * Shared constants for timeouts, header layout and fixed buffer sizes, plus named command strings.
 */
using System.Runtime.InteropServices;

namespace CtrlSetupLib
{
    public static class WBConst
    {
        public const int VER_ITEM_CNT = 4;
        public const string FOLDER_RAMDISK = "/ramdisk";

        public const int CONNECTION_TIMEOUT = 10000;
        public const int CONNECTION_TIMEOUT_RESTART = 120 * 1000;
        public const int SHUTDOWN_WAIT = 30 * 1000;
        /// <summary>
        /// Used both to write and to parse the LM header field, so the two agree; it yields 23
        /// characters.
        /// </summary>
        public const string TIME_FORMAT = "yyyy/MM/dd HH:mm:ss:fff";

        /// <summary>
        /// Width of the EI header field; changing it changes the header line length of every new
        /// package.
        /// </summary>
        public const int EXTRA_SIZE = 11;

        public const int SIZE_VER = 32;
        public const int SIZE_PATH = 256;

        public const int CONNECTION_TIMEOUT_V = 30000;
        public const int CONNECTION_TIMEOUT_RESTART_V = 30000;

        public static ushort[] VER_RECOVERY_MODE = { 0, 9, 9, 9 };

        public static readonly int lParamSize = Marshal.SizeOf(typeof(uint));
    }

    public static class IP_CMD
    {
        public static string SYS_CONFIG = "SysConfig";
        public static string GET_PW_ENABLE = "@WBGetPassEna";
        public static string SET_PW_ENABLE = "@WBSetPassEna";
        public static string CLR_HOUR_ALL = "_ClrHour -99";
    }
}
