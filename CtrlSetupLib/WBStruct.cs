using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace CtrlSetupLib
{
    /// <summary>
    /// WBMSGヘッダ（この後ろに lParam が続く）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WBMsg
    {
        /// <summary>
        /// Pack = 1 gives a 16-byte header with no padding: cookie at 0, sequence at 2, msgNum at
        /// 4, wParam at 8 and sizeLP at 12. WBMsgQueue depends on this order.
        /// </summary>
        public UInt16 cookie;
        public UInt16 sequence;
        public UInt32 msgNum;
        public UInt32 wParam;
        /// <summary>lParamのサイズ（0 = 4バイトの値）</summary>
        public UInt32 sizeLP;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HWINFO
    {
        public uint MibID;
        public uint DbID;
    }

    /// <summary>
    /// FILETIME形式の時刻
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SPEL_TIME
    {
        /// <summary>
        /// The low then the high 32 bits of a 64-bit FILETIME value, 8 bytes in all.
        /// </summary>
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct SPEL_FILE_INFO
    {
        /// <summary>
        /// Packed to 36 bytes: 4 + 4 + 2 + 2 + 3 × 8. Field order is the binary layout.
        /// </summary>
        public uint dwAttr;
        public uint dwFileSize;
        public ushort wCheckSum;
        public fixed byte cExt[2];
        public SPEL_TIME tCreation;
        public SPEL_TIME tLastWrite;
        public SPEL_TIME tLastAccess;
    }

    /// <summary>
    /// Win32 の TIME_ZONE_INFORMATION（SYSTEMTIME は WORD x8）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct TIME_ZONE_INFORMATION
    {
        /// <summary>
        /// Default packing. Each name takes 32 UTF-16 chars (64 bytes) and each SYSTEMTIME takes 8
        /// WORDs (16 bytes), so the total is 4 + 64 + 16 + 4 + 64 + 16 + 4 = 172 bytes.
        /// </summary>
        public int Bias;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] StandardDate;
        public int StandardBias;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public ushort[] DaylightDate;
        public int DaylightBias;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WBP_DATE_INFO
    {
        /// <summary>
        /// Not packed, but both members are 4-byte aligned, so there is no padding: 8 + 172 = 180
        /// bytes.
        /// </summary>
        public SPEL_TIME time;
        public TIME_ZONE_INFORMATION zone;
    }

    /// <summary>
    /// 転送ファイルの情報とコントローラ上のパス
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct WBP_FILE_INFO
    {
        public SPEL_FILE_INFO info;
        /// <summary>
        /// An ANSI buffer of SIZE_PATH bytes that includes the terminator. Longer paths are
        /// truncated when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = WBConst.SIZE_PATH)]
        public string cPath;
    }

    /// <summary>
    /// IPアドレスとサブネットマスク（ネットワークバイトオーダー）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct WBP_ADDR_INFO
    {
        public uint dwAddress;
        public uint dwMask;
    }

    /// <summary>
    /// IPコマンドの実行結果
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ERRHIST
    {
        public int errcode;
    }

    #region パッケージファイル

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct WBPACK_INFO
    {
        /// <summary>
        /// Fixed buffers keep the packed on-disk layout. Field order must match the package header.
        /// </summary>
        public fixed byte cVersion[WBConst.SIZE_VER];
        public SPEL_TIME establishedDate;
        public uint licenseFree;
        public uint dwMib;
        public uint dwDb;
        public fixed byte cRootFolder[WBConst.SIZE_PATH];
        public uint dwFileNum;
        public int lPosNKbin;
        public int lPosInit;
        public int lPosGeneral;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct WBPACK_FILE_INFO
    {
        public SPEL_FILE_INFO Description;
        public fixed byte cName[WBConst.SIZE_PATH];
        public uint dwOffset;
    }

    /// <summary>
    /// リリース情報ファイル（RELEASE_INFO）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct RELEASE_INFO
    {
        /// <summary>
        /// ReleaseInfoBin.Load reads exactly this struct's size: SIZE_VER + 8 + 4 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = WBConst.SIZE_VER)]
        public string cVersion;
        public SPEL_TIME establishedDate;
        public uint licenseFree;
    }

    /// <summary>
    /// パッケージファイル先頭のテキストヘッダ
    /// </summary>
    public struct CommonFileHeader
    {
        public string fileDesc;
        public ushort majorVersion;
        public ushort minorVersion;
        public DateTime lastModify;
        public uint fileSize;
        public int checkSum;
        public PhysicalAddress macAddr;
        public string extra;
    }

    public struct PackInfo
    {
        public ushort[] version;
        public DateTime establishedDate;
        public ushort licenseFree;
        public uint mibID;
        public uint dbID;
        public string rootPath;
        public uint fileCount;
        public int posGeneral;
    }

    public struct PackedFileInfo
    {
        public SPEL_FILE_INFO Description;
        public string name;
        public uint offset;
    }

    #endregion
}
