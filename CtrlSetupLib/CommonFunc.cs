/*
 * Static helpers for a controller setup library. They turn result codes into localized messages
 * and decode Shift_JIS payload bytes into strings and four-part version numbers. They check and
 * convert IP and MAC address text, and sort IPv4 addresses against fixed private and global range
 * tables. They convert DateTime to and from a FILETIME value split into two halves, and build file
 * records that carry a 16-bit XOR checksum. The methods call each other in chains: CreateFileInfo
 * goes through CreateSpelFileInfo to the two CulcCheckSum overloads, the version parsers rely on
 * VerifyVersionFormat, and CapitalizeExtFolder calls CapitalizeExtFile for each file. The only
 * shared state is the two read-only range tables.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace CtrlSetupLib
{
    /// <summary>
    /// 共通関数クラス
    /// </summary>
    public static class CommonFunc
    {   
        /// <summary>
        /// プライベートIP範囲テーブル：以下の３種類を格納。
        /// 10.0.0.1～10.255.255.254
        /// 172.16.0.1～172.31.255.254.
        /// 192.168.0.1～192.168.255.254
        /// </summary>
        private static readonly uint[,] PRIVATE_IP_ADDR = new uint[,]
        {
            { 0x0A000001, 0x0AFFFFFE },
            { 0xAC100001, 0xAC1FFFFE },
            { 0xC0A80001, 0xC0A8FFFE },
        };
        /// <summary>
        /// グローバルIPアドレス範囲テーブル：以下の６種類を格納。
        /// 1.0.0.0 ～ 9.255.255.255   
        /// 11.0.0.0 ～ 126.255.255.255 
        /// 128.0.0.0 ～ 172.15.255.255   
        /// 172.32.0.0 ～ 191.255.255.255   
        /// 192.0.0.0 ～ 192.167.255.255
        /// 192.169.0.0 ～ 223.255.255.255 
        /// </summary>
        private static readonly uint[,] GLOBAL_IP_ADDR = new uint[,]
        {
            { 0x01000000, 0x09FFFFFF },
            { 0x0B000000, 0x7EFFFFFF },
            { 0x80000000, 0xAC0FFFFF },
            { 0xAC200000, 0xBFFFFFFF },
            { 0xC0000000, 0xC0A7FFFF },
            { 0xC0A90000, 0xDFFFFFFF },
        };

        /// <summary>
        /// Win32 call that fills the struct with the system's current time zone settings; callers
        /// must read the returned status value themselves.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetTimeZoneInformation(out TIME_ZONE_INFORMATION lpTimeZoneInformation);

        /// <summary>
        /// エラーコードのメッセージを取得する
        /// </summary>
        /// <param name="code">エラーコード</param>
        /// <returns>エラーメッセージ</returns>
        public static string GetErrorMessage(ResultCode code)
        {
            string msg = "";
            // Each known code maps to a localized resource string.
            switch(code)
            {
                case ResultCode.OK:                 msg = Properties.Resources.Msg_OK; break;
                case ResultCode.Error:              msg = Properties.Resources.Msg_Error; break;
                case ResultCode.Cancel:             msg = Properties.Resources.Msg_Cancel; break;
                case ResultCode.E_Connect:          msg = Properties.Resources.Msg_E_Connect; break;
                case ResultCode.E_NotConnected:     msg = Properties.Resources.Msg_E_NotConnected; break;
                case ResultCode.E_Send:             msg = Properties.Resources.Msg_E_Send; break;
                case ResultCode.E_Receive:          msg = Properties.Resources.Msg_E_Receive; break;
                case ResultCode.E_ReceiveTimeout:   msg = Properties.Resources.Msg_E_ReceiveTimeout; break;
                case ResultCode.E_ResponseMsg:      msg = Properties.Resources.Msg_E_ResponseMsg; break;
                case ResultCode.E_InvalidResData:   msg = Properties.Resources.Msg_E_InvalidResData; break;
                case ResultCode.E_PasswordRequired: msg = Properties.Resources.Msg_E_PasswordRequired; break;
                case ResultCode.E_AlreadyConnected: msg = Properties.Resources.Msg_E_AlreadyConnected; break;
                case ResultCode.E_ExecIpCmd:        msg = Properties.Resources.Msg_E_ExecIpCmd; break;
                case ResultCode.E_InvalidIpCmdResult: msg = Properties.Resources.MsgResult_E_InvalidIpCmdResult; break;
                case ResultCode.E_GetAuthSetting:   msg = Properties.Resources.Msg_E_GetAuthSetting; break;
                case ResultCode.E_InstallExec:      msg = Properties.Resources.Msg_ErrorInstallExec; break;
                case ResultCode.E_ControllerType:   msg = Properties.Resources.Msg_ErrorControllerType; break;
                case ResultCode.E_ControllerInitFailed: msg = Properties.Resources.Msg_ErrorControllerInitFailed; break;
                case ResultCode.E_TaskRunning:      msg = Properties.Resources.Msg_ErrorTaskRunning; break;
                case ResultCode.E_HardwareType:     msg = Properties.Resources.Msg_ErrorHardwareType; break;
                case ResultCode.E_FileOpen:         msg = Properties.Resources.Msg_E_FileOpen; break;
                case ResultCode.E_FileNotExist:     msg = Properties.Resources.Msg_ErrorFileNotExist; break;
                case ResultCode.E_FileRead:         msg = Properties.Resources.Msg_E_FileRead; break;
                case ResultCode.E_FileWrite:        msg = Properties.Resources.Msg_E_FileWrite; break;
                case ResultCode.E_FileRename:       msg = Properties.Resources.Msg_E_FileRename; break;
                case ResultCode.E_FolderCreate:     msg = Properties.Resources.Msg_ErrorFolderCreate; break;
                case ResultCode.E_FolderNotExist:   msg = Properties.Resources.Msg_E_FolderNotExist; break;
                case ResultCode.E_FolderNotEmpty:   msg = Properties.Resources.Msg_E_FolderNotEmpty; break;
                case ResultCode.E_SignFile:         msg = Properties.Resources.Msg_E_SignFile; break;
                case ResultCode.E_UnsignFile:       msg = Properties.Resources.Msg_E_UnsignFile; break;
                case ResultCode.E_Unzip:            msg = Properties.Resources.Msg_E_Unzip; break;
                case ResultCode.E_TarExtruct:       msg = Properties.Resources.Msg_E_TarExtruct; break;
                case ResultCode.E_NoRobot:          msg = Properties.Resources.Msg_E_NoRobot; break;
                case ResultCode.E_Unpack:           msg = Properties.Resources.Msg_E_Unpack; break;
                case ResultCode.E_CheckSum:         msg = Properties.Resources.Msg_E_CheckSum; break;
                case ResultCode.E_Format:           msg = Properties.Resources.Msg_E_Format; break;
                case ResultCode.E_FileDesc:         msg = Properties.Resources.Msg_E_FileDesc; break;
                case ResultCode.E_PackFileVer:      msg = Properties.Resources.Msg_E_PackFileVer; break;
                // $"{code}" prints the enum member name, or the plain number if the value is not a
                // defined member.
                default:                            msg = $"ERROR {code}"; break;
            }
            return msg;
        }

        /// <summary>
        /// lParamのArrayをAsciiのStringに変換する
        /// </summary>
        /// <param name="array">lParam（バイト配列）</param>
        /// <returns>文字列</returns>
        public static string lParamArrayToString(in byte[] array)
        {
            string str = "";
            // Decoding always yields at least one element, so an empty or all-NUL buffer gives ""
            // here.
            string[] astr = lParamArrayToStringArray(in array);
            if (astr.Length > 0)
            {
                str = astr[0];
            }
            return str;
        }
        /// <summary>
        /// lParamのArrayをAsciiのStringArrayに変換する
        /// </summary>
        /// <param name="array">lParam（バイト配列）</param>
        /// <returns>文字列配列</returns>
        public static string[] lParamArrayToStringArray(in byte[] array)
        {
            // Trailing NUL padding is stripped first, and interior NULs then separate the strings,
            // so bytes "AB\0CD\0\0" give ["AB","CD"] and "A\0\0B" gives ["A","","B"].
            return Encoding.GetEncoding("Shift_JIS").GetString(array).TrimEnd('\0').Split('\0');
        }

        /// <summary>
        /// lParamのArrayからバージョン文字列（"n.n.n.n"）に変換する。
        /// </summary>
        /// <param name="array">バージョン文字列（バイト配列）</param>
        /// <returns>バージョン文字列（"n.n.n.n" ）</returns>
        public static string lParamArrayToVersion(in byte[] array)
        {
            // An empty array returns "" before any decoding takes place.
            if (array.Length == 0)
            {
                return "";
            }
            string verStr = lParamArrayToString(in array);
            // Trimming comes before the check because the pattern rejects leading or trailing
            // blanks.
            verStr = verStr.Trim();
            // フォーマットチェック
            if (!VerifyVersionFormat(verStr))
            {
                return "";
            }
            // Only spaces are removed and commas stay, so " 1 . 2,3 .4" comes back as "1.2,3.4".
            return verStr.Replace(" ","");
        }

        /// <summary>
        /// バージョン文字列（"n.n.n.n"）をushort x4のバージョン配列に変換する。
        /// </summary>
        /// <param name="str">バージョン文字列（"n.n.n.n"）</param>
        /// <returns>ushortのバージョン配列</returns>
        public static ushort[] VersionFromString(in string str)
        {
            // Malformed text gives an all-zero array of the usual length instead of throwing.
            if (!VerifyVersionFormat(str))
            {
                return new ushort[WBConst.VER_ITEM_CNT];
            }
            // Dots and commas both count as separators, matching the pattern, which also
            // guarantees exactly four items.
            string[] items = str.Split('.', ',');
            ushort[] ver = new ushort[WBConst.VER_ITEM_CNT];
            for (int i = 0; i < WBConst.VER_ITEM_CNT; ++i)
            {
                // ushort.Parse accepts the spaces the pattern allows around separators, but a
                // component above 65535 passes the pattern and makes Parse throw
                // OverflowException.
                ver[i] = ushort.Parse(items[i]);
            }
            return ver;
        }
        /// <summary>
        /// ushort x4 のバージョン配列をバージョン文字列（"n.n.n.n"）に変換する。
        /// </summary>
        /// <param name="ver">ushort x4 のバージョン配列</param>
        /// <returns>バージョン文字列（"n.n.n.n"）</returns>
        public static string VersionToString(in ushort[] ver)
        {
            if(ver == null)
            {
                return "";
            }
            // Null or an array of the wrong length returns "" rather than throwing.
            if( ver.Length != WBConst.VER_ITEM_CNT)
            {
                return "";
            }
            string str = "";
            foreach(ushort v in ver)
            {
                str += $"{v:D}.";
            }
            str = str.TrimEnd('.');
            return str;
        }
        /// <summary>
        /// バージョン配列（ushort x4） を比較する。
        /// </summary>
        /// <param name="ver1">バージョン1</param>
        /// <param name="ver2">バージョン2</param>
        /// <returns>1 = ver1 > ver2, 0 = ver1 == ver2, -1 = ver1 < ver2</returns>
        public static int ConmpareVersion(in ushort[] ver1, in ushort[] ver2)
        {
            // Elements are compared from the first onward and the first difference decides, so
            // {1,2,0,0} against {1,1,9,9} returns 1 at index 1; both arrays must be non-null and
            // hold at least VER_ITEM_CNT items.
            for(int i=0; i < WBConst.VER_ITEM_CNT; ++i)
            {
                if(ver1[i] < ver2[i])
                {
                    return -1;
                }
                if(ver1[i] > ver2[i])
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// バージョン文字列（"n.n.n.n")のフォーマットを検証する。
        /// </summary>
        /// <param name="str">バージョン文字列（"n.n.n.n")</param>
        /// <returns>true = 正常, false = 異常</returns>
        public static bool VerifyVersionFormat(string str)
        {
            // The pattern wants digits, then three groups of optional spaces, a '.' or ',' and
            // more digits, with nothing before or after; a null string makes Regex.IsMatch throw
            // ArgumentNullException.
            string pattern = @"^\d+(\ *[\.,\,]\ *\d+){3}$";
            if (!Regex.IsMatch(str, pattern))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// IPアドレス文字列をフォーマットを検証する。
        /// </summary>
        /// <param name="str">IPアドレス文字列</param>
        /// <returns>true = 正常, false = 異常</returns>
        public static bool VerifyIPAddress(string str)
        {
            try
            {
                // The pattern only limits each part to one to three digits, so IPAddress.Parse
                // makes the final decision and its FormatException maps to false.
                string pattern = @"^\d{1,3}(\ *[\.,\,]\ *\d{1,3}){3}$";
                if (!Regex.IsMatch(str, pattern))
                {
                    return false;
                }
                System.Net.IPAddress.Parse(str);
                return true;
            }
            catch(System.FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// MACアドレス文字列のフォーマットを検証する。
        /// 以下の３パターンの検査を行う。
        /// ①2桁の16進数6個を"-(ハイフン)"でつないだ文字列
        ///  (例) xx-xx-xx-xx-xx-xx
        /// ②2桁の16進数6個を":(コロン)"でつないだ文字列
        ///  (例) xx:xx:xx:xx:xx:xx
        /// ③12桁の16進数文字列
        ///  (例) xxxxxxxxxxxx
        /// </summary>
        /// <param name="str">MACアドレス文字列</param>
        /// <returns>true = 正常, false = 異常</returns>
        public static bool VerifyMacAddressFormat(string str)
        {
            // The first form is the one the system returns, hyphen-separated.
            string[] patterns =
                {
                    "^[0-9,A-F,a-f]{2}([-][0-9,A-F,a-f]{2}){5}$",  // システムからの戻り値
                    "^[0-9,A-F,a-f]{2}([:][0-9,A-F,a-f]{2}){5}$",
                    "^[0-9,A-F,a-f]{12}$",
                };
            // Input matching any one of the three forms is accepted.
            foreach(string pattern in patterns)
            {
                if (Regex.IsMatch(str, pattern))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// MACアドレス文字列をPhysicalAddressに変換する。
        /// </summary>
        /// <param name="str">MACアドレス文字列（BTCTRLのfind_coreで取得した形式）</param>
        /// <returns>PhysicalAddress</returns>
        public static PhysicalAddress MacAddressFromString(string str)
        {
            // Text that fails validation becomes PhysicalAddress.None rather than an exception.
            if (!VerifyMacAddressFormat(str))
            {
                return PhysicalAddress.None;
            }
            // コロンをハイフンに変換する
            str = str.Replace(':', '-');
            // Colons become hyphens and letters are upper-cased, giving the hyphenated upper-case
            // form that PhysicalAddress.Parse accepts; the 12-digit form only changes case.
            str = str.ToUpper();
            return PhysicalAddress.Parse(str);
        }

        /// <summary>
        /// PhysicalAddressをMACアドレス文字列に変換する。
        /// </summary>
        /// <param name="macAddr">MACアドレス</param>
        /// <returns>MACアドレス文字列（xx-xx-xx-xx-xx-xx）</returns>
        public static string MacAddressToString(PhysicalAddress macAddr)
        {
            if(macAddr == null)
            {
                return "";
            }
            string str = "";
            // Each byte is written as two upper-case hex digits followed by a hyphen, and the
            // trailing hyphen is trimmed; PhysicalAddress.None has no bytes and gives "".
            foreach (byte b in macAddr.GetAddressBytes())
            {
                str += $"{b:X2}-";
            }
            str = str.TrimEnd('-');
            return str;
        }

        /// <summary>
        /// プライベートアドレスかを判定する
        /// </summary>
        /// <param name="addr">IPアドレス</param>
        /// <returns>true = プライベートアドレス</returns>
        public static bool IsPrivateAddress(IPAddress addr)
        {
            uint ip = 0;
            foreach (byte b in addr.GetAddressBytes())
            {
                ip = (ip << 8) + b;
            }
            for (int i = 0; i < PRIVATE_IP_ADDR.GetLength(0); ++i)
            {
                if ((PRIVATE_IP_ADDR[i, 0] <= ip) && (ip <= PRIVATE_IP_ADDR[i, 1]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// グローバルアドレスかを判定する
        /// </summary>
        /// <param name="addr">IPアドレス</param>
        /// <returns>true = グローバルアドレス</returns>
        public static bool IsGlobalAddress(IPAddress addr)
        {
            uint ip = 0;
            foreach (byte b in addr.GetAddressBytes())
            {
                ip = (ip << 8) + b;
            }
            for(int i = 0; i < GLOBAL_IP_ADDR.GetLength(0); ++i)
            {
                if ((GLOBAL_IP_ADDR[i, 0] <= ip) && (ip <= GLOBAL_IP_ADDR[i, 1]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// System.DateTimeをSPEL_TIMEに変換する
        /// </summary>
        /// <param name="time">時刻</param>
        /// <returns>SPEL_TIME</returns>
        public static SPEL_TIME ToSpelTime(DateTime time)
        {
            SPEL_TIME spel = new SPEL_TIME();
            // ToFileTime gives 100-ns ticks since 1601 UTC from a local DateTime, and throws for
            // times earlier than that.
            long ft = time.ToFileTime();
            // The 64-bit tick count is split into high and low 32-bit halves.
            spel.dwHighDateTime = (uint)(ft >> 32);
            spel.dwLowDateTime = (uint)(ft);
            return spel;
        }

        /// <summary>
        /// SPEL_TIMEをSystem.DateTimeに変換する
        /// </summary>
        /// <param name="spel">SPEL_TIME</param>
        /// <returns>時刻</returns>
        public static DateTime FromSpelTime(SPEL_TIME spel)
        {
            // The high half is widened to long before shifting and the unsigned low half is added,
            // which rebuilds the tick count; FromFileTime returns local time.
            return DateTime.FromFileTime(((long)spel.dwHighDateTime << 32) + spel.dwLowDateTime);
        }

        /// <summary>
        /// The hi value fills the upper 16 bits, so lo=0x0001 and hi=0x0002 give 0x00020001.
        /// </summary>
        public static uint MakeUInt32(ushort lo, ushort hi) { return lo + ((uint)hi << 16); }
        /// <summary>
        /// lo=0x34 and hi=0x12 give 0x1234.
        /// </summary>
        public static ushort MakeUInt16(byte lo, byte hi) { return (ushort)(lo + (hi << 8)); }

        /// <summary>
        /// SPEL_FILE_INFOオブジェクトの生成
        /// </summary>
        /// <param name="file">ファイルパス</param>
        /// <param name="info">生成するオブジェクト</param>
        /// <returns>OK</returns>
        public static unsafe ResultCode CreateSpelFileInfo(in string file, out SPEL_FILE_INFO info)
        {
            // The record is created first so the out parameter is set on every return path,
            // including failures that leave it only partly filled.
            info = new SPEL_FILE_INFO();
            // 属性の取得
            try
            {
                FileAttributes attr = File.GetAttributes(file);
                info.dwAttr = (uint)attr;
                // ファイルサイズ
                FileInfo fi = new FileInfo(file);
                // The (uint) cast drops the high bits of lengths of 4 GiB or more.
                info.dwFileSize = (uint)fi.Length;
            }
            catch
            {
                // Any exception while reading attributes or size is reported as a read error.
                return ResultCode.E_FileRead;
            }
            // チェックサムの計算
            ResultCode ret = CulcCheckSum(in file, out info.wCheckSum);
            if (ret != ResultCode.OK)
            {
                return ret;
            }
            // The extension field is set to an empty NUL-terminated string; the timestamp reads
            // that follow are outside the try, so their exceptions reach the caller.
            info.cExt[0] = 0;
            // 作成日時
            info.tCreation = ToSpelTime(File.GetCreationTime(file));
            // 最終更新日時
            info.tLastWrite = ToSpelTime(File.GetLastWriteTime(file));
            // 最終アクセス
            info.tLastAccess = ToSpelTime(File.GetLastAccessTime(file));

            return ResultCode.OK;
        }

        /// <summary>
        /// 送信ファイル情報（WBP_FILE_INFO）の生成
        /// </summary>
        /// <param name="file">ファイルパス</param>
        /// <param name="dstPath">コントローラ上のパス</param>
        /// <param name="info">生成するオブジェクト</param>
        /// <returns>OK</returns>
        public static ResultCode CreateFileInfo(in string file, in string dstPath, out WBP_FILE_INFO info)
        {
            // cPath is set before the file is examined, so it is filled even when the nested
            // record fails.
            info = new WBP_FILE_INFO();
            info.cPath = dstPath;
            return CreateSpelFileInfo(in file, out info.info);
        }

        /// <summary>
        /// ファイルのチェックサムを計算する
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="checksum">算出したチェックサム</param>
        /// <returns></returns>
        public static ResultCode CulcCheckSum(in string filePath, out ushort checksum)
        {
            checksum = 0;
            // ファイルからデータを読み出す
            try
            {
                // The using block closes the stream on every path, including an early return.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    ResultCode ret = CulcCheckSum(in fs, out checksum);
                    if (ret != ResultCode.OK)
                    {
                        return ret;
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // Only a missing file maps to E_FileOpen; other failures, such as a missing folder
                // or denied access, fall through to E_FileRead.
                return ResultCode.E_FileOpen;
            }
            catch
            {
                return ResultCode.E_FileRead;
            }
            return ResultCode.OK;
        }
        /// <summary>
        /// ファイルストリームのチェックサムを計算する
        /// </summary>
        /// <param name="fs">ファイルストリーム</param>
        /// <param name="checksum">算出したチェックサム</param>
        /// <param name="offset">開始オフセット</param>
        /// <returns></returns>
        public static ResultCode CulcCheckSum(in FileStream fs, out ushort checksum, int offset = 0)
        {
            checksum = 0;
            // ファイルからデータを読み出す
            try
            {
                // The offset only sets where reading starts; the checksum covers the bytes read
                // from that point on.
                fs.Seek(offset, SeekOrigin.Begin);
                int len = (int)fs.Length;
                while (len > 0)
                {
                    // Chunks are at most 20960 bytes, which is even, so only the last chunk can
                    // have an odd length.
                    int read_size = Math.Min(20960, len);
                    // An odd chunk gets one zero byte added, so its last byte counts as the low
                    // byte of a word whose high byte is zero.
                    byte[] list = new byte[read_size + (read_size % 2)]; // 16bitping読み込みなので、データ長を偶数に
                    fs.Read(list, 0, read_size);
                    len -= read_size;
                    for (int j = 0; j < list.Length; j += 2)
                    {
                        // Bytes pair little-endian into words that are XORed together, so bytes 01
                        // 02 03 give 0x0201 ^ 0x0003 = 0x0202.
                        ushort data = (ushort)(list[j] + (list[j + 1] << 8));  // データを16bitに結合
                        checksum ^= data; // 16bit単位でXOR演算
                    }
                }
            }
            catch
            {
                return ResultCode.E_FileRead;
            }
            return ResultCode.OK;
        }

        /// <summary>
        /// コントローラ情報からファイル展開用のフォルダ名（パス）を取得する。
        /// </summary>
        /// <param name="info">コントローラ情報</param>
        /// <returns></returns>
        public static string GetFWDataFolderName(in HWINFO info)
        {
            return GetFolderName(info.MibID, info.DbID);
        }
        /// <summary>
        /// ＭＩＢＩＤ，ＤＢＩＤからファイル展開用のフォルダ名（パス）を取得する。
        /// </summary>
        /// <param name="mid">ＭＩＢＩＤ</param>
        /// <param name="db">ＤＢＩＤ</param>
        /// <returns></returns>
        public static string GetFolderName(uint mid, uint db)
        {
            // The first ID is shifted into the upper 16 bits and the second added, then written in
            // decimal, so mid=2 and db=5 give 131077; bits of mid above 16 are lost.
            uint key = (mid << 16) + db;
            return $"{key}";
        }

        /// <summary>
        /// ファイルの拡張子を大文字にする
        /// </summary>
        /// <param name="file">ファイルまでのパス</param>
        /// <returns></returns>
        public static ResultCode CapitalizeExtFile(string file)
        {
            if (!System.IO.File.Exists(file))
            {
                // A missing file is reported before any rename is tried.
                return ResultCode.E_FileNotExist;
            }
            // GetExtension includes the dot, and a file with no extension gives "", which equals
            // its upper-case form and returns OK untouched.
            string extLower = System.IO.Path.GetExtension(file);
            string extUpper = extLower.ToUpper();
            if(extLower == extUpper)
            {
                return ResultCode.OK;
            }
            try
            {
                // 拡張子を大文字にしたファイル名を作成する
                string to = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), System.IO.Path.GetFileNameWithoutExtension(file) + extUpper);
                // Only the extension changes case; the directory and base name stay as they were,
                // and any exception maps to E_FileRename.
                System.IO.File.Move(file, to);
            }
            catch
            {
                return ResultCode.E_FileRename;
            }
            return ResultCode.OK;
        }
        /// <summary>
        /// Renames the extension of every file in the folder, and by default in all its subfolders,
        /// to upper case; folder names stay as they are. It stops at the first file that fails and
        /// returns that file's code, and files already renamed stay renamed.
        /// </summary>
        public static ResultCode CapitalizeExtFolder(string folder, bool recursive = true)
        {
            if(!System.IO.Directory.Exists(folder))
            {
                return ResultCode.E_FolderNotExist;
            }
            try
            {
                // フォルダ内のファイルを取得
                SearchOption opt = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // GetFiles returns the full list before any rename, so renaming cannot disturb the
                // walk.
                var files = System.IO.Directory.GetFiles(folder, "*", opt);
                ResultCode ret;
                foreach (string file in files)
                {
                    ret = CapitalizeExtFile(file);
                    if (ret != ResultCode.OK)
                    {
                        return ret;
                    }
                }
            }
            catch
            {
                // Exceptions while listing the folder map to E_FileRead.
                return ResultCode.E_FileRead;
            }

            return ResultCode.OK;
        }

        public static string GetWBMsgName(uint msg)
        {
            if(Enum.IsDefined(typeof(WBMSG), msg))
            {
                // A value that is a defined WBMSG member returns its name; any other value gives a
                // fallback such as "WBMsg_999".
                return Enum.GetName(typeof(WBMSG), msg);
            }
            return $"WBMsg_{msg}";
        }
    }
}
