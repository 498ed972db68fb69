using System;
using System.IO;
using System.Linq;
using System.Text;
using CtrlSetupLib;
using Xunit;

namespace CtrlSetup.Tests
{
    public class PackageTests
    {
        private static string Pack(out string src)
        {
            src = Packages.Source("2.1.0.3");
            string file = Path.Combine(Path.GetTempPath(), "Setup_" + Guid.NewGuid().ToString("N") + ".cdp");
            var release = new ReleaseInfo() { version = new ushort[] { 2, 1, 0, 3 }, establishedDate = new DateTime(2026, 11, 30), licenseFree = true };
            Assert.Equal(ResultCode.OK, PackFuncs.Pack(src, file, 3, 7, release));
            return file;
        }

        [Fact]
        public void PackedFolderUnpacksToTheSameFiles()
        {
            string file = Pack(out string src);
            // The package is only read, so a reader that holds it open does not stop the unpack.
            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var unpack = new FileUnpack())
            {
                Assert.Equal(ResultCode.OK, unpack.Unpack(file));
                Assert.Equal(3u, unpack.MIB);
                Assert.Equal(7u, unpack.DB);
                Assert.Equal(new ushort[] { 2, 1, 0, 3 }, unpack.Release.version);
                Assert.Equal(new DateTime(2026, 11, 30), unpack.Release.establishedDate);
                Assert.True(unpack.Release.licenseFree);

                string root = Path.GetFullPath(unpack.TempUnpackFolder);
                // Each unpacked path is made relative to TempUnpackFolder by cutting off the root
                // and any leading '/'.
                var names = unpack.UnpackedFiles.Select(f => Path.GetFullPath(f).Substring(root.Length).TrimStart('/')).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "a.txt", "sub/b.bin", "version" }, names);
                foreach (string name in names)
                    Assert.Equal(File.ReadAllBytes(Path.Combine(src, name)), File.ReadAllBytes(Path.Combine(root, name)));
            }
        }

        [Fact]
        public void ChangedDataByteFailsTheChecksum()
        {
            string file = Pack(out _);
            byte[] data = File.ReadAllBytes(file);
            // Flipping one bit 100 bytes before the end leaves the header valid, so only the
            // checksum catches the change.
            data[data.Length - 100] ^= 0x01;
            File.WriteAllBytes(file, data);
            Assert.Equal(ResultCode.E_CheckSum, new FileUnpack().Unpack(file));
        }

        [Fact]
        public void HeaderErrors()
        {
            // Overwriting the first 8 bytes tests three cases. A changed first letter gives
            // E_FileDesc, changed digits give E_PackFileVer, and a comma in place of a digit gives
            // E_Format.
            foreach (var (head, rc) in new[] { ("XCSP0200", ResultCode.E_FileDesc), ("ECSP0300", ResultCode.E_PackFileVer), ("ECSP020,", ResultCode.E_Format) })
            {
                string file = Pack(out _);
                byte[] data = File.ReadAllBytes(file);
                Encoding.ASCII.GetBytes(head).CopyTo(data, 0);
                File.WriteAllBytes(file, data);
                Assert.Equal(rc, new FileUnpack().Unpack(file));
            }
        }
    }
}
