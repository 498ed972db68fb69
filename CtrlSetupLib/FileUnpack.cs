/*
 * Wraps PackFuncs.Unpack so that it extracts into a prefixed temporary folder. It keeps the last
 * unpack's source path, extracted file list, MIB and DB numbers and release information for
 * callers. The folder is reset and must be empty before each unpack. Disposing clears the results
 * and disposes the folder.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace CtrlSetupLib
{
    public class FileUnpack : IDisposable
    {
        public string PackFile { get; private set; }
        public List<string> UnpackedFiles { get => unpackedFiles; }
        public ReleaseInfo Release { get => release; }
        public uint MIB { get => mib; }
        public uint DB { get => db; }
        public string TempUnpackFolder { get => tempFolder.path; }

        private List<string> unpackedFiles;
        private ReleaseInfo release;
        private uint mib;
        private uint db;

        private TempFolder tempFolder;
        private const string PREFIX = "_UNP80_";

        public FileUnpack()
        {
            release = new ReleaseInfo();
            string p = PREFIX;
            tempFolder = new TempFolder(p);
        }

        ~FileUnpack()
        {
            this.Dispose();
        }

        public virtual void Dispose()
        {
            CleanUp();
            tempFolder.Dispose();
        }

        /// <summary>
        /// Resets the path, the file list and the version array; mib and db keep their last values.
        /// </summary>
        public virtual void CleanUp()
        {
            PackFile = "";
            unpackedFiles = new List<string>();
            release.version = new ushort[0];
        }

        public ResultCode Unpack(string srcFile)
        {
            CleanUp();

            //一時フォルダーが空であることを確認
            tempFolder.Reset();

            try
            {
                // Any entry left after Reset, at any depth, makes Unpack return E_FolderNotEmpty.
                // A missing folder returns E_FolderNotExist.
                string[] entries = Directory.GetFileSystemEntries(tempFolder.path, "*", SearchOption.AllDirectories);
                if (entries.Length != 0)
                {
                    return ResultCode.E_FolderNotEmpty;
                }
            }
            catch (DirectoryNotFoundException)
            {
                return ResultCode.E_FolderNotExist;
            }

            PackFile = srcFile;

            ResultCode rc = PackFuncs.Unpack(PackFile, tempFolder.path, out mib, out db, out release, out unpackedFiles);
            //unpack
            if (rc != ResultCode.OK)
            {
                // On failure the results are cleared, including the list of files that were
                // extracted before the error.
                CleanUp();
                return rc;
            }
            return ResultCode.OK;
        }
    }
}
