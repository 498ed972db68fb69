using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using ControllerStandIn;
using CtrlSetupLib;
using Xunit;

namespace CtrlSetup.Tests
{
    /// <summary>The library's calls that the wizard does not make, as a caller uses them.</summary>
    public class LibraryTests
    {
        private static ControllerManager Connected(StandIn ctrl, string password = "")
        {
            var mgr = new ControllerManager();
            // Asserting here stops a test at a failed connect instead of at its first later call.
            Assert.Equal(ResultCode.OK, mgr.Connect(IPAddress.Loopback, ctrl.Port, 5000, password));
            return mgr;
        }

        [Fact]
        public void RecvFileCopiesAControllerFileWithItsTimes()
        {
            StandIn ctrl = ConnectTests.Controller();
            string held = Path.Combine(ctrl.Folder, "ramdisk", "log.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(held));
            var data = new byte[150001];
            // The fixed seed gives the same 150001 bytes on every run.
            new Random(7).NextBytes(data);
            File.WriteAllBytes(held, data);
            File.SetLastWriteTime(held, new DateTime(2025, 5, 6, 7, 8, 9));
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            using (var mgr = Connected(ctrl))
            {
                // The copy happens between StartFileExport and CompleteFileTransport; a later
                // request for a missing controller file returns E_ResponseMsg.
                Assert.Equal(ResultCode.OK, mgr.StartFileExport());
                Assert.Equal(ResultCode.OK, mgr.RecvFile("/ramdisk/log.bin", copy));
                Assert.Equal(ResultCode.OK, mgr.CompleteFileTransport());
                Assert.Equal(ResultCode.E_ResponseMsg, mgr.RecvFile("/ramdisk/none.bin", copy + "x"));
            }
            Assert.Equal(data, File.ReadAllBytes(copy));
            // The copy gets the controller file's write time, not the time it was written locally.
            Assert.Equal(new DateTime(2025, 5, 6, 7, 8, 9), File.GetLastWriteTime(copy));
            ctrl.Stop();
        }

        [Fact]
        public void BackupNamesTheControllerFolderAndFiles()
        {
            StandIn ctrl = ConnectTests.Controller();
            Directory.CreateDirectory(Path.Combine(ctrl.Folder, "prj"));
            File.WriteAllText(Path.Combine(ctrl.Folder, "prj", "main.prg"), "x");
            File.WriteAllText(Path.Combine(ctrl.Folder, "sys.dat"), "y");
            using (var mgr = Connected(ctrl))
            {
                Assert.Equal(ResultCode.OK, mgr.BackupStart(out string folder, out string[] files));
                Assert.Equal(ctrl.Folder, folder);
                // Files are named from the controller folder's root with a leading slash, and they
                // are sorted because the test assumes no order.
                Assert.Equal(new[] { "/prj/main.prg", "/sys.dat" }, files.OrderBy(f => f).ToArray());
                Assert.Equal(ResultCode.OK, mgr.BackupEnd());
            }
            ctrl.Stop();
        }

        [Fact]
        public void ProjectCallsAreAcknowledgedAndMechanismsCounted()
        {
            StandIn ctrl = ConnectTests.Controller("--mnp", "3");
            using (var mgr = Connected(ctrl))
            {
                Assert.Equal(ResultCode.OK, mgr.MtSetup("robot.mtr"));
                Assert.Equal(ResultCode.OK, mgr.Cleanup(true));
                Assert.Equal(ResultCode.OK, mgr.SaveMPD(2, "mnp2.mpd"));
                Assert.Equal(ResultCode.OK, mgr.ClearProject());
                Assert.Equal(ResultCode.OK, mgr.GetMnpNum(out int num));
                Assert.Equal(3, num);
            }
            Assert.Equal(new[] { "247 0 robot.mtr", "7058 1", "216 2 mnp2.mpd", "366 0" }, ctrl.Records.Where(r => r != "SetDate").ToArray());
            ctrl.Stop();
        }

        [Fact]
        public void IpCommandsReturnTheirPrintsAndAuthPasswordIsRead()
        {
            StandIn ctrl = ConnectTests.Controller("--passena", "1", "--password", "pw123", "--name", "CellA");
            using (var mgr = Connected(ctrl, "pw123"))
            {
                Assert.Equal(ResultCode.OK, mgr.ExecIPCommand(IP_CMD.SYS_CONFIG, out string[] prints));
                Assert.Contains("Controller Name : CellA", prints);
                Assert.Equal(ResultCode.OK, mgr.ExecIPCommand(IP_CMD.CLR_HOUR_ALL, out prints));
                Assert.Equal(new[] { "Operating hours cleared." }, prints);
                // An unknown command name gives E_ExecIpCmd and an empty prints array.
                Assert.Equal(ResultCode.E_ExecIpCmd, mgr.ExecIPCommand("NoSuchCommand", out prints));
                Assert.Empty(prints);
                Assert.Equal(ResultCode.OK, mgr.GetAuthPassword(out string password));
                Assert.Equal("pw123", password);

                // The controller closing the connection disconnects the manager.
                ctrl.Stop();
                Wizard.WaitFor(() => !mgr.Connected, 5000);
            }
        }

        private static string ReleaseFile(string version)
        {
            // The file is the raw RELEASE_INFO bytes, with the version as a string and licenseFree
            // as 1.
            var info = new RELEASE_INFO() { cVersion = version, establishedDate = CommonFunc.ToSpelTime(new DateTime(2026, 3, 4)), licenseFree = 1 };
            string path = Path.Combine(Path.GetTempPath(), "RELEASE_INFO_" + Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(path, StandIn.ToBytes(info));
            return path;
        }

        [Fact]
        public void ReleaseInfoIsLoadedFromItsFile()
        {
            var bin = new ReleaseInfoBin();
            Assert.Equal(ResultCode.OK, bin.Load(ReleaseFile("3.4.5.6")));
            Assert.True(bin.Available);
            // The version string is split into four numbers, and licenseFree 1 reads as true.
            Assert.Equal(new ushort[] { 3, 4, 5, 6 }, bin.Info.version);
            Assert.Equal(new DateTime(2026, 3, 4), bin.Info.establishedDate);
            Assert.True(bin.Info.licenseFree);
            // A file that another reader holds open is read too.
            string held = ReleaseFile("3.4.5.7");
            using (File.Open(held, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal(ResultCode.OK, bin.Load(held));

            // A three-part version gives E_Format, and Available turns false, so an earlier
            // successful load does not linger.
            Assert.Equal(ResultCode.E_Format, bin.Load(ReleaseFile("3.4.5")));
            Assert.False(bin.Available);
            // A file that does not exist gives E_FileOpen.
            Assert.Equal(ResultCode.E_FileOpen, bin.Load(Path.Combine(Path.GetTempPath(), "no_RELEASE_INFO")));
        }

        [Fact]
        public void VirtualControllerStartsAndKillsTheStandIn()
        {
            string exe = typeof(StandIn).Assembly.Location;
            using (var vc = new VirtualController())
            {
                Assert.True(vc.Start(exe));
                Assert.True(vc.Started);
                var mgr = new ControllerManager();
                // Connect is retried with 2000 ms tries for up to 20000 ms, while the started
                // process gets ready to accept.
                Wizard.WaitFor(() => mgr.Connect(ControllerAddress.AddrVirtual, ControllerAddress.PortVirtual, 2000) == ResultCode.OK, 20000);
                Assert.Equal(ResultCode.OK, mgr.GetControllerVersion(out ushort[] ver));
                Assert.Equal(new ushort[] { 1, 0, 0, 0 }, ver);
                mgr.Disconnect();
                vc.Kill();
                Assert.False(vc.Started);
            }
        }

        [Fact]
        public void CapitalizeExtFolderUpperCasesExtensionsInTheTree()
        {
            string src = Packages.Source("1.0.0.0");
            Assert.Equal(ResultCode.OK, CommonFunc.CapitalizeExtFolder(src));
            // Extensions in the sub-folder are upper-cased too, and "version" has no extension, so
            // it stays unchanged.
            Assert.Equal(new[] { "a.TXT", "b.BIN", "version" },
                Directory.GetFiles(src, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.Equal(ResultCode.E_FolderNotExist, CommonFunc.CapitalizeExtFolder(src + "_none"));
        }
    }
}
