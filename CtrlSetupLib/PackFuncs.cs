/*
 * Reads and writes the package format. A package is an ASCII header line, then a binary
 * WBPACK_INFO record, then one WBPACK_FILE_INFO record per file, then every file's bytes back to
 * back in the same order. Pack collects relative file names and writes these parts in that order,
 * then computes a checksum and rewrites the header line in place. Unpack checks the header and
 * checksum, reads the records, and extracts each file under a destination folder, rejecting names
 * that resolve outside it. Each step returns a ResultCode, and callers stop at the first one that
 * is not OK.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CtrlSetupLib
{
    public class PackFuncs
    {
        /// <summary>
        /// Packs every file under srcFolder, at any depth, and stores names relative to it. An
        /// empty srcFolder returns Error, and a failure while listing files returns E_FileRead.
        /// </summary>
        public static ResultCode Pack(
            string srcFolder, string packFile, in uint mib, in uint db, in ReleaseInfo releaseInfo = null)
        {
            ResultCode rc = ResultCode.OK;

            if (srcFolder.Length == 0)
            {
                return ResultCode.Error;
            }

            //srcFolderが\で終わっていない場合は終端に\をつける
            srcFolder = srcFolder.TrimEnd('\\');
            // Trimming first leaves exactly one separator, so "C:\src\\" and "C:\src" both become
            // "C:\src\".
            srcFolder += "\\";

            //pack対象のファイル名を取得
            string[] files;
            try
            {
                files = Directory.GetFiles(srcFolder, "*", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    // GetFiles returns paths that start with srcFolder, so cutting its length
                    // leaves the relative name; for example "C:\src\sub\a.txt" becomes
                    // "sub\a.txt".
                    files[i] = files[i].Substring(srcFolder.Length);
                }
            }
            catch
            {
                return ResultCode.E_FileRead;
            }

            rc = Pack(files, srcFolder, packFile, mib, db, releaseInfo);
            if (rc != ResultCode.OK)
            {
                return rc;
            }

            return ResultCode.OK;
        }

        public static ResultCode Pack(
            string[] files, string baseFolder, string packFile, in uint mib, in uint db, in ReleaseInfo releaseInfo = null)
        {
            ResultCode rc = ResultCode.OK;

            if (baseFolder.Length == 0)
            {
                return ResultCode.Error;
            }

            //baseFolderが\で終わっていない場合は終端に\をつける
            baseFolder = baseFolder.TrimEnd('\\');
            baseFolder += "\\";

            try
            {
                using (FileStream fs = new FileStream(packFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    //共通フォーマット情報の書き込み
                    CommonFileHeader fHeader = new CommonFileHeader();
                    fHeader.fileDesc = "ECSP";
                    fHeader.majorVersion = 2;
                    fHeader.minorVersion = 0;
                    // The checksum starts at zero; the real value is filled in after all data is
                    // written, and then the header line is written again.
                    fHeader.checkSum = 0;
                    fHeader.lastModify = DateTime.Now;
                    fHeader.macAddr = PhysicalAddress.None;
                    fHeader.extra = "".PadLeft(WBConst.EXTRA_SIZE, ' ');

                    int offset = 0;
                    // Writes the header line from byte 0, and offset receives its byte length.
                    // Every field has a fixed width, so the final rewrite keeps this length and
                    // does not overwrite the records behind it. With a 23-character timestamp and
                    // the all-zero MAC text, the line is 96 bytes.
                    rc = WriteCommonFileHeader(fs, fHeader, out offset);
                    if (rc != ResultCode.OK)
                    {
                        return rc;
                    }

                    //パッケージファイル情報の書き込み
                    PackInfo packInfo = new PackInfo();
                    if (releaseInfo != null)
                    {
                        packInfo.version = releaseInfo.version;
                        packInfo.establishedDate = releaseInfo.establishedDate;
                        packInfo.licenseFree = ((releaseInfo.licenseFree == true) ? (ushort)1 : (ushort)0);
                    }
                    else
                    {
                        packInfo.version = new ushort[4] { 0, 0, 0, 0 };
                        packInfo.establishedDate = DateTime.MinValue;
                        packInfo.licenseFree = 0;
                    }
                    packInfo.mibID = mib;
                    packInfo.dbID = db;
                    packInfo.rootPath = WBConst.FOLDER_RAMDISK;
                    packInfo.fileCount = (uint)files.Length;
                    packInfo.posGeneral = 0;
                    // WritePackageFileInfo does not seek. It relies on the stream position being
                    // just after the header line, and the file records that follow depend on the
                    // position in the same way.
                    rc = WritePackageFileInfo(fs, packInfo);
                    if (rc != ResultCode.OK)
                    {
                        return rc;
                    }

                    //ファイル情報の書き込み
                    uint fileDataOffset = (uint)(
                        offset +
                        Marshal.SizeOf(typeof(WBPACK_INFO)) +
                        (Marshal.SizeOf(typeof(WBPACK_FILE_INFO)) * files.Length));
                    // File data starts after the header line, the package record and one file
                    // record per file. Each later file's offset is the previous offset plus the
                    // previous file's size. Example: a 96-byte header, record sizes P and F, and
                    // files of 100 and 50 bytes give offsets 96+P+2F and 96+P+2F+100.
                    foreach (string f in files)
                    {
                        PackedFileInfo fInfo = new PackedFileInfo();
                        // The description filled here supplies dwFileSize, which advances
                        // fileDataOffset, and wCheckSum, which Unpack compares after extraction.
                        rc = CommonFunc.CreateSpelFileInfo(baseFolder + f, out fInfo.Description);
                        if (rc != ResultCode.OK)
                        {
                            return rc;
                        }

                        // Names are stored with a leading backslash so that Unpack can append them
                        // directly to the destination folder.
                        fInfo.name = "\\" + f;
                        fInfo.offset = fileDataOffset;
                        rc = WriteFileInfos(fs, fInfo);
                        if (rc != ResultCode.OK)
                        {
                            return rc;
                        }

                        fileDataOffset += fInfo.Description.dwFileSize;
                    }

                    //ファイルデータの書き込み
                    foreach (string f in files)
                    {
                        // Data must be appended in the same order as the records above, because
                        // each stored offset assumes this order. WriteFileData writes at the
                        // current stream position.
                        rc = WriteFileData(fs, baseFolder + f);
                        if (rc != ResultCode.OK)
                        {
                            return rc;
                        }
                    }

                    //ファイル共通情報の再書き込み (更新情報のみ)
                    ushort checkSum = 0;
                    // The checksum is computed only after all data is written, with the header
                    // length passed as offset. The header is then rewritten from byte 0 with this
                    // checksum and a new modify time.
                    rc = CommonFunc.CulcCheckSum(fs, out checkSum, offset);
                    if (rc != ResultCode.OK)
                    {
                        return rc;
                    }
                    fHeader.checkSum = checkSum;
                    fHeader.lastModify = DateTime.Now;
                    rc = WriteCommonFileHeader(fs, fHeader, out offset);
                    if (rc != ResultCode.OK)
                    {
                        return rc;
                    }
                }
            }
            catch (FileNotFoundException)
            {
                return ResultCode.E_FileOpen;
            }
            catch
            {
                return ResultCode.E_FileWrite;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// Extracts a package into dstFolder and lists the written paths. mib, db and release are
        /// set only after every file succeeds. On an early return they keep their zero or empty
        /// values, and list holds the files written so far.
        /// </summary>
        public static ResultCode Unpack(string srcFile, string dstFolder,
            out uint mib, out uint db, out ReleaseInfo release, out List<string> list)
        {
            ResultCode rc = ResultCode.OK;

            mib = 0;
            db = 0;
            release = new ReleaseInfo();
            list = new List<string>();

            try
            {
                //共通フォーマット情報のチェック
                CommonFileHeader fHeader;
                int offset = 0;
                // The header line is read through a separate reader on its own handle. Its length,
                // returned in offset, locates the binary records that follow.
                rc = ReadCommonFileHeader(srcFile, out fHeader, out offset);
                if (rc != ResultCode.OK)
                {
                    return rc;
                }
                // The package must carry the descriptor and the version 2.0 that Pack writes;
                // otherwise it is refused before any data is read.
                if (fHeader.fileDesc != "ECSP")
                {
                    return ResultCode.E_FileDesc;
                }
                if (fHeader.majorVersion != 2 || fHeader.minorVersion != 0)
                {
                    return ResultCode.E_PackFileVer;
                }

                using (FileStream fs = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
                {
                    ushort checkSum = 0;
                    // The checksum is computed from offset in the same way Pack computes it, and
                    // it must match the header value before anything is extracted.
                    rc = CommonFunc.CulcCheckSum(fs, out checkSum, offset);
                    if (rc != ResultCode.OK)
                    {
                        return rc;
                    }
                    if (checkSum != fHeader.checkSum)
                    {
                        return ResultCode.E_CheckSum;
                    }

                    //パッケージ情報の取得
                    PackInfo packInfo;
                    rc = ReadPackageFileInfo(fs, offset, out packInfo);
                    if (rc != ResultCode.OK)
                    {
                        return rc;
                    }

                    //pack前のファイル情報の取得
                    int pos = offset;
                    // The file records start right after the package record.
                    pos += Marshal.SizeOf(typeof(WBPACK_INFO));
                    PackedFileInfo[] fInfos;
                    rc = ReadFileInfos(fs, pos, packInfo.fileCount, out fInfos);
                    if (rc != ResultCode.OK)
                    {
                        return rc;
                    }

                    //ファイルデータの解凍
                    string dstRoot = Path.GetFullPath(dstFolder + "\\").TrimEnd('\\', Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // dstRoot is the full destination path ending in exactly one separator, for
                    // example "C:\tmp\x\", so the prefix test cannot match a sibling folder such
                    // as "C:\tmp\xy".
                    foreach (PackedFileInfo fInfo in fInfos)
                    {
                        string dstFile = dstFolder + fInfo.name;
                        // An entry whose name resolves outside dstRoot ends the unpack with
                        // E_Format; for example "\..\a.txt" resolves to "C:\tmp\a.txt". Files
                        // already extracted stay on disk.
                        if (!IsInsideFolder(dstRoot, dstFile))
                        {
                            return ResultCode.E_Format;
                        }
                        rc = ExtructFileData(fs, fInfo, dstFile);
                        if (rc != ResultCode.OK)
                        {
                            return rc;
                        }
                        list.Add(dstFile);
                    }

                    mib = packInfo.mibID;
                    db = packInfo.dbID;
                    release.version = packInfo.version;
                    release.establishedDate = packInfo.establishedDate;
                    release.licenseFree = (packInfo.licenseFree == 1);
                }
            }
            catch (FileNotFoundException)
            {
                return ResultCode.E_FileOpen;
            }
            catch
            {
                return ResultCode.E_FileWrite;
            }

            return ResultCode.OK;
        }

        //--------------------------------------------------------------------------------------

        private static bool IsInsideFolder(string rootFull, string path)
        {
            // The path must be strictly longer than the root and start with it, compared ignoring
            // case, so the root folder itself is rejected as a target.
            string full = Path.GetFullPath(path);
            return full.Length > rootFull.Length
                && full.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses the first text line of srcFile. The first field is four descriptor characters
        /// plus a two-digit major and a two-digit minor version, so "ECSP0200" gives "ECSP", 2 and
        /// 0. Later fields are recognised by a three-character prefix, and unknown prefixes are
        /// ignored. Any exception, including the null line of an empty file, returns E_FileRead.
        /// </summary>
        private static ResultCode ReadCommonFileHeader(
            string srcFile, out CommonFileHeader header, out int size)
        {
            header = new CommonFileHeader();
            size = 0;

            try
            {
                using (FileStream fs = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
                using (StreamReader sr = new StreamReader(fs, Encoding.ASCII))
                {
                    string str = sr.ReadLine();
                    // The +2 counts the CRLF ending, which ReadLine strips and
                    // WriteCommonFileHeader appends on every write.
                    size = str.Length + 2;
                    string[] strs = str.Split(',');
                    if (strs[0].Length != 8)
                    {
                        return ResultCode.E_Format;
                    }

                    header.fileDesc = strs[0].Substring(0, 4);
                    header.majorVersion = ushort.Parse(strs[0].Substring(4, 2));
                    header.minorVersion = ushort.Parse(strs[0].Substring(6, 2));
                    for (int i = 1; i < strs.Length; i++)
                    {
                        string head = strs[i].Substring(0, 3);
                        string value = strs[i].Substring(3);
                        switch (head)
                        {
                            case "LM:":
                                header.lastModify = DateTime.ParseExact(value, WBConst.TIME_FORMAT,
                                    System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            case "DS:":
                                header.fileSize = uint.Parse(value);
                                break;
                            case "CS:":
                                header.checkSum = int.Parse(value);
                                break;
                            case "MA:":
                                header.macAddr = CommonFunc.MacAddressFromString(value);
                                break;
                            case "EI:":
                                // Only NUL padding is stripped here; the space padding added on
                                // write is kept.
                                header.extra = value.TrimEnd('\0');
                                break;
                            default:
                                break;
                        }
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
        /// Builds the header line and writes it at byte 0, so a second call overwrites the first
        /// one in place. size is the line's ASCII byte length.
        /// </summary>
        private static ResultCode WriteCommonFileHeader(
            FileStream fs, in CommonFileHeader header, out int size)
        {
            size = 0;
            string str = "";
            {
                string s = string.Format("{0}{1:d2}{2:d2}",
                    header.fileDesc, header.majorVersion, header.minorVersion);
                str += s + ',';
                s = "LM:" + header.lastModify.ToString(WBConst.TIME_FORMAT);
                str += s + ',';
                // Fixed-width numbers (10 digits for size, 5 for checksum) keep the line length
                // the same between the first write and the rewrite.
                s = "DS:" + header.fileSize.ToString("d10");
                str += s + ',';
                s = "CS:" + header.checkSum.ToString("d5");
                str += s + ',';
                s = "MA:";
                if (header.macAddr != PhysicalAddress.None)
                {
                    s += CommonFunc.MacAddressToString(header.macAddr);
                }
                else
                {
                    s += "00-00-00-00-00-00";
                }
                str += s + ',';
                // Padding and then cutting makes EI exactly EXTRA_SIZE characters: a longer value
                // is truncated and a shorter one is filled with spaces.
                s = header.extra.PadRight(WBConst.EXTRA_SIZE, ' ');
                s = "EI:" + s.Substring(0, WBConst.EXTRA_SIZE);
                str += s + "\r\n";
            }

            byte[] data = Encoding.ASCII.GetBytes(str);

            try
            {
                fs.Seek(0, SeekOrigin.Begin);
                fs.Write(data, 0, data.Length);
            }
            catch
            {
                return ResultCode.E_FileWrite;
            }

            size = data.Length;

            return ResultCode.OK;
        }

        //--------------------------------------------------------------------------------------

        private static ResultCode ReadPackageFileInfo(
            FileStream fs, int offset, out PackInfo info)
        {
            info = new PackInfo();

            try
            {
                // Reads one WBPACK_INFO-sized block at offset and marshals it through unmanaged
                // memory into the struct. It then converts the struct's fixed buffers and times
                // into PackInfo fields.
                fs.Seek(offset, SeekOrigin.Begin);

                int size = Marshal.SizeOf(typeof(WBPACK_INFO));
                byte[] data = new byte[size];
                fs.Read(data, 0, size);

                WBPACK_INFO widePackInfo;
                IntPtr ptr = Marshal.AllocHGlobal(size);
                Marshal.Copy(data, 0, ptr, size);
                widePackInfo = (WBPACK_INFO)Marshal.PtrToStructure(ptr, typeof(WBPACK_INFO));
                Marshal.FreeHGlobal(ptr);
                unsafe
                {
                    byte[] buf = new byte[WBConst.SIZE_VER];
                    Marshal.Copy((IntPtr)widePackInfo.cVersion, buf, 0, WBConst.SIZE_VER);
                    // The fixed buffer is NUL-padded, so trailing NULs are trimmed before the
                    // version text is parsed.
                    string str = Encoding.ASCII.GetString(buf).TrimEnd('\0');
                    info.version = CommonFunc.VersionFromString(str);
                }
                info.establishedDate = CommonFunc.FromSpelTime(widePackInfo.establishedDate);
                info.licenseFree = (ushort)widePackInfo.licenseFree;
                info.mibID = widePackInfo.dwMib;
                info.dbID = widePackInfo.dwDb;
                unsafe
                {
                    byte[] buf = new byte[WBConst.SIZE_PATH];
                    Marshal.Copy((IntPtr)widePackInfo.cRootFolder, buf, 0, WBConst.SIZE_PATH);
                    info.rootPath = Encoding.ASCII.GetString(buf).TrimEnd('\0');
                }
                info.fileCount = widePackInfo.dwFileNum;
                info.posGeneral = widePackInfo.lPosGeneral;
            }
            catch
            {
                return ResultCode.E_FileRead;
            }
            return ResultCode.OK;
        }

        /// <summary>
        /// Fills a WBPACK_INFO from info, copying the version text and root path as ASCII into its
        /// fixed buffers. It then marshals the struct to bytes and writes them at the current
        /// stream position.
        /// </summary>
        private static unsafe ResultCode WritePackageFileInfo(
            FileStream fs, in PackInfo info)
        {
            try
            {
                WBPACK_INFO widePackInfo = new WBPACK_INFO();
                IntPtr ptr;
                {
                    string str = CommonFunc.VersionToString(info.version);
                    byte[] buf = Encoding.ASCII.GetBytes(str);
                    ptr = (IntPtr)widePackInfo.cVersion;
                    Marshal.Copy(buf, 0, ptr, buf.Length);
                }
                // DateTime.MinValue, which Pack uses when no release is given, is stored as a zero
                // file time.
                if (info.establishedDate != DateTime.MinValue)
                {
                    widePackInfo.establishedDate = CommonFunc.ToSpelTime(info.establishedDate);
                }
                else
                {
                    widePackInfo.establishedDate.dwLowDateTime = 0;
                    widePackInfo.establishedDate.dwHighDateTime = 0;
                }
                widePackInfo.licenseFree = info.licenseFree;
                widePackInfo.dwMib = info.mibID;
                widePackInfo.dwDb = info.dbID;
                {
                    byte[] buf = Encoding.ASCII.GetBytes(info.rootPath);
                    ptr = (IntPtr)widePackInfo.cRootFolder;
                    Marshal.Copy(buf, 0, ptr, buf.Length);
                }
                widePackInfo.dwFileNum = info.fileCount;
                widePackInfo.lPosNKbin = -1;
                widePackInfo.lPosInit = -1;
                widePackInfo.lPosGeneral = info.posGeneral;
                int size = Marshal.SizeOf(typeof(WBPACK_INFO));
                byte[] data = new byte[size];
                IntPtr dataPtr = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(widePackInfo, dataPtr, false);
                Marshal.Copy(dataPtr, data, 0, size);
                Marshal.FreeHGlobal(dataPtr);

                fs.Write(data, 0, data.Length);
            }
            catch
            {
                return ResultCode.E_FileWrite;
            }

            return ResultCode.OK;
        }

        //--------------------------------------------------------------------------------------

        private static unsafe ResultCode ReadFileInfos(
            FileStream fs, int offset, uint count, out PackedFileInfo[] infos)
        {
            infos = new PackedFileInfo[count];

            try
            {
                // Reads count consecutive WBPACK_FILE_INFO records starting at offset, reusing one
                // buffer. A count of zero gives an empty array.
                fs.Seek(offset, SeekOrigin.Begin);

                int size = Marshal.SizeOf(typeof(WBPACK_FILE_INFO));
                byte[] data = new byte[size];
                for (uint i = 0; i < count; i++)
                {
                    fs.Read(data, 0, size);

                    WBPACK_FILE_INFO wideFileInfo;
                    IntPtr ptr = Marshal.AllocHGlobal(size);
                    Marshal.Copy(data, 0, ptr, size);
                    wideFileInfo = (WBPACK_FILE_INFO)Marshal.PtrToStructure(ptr, typeof(WBPACK_FILE_INFO));
                    Marshal.FreeHGlobal(ptr);

                    infos[i].Description = wideFileInfo.Description;
                    {
                        byte[] buf = new byte[WBConst.SIZE_PATH];
                        Marshal.Copy((IntPtr)wideFileInfo.cName, buf, 0, WBConst.SIZE_PATH);
                        infos[i].name = Encoding.ASCII.GetString(buf).TrimEnd('\0');
                    }
                    infos[i].offset = wideFileInfo.dwOffset;
                }
            }
            catch
            {
                return ResultCode.E_FileRead;
            }
            return ResultCode.OK;
        }

        /// <summary>
        /// Writes one file record at the current stream position. Pack calls it once per file right
        /// after the package record, which keeps the records consecutive.
        /// </summary>
        private static unsafe ResultCode WriteFileInfos(
            FileStream fs, in PackedFileInfo info)
        {
            try
            {
                WBPACK_FILE_INFO wideFileInfo = new WBPACK_FILE_INFO();
                wideFileInfo.Description = info.Description;
                IntPtr ptr;
                {
                    byte[] buf = Encoding.ASCII.GetBytes(info.name);
                    ptr = (IntPtr)wideFileInfo.cName;
                    Marshal.Copy(buf, 0, ptr, buf.Length);
                }
                wideFileInfo.dwOffset = info.offset;
                int size = Marshal.SizeOf(typeof(WBPACK_FILE_INFO));
                byte[] data = new byte[size];
                IntPtr dataPtr = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(wideFileInfo, dataPtr, false);
                Marshal.Copy(dataPtr, data, 0, size);
                Marshal.FreeHGlobal(dataPtr);

                fs.Write(data, 0, data.Length);
            }
            catch
            {
                return ResultCode.E_FileWrite;
            }
            return ResultCode.OK;
        }

        /// <summary>
        /// Copies dwFileSize bytes, starting at info.offset, into dstPath after creating its parent
        /// folders. It then restores the stored attributes and times and compares the stored
        /// checksum with the written file.
        /// </summary>
        private static ResultCode ExtructFileData(
            FileStream fs, in PackedFileInfo info, string dstPath)
        {
            int left = (int)info.Description.dwFileSize;

            //ディレクトリの生成
            Directory.CreateDirectory(Directory.GetParent(dstPath).FullName);

            //ファイルデータの解凍
            try
            {
                using (FileStream fs2 = new FileStream(dstPath, FileMode.Create, FileAccess.Write))
                {
                    try
                    {
                        fs.Seek(info.offset, SeekOrigin.Begin);
                    }
                    catch
                    {
                        return ResultCode.E_FileRead;
                    }

                    // Data is copied in 20960-byte chunks, so a 50000-byte file is read as 20960,
                    // 20960 and 8080 bytes.
                    const int ReadSize = 20960;
                    byte[] data = new byte[ReadSize];
                    while (left > 0)
                    {
                        int rdSz = (int)Math.Min(ReadSize, left);

                        try
                        {
                            fs.Read(data, 0, rdSz);
                        }
                        catch
                        {
                            return ResultCode.E_FileRead;
                        }
                        left -= rdSz;

                        try
                        {
                            fs2.Write(data, 0, rdSz);
                        }
                        catch
                        {
                            return ResultCode.E_FileWrite;
                        }
                    }
                }

                // Attributes and times are set after the output stream is closed, so writing and
                // closing the file do not overwrite the restored times.
                File.SetAttributes(dstPath, (FileAttributes)info.Description.dwAttr);
                File.SetCreationTime(dstPath, CommonFunc.FromSpelTime(info.Description.tCreation));
                File.SetLastWriteTime(dstPath, CommonFunc.FromSpelTime(info.Description.tLastWrite));
                File.SetLastAccessTime(dstPath, CommonFunc.FromSpelTime(info.Description.tLastAccess));
            }
            catch
            {
                // Exceptions that the inner blocks do not catch map to E_FileOpen.
                return ResultCode.E_FileOpen;
            }

            ushort checkSum = 0;
            // The extracted file is read again for its checksum and compared with the value stored
            // at pack time. A mismatch returns E_CheckSum and leaves the file in place.
            ResultCode rc = CommonFunc.CulcCheckSum(dstPath, out checkSum);
            if (rc != ResultCode.OK)
            {
                return rc;
            }
            if (checkSum != info.Description.wCheckSum)
            {
                return ResultCode.E_CheckSum;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// Appends all of srcFile to fs at its current position in 20960-byte chunks; an empty file
        /// writes nothing.
        /// </summary>
        private static ResultCode WriteFileData(FileStream fs, string srcFile)
        {
            try
            {
                using (FileStream fs2 = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
                {
                    const int ReadSize = 20960;
                    byte[] data = new byte[ReadSize];
                    long left = fs2.Length;
                    while (left > 0)
                    {
                        int rdSz = (int)Math.Min(ReadSize, left);
                        try
                        {
                            fs2.Read(data, 0, rdSz);
                        }
                        catch
                        {
                            return ResultCode.E_FileRead;
                        }
                        left -= rdSz;

                        try
                        {
                            fs.Write(data, 0, rdSz);
                        }
                        catch
                        {
                            return ResultCode.E_FileWrite;
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                return ResultCode.E_FileOpen;
            }
            catch
            {
                return ResultCode.E_FileRead;
            }

            return ResultCode.OK;
        }
    }
}
