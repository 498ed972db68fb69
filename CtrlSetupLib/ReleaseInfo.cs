/*
 * Holds release data (version numbers, established date and license flag) and loads it from a
 * binary file whose start is read as one RELEASE_INFO struct. ReleaseInfoBin starts with a zeroed
 * version of VER_ITEM_CNT entries and the current time. Available becomes true only after Load
 * reads the struct and UpdateInfo returns OK.
 */
using System;

namespace CtrlSetupLib
{
    public class ReleaseInfo
    {
        /// <summary>
        /// The constructor leaves this null; FileUnpack and PackFuncs assign or replace it.
        /// </summary>
        public ushort[] version;
        public DateTime establishedDate;
        public bool licenseFree;

        public ReleaseInfo()
        {
        }
    }

    public partial class ReleaseInfoBin
    {
        private bool _available = false;
        public bool Available
        {
            get => _available;
        }

        private ReleaseInfo _info = new ReleaseInfo();

        public ReleaseInfo Info
        {
            get => _info;
        }

        public ReleaseInfoBin()
        {
            _info.version = new ushort[WBConst.VER_ITEM_CNT];
            _info.establishedDate = DateTime.Now;
            _info.licenseFree = false;
        }

        public ResultCode Load(in string path)
        {
            // Cleared first, so a failed load leaves Available false.
            _available = false;

            RELEASE_INFO info;
            try
            {
                using (var stream = System.IO.File.OpenRead(path))
                {
                    int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(RELEASE_INFO));
                    byte[] buf = new byte[size];
                    // The buffer is pinned so that its address stays fixed while Marshal copies it
                    // into the struct.
                    stream.Read(buf, 0, size);

                    var gch = System.Runtime.InteropServices.GCHandle.Alloc(
                        buf, System.Runtime.InteropServices.GCHandleType.Pinned);
                    info = (RELEASE_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(
                        gch.AddrOfPinnedObject(), typeof(RELEASE_INFO));
                    gch.Free();
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                return ResultCode.E_FileOpen;
            }
            catch
            {
                return ResultCode.E_FileRead;
            }

            ResultCode rc = UpdateInfo(info);
            if (rc != ResultCode.OK)
            {
                return rc;
            }
            _available = true;

            return ResultCode.OK;
        }
    }
}
