using System;
using System.IO;
using System.Reflection;
using CtrlSetupLib;
using Xunit;

namespace CtrlSetup.Tests
{
    /// <summary>Makes firmware packages with PackFuncs.Pack in the folder where the wizard looks.</summary>
    internal static class Packages
    {
        /// <summary>The wizard's folder for MIB 1, DB 2: &lt;exe folder&gt;\65538.</summary>
        public static string FirmwareFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "65538");

        public static void Clear()
        {
            if (Directory.Exists(FirmwareFolder))
                Directory.Delete(FirmwareFolder, true);
        }

        /// <summary>A folder with a version file, a text file and a 70000-byte file in a sub-folder.</summary>
        public static string Source(string version, bool empty = false)
        {
            string src = Path.Combine(Path.GetTempPath(), "pkgsrc_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            if (!empty)
            {
                File.WriteAllText(Path.Combine(src, "version"), version);
                File.WriteAllText(Path.Combine(src, "a.txt"), "hello");
                var data = new byte[70000];
                new Random(1).NextBytes(data);
                File.WriteAllBytes(Path.Combine(src, "sub", "b.bin"), data);
            }
            return src;
        }

        public static string Make(string name, string version, bool licenseFree = true, uint mib = 1, uint db = 2, bool empty = false)
        {
            string file = Path.Combine(Directory.CreateDirectory(FirmwareFolder).FullName, name);
            var release = new ReleaseInfo() { version = CommonFunc.VersionFromString(version), establishedDate = new DateTime(2026, 12, 1), licenseFree = licenseFree };
            Assert.Equal(ResultCode.OK, PackFuncs.Pack(Source(version, empty), file, mib, db, release));
            return file;
        }
    }
}
