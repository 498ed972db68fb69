using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ControllerStandIn;
using CtrlSetupLib;
using Xunit;

namespace CtrlSetup.Tests
{
    public class InstallTests : IDisposable
    {
        public InstallTests()
        {
            Packages.Clear();
            WBCommon.UseVirtualController = true;   // no 30 s wait for the restart
        }

        public void Dispose()
        {
            // Reset after each test so that later test classes run with the flag off again.
            WBCommon.UseVirtualController = false;
            Packages.Clear();
        }

        private static Wizard InfoPage(StandIn ctrl, string type = "radioInstallTypeUpgrade")
        {
            Wizard w = ConnectTests.ConnectPage(ctrl, type);
            w.Click("buttonNext");
            Wizard.WaitFor(() => w.Title.EndsWith("Step 3/5"));
            return w;
        }

        /// <summary>Waits, as a user would, until the Info page has read everything and offers Install.</summary>
        private static void WaitInfoRead(Wizard w) => Wizard.WaitFor(() => w.Text("labelInfoVersionNew") != "" && w.Ui(() => w.Find("buttonNext").Enabled));

        [Fact]
        public void InfoPageShowsTheNewestPackageAndBackCleansUp()
        {
            File.SetLastWriteTime(Packages.Make("Setup_old.cdp", "1.1.0.0"), DateTime.Now.AddDays(-1));
            Packages.Make("Setup_new.cdp", "1.2.0.0");
            StandIn ctrl = ConnectTests.Controller("--name", "Robo", "--serial", "S-42");
            using (Wizard w = InfoPage(ctrl))
            {
                WaitInfoRead(w);
                Assert.Equal("1.0.0.0", w.Text("labelInfoVersionCur"));
                Assert.Equal("1.2.0.0", w.Text("labelInfoVersionNew"));
                Assert.Equal("Robo", w.Text("labelInfoCtrlNameCur"));
                Assert.Equal("S-42", w.Text("labelInfoSerialNoCur"));
                Assert.Equal("00-11-22-33-44-55", w.Text("labelInfoMacAddressCur"));
                Assert.Equal("192.168.0.1", w.Text("labelInfoIpAddressCur"));
                Assert.True(w.Ui(() => w.Find("buttonNext").Enabled));
                Assert.False(w.Ui(() => w.Find("checkBoxInfoAuthDisable").Visible));
                // The three files are the version file, a.txt and sub/b.bin made by
                // Packages.Source; going Back must delete them again.
                Assert.Equal(3, w.Form.FWDataFile.UnpackedFiles.Count);

                w.Click("buttonBack");
                Wizard.WaitFor(() => w.Title.EndsWith("Step 2/5"));
                Assert.Empty(w.Form.FWDataFile.UnpackedFiles);
            }
            ctrl.Stop();
        }

        [Fact]
        public void NewMacAddressIsCheckedAndASerialChangeConfirmed()
        {
            Packages.Make("Setup.cdp", "1.2.0.0");
            StandIn ctrl = ConnectTests.Controller();
            using (Wizard w = InfoPage(ctrl))
            {
                WaitInfoRead(w);
                // The setting buttons are offered for the Setup type only.
                Assert.False(w.Ui(() => w.Find("buttonInfoSettingMacAddress").Visible || w.Find("buttonInfoSettingSerialNo").Visible));

                // The setting buttons are hidden for Upgrade, so their handlers are called by
                // reflection. They are posted with BeginInvoke because each one opens a modal
                // input dialog that would block an Invoke.
                Action<string> click = name => w.Form.BeginInvoke(new Action(() => typeof(FormCtrlSetup)
                    .GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(w.Form, new object[] { null, EventArgs.Empty })));
                Action<FormInputString, string> enter = (d, text) => { d.Controls.Find("textBoxInput", true)[0].Text = text; d.AcceptButton.PerformClick(); };

                click("buttonInfoSettingMacAddress_Click");
                // Five groups are refused with a box and the dialog opens again; the six
                // colon-separated groups are accepted and stored in dash form.
                Wizard.OnDialog<FormInputString>(d => enter(d, "00-11-22-33-44"));
                Assert.Equal("The value is invalid.", Wizard.Answer("OK"));
                Wizard.OnDialog<FormInputString>(d => enter(d, "0A:0B:0C:0D:0E:0F"));
                Wizard.WaitFor(() => CommonFunc.MacAddressToString(w.Form.NewMacAddress) == "0A-0B-0C-0D-0E-0F");

                click("buttonInfoSettingSerialNo_Click");
                Wizard.OnDialog<FormInputString>(d => enter(d, "SN0002"));
                // Answering No keeps the old serial SN0001 and reopens the input dialog; only the
                // second entry, confirmed with Yes, reaches the label.
                Assert.StartsWith("The serial number has changed", Wizard.Answer("No"));
                Assert.Equal("SN0001", w.Form.NewSerialNo);
                Wizard.OnDialog<FormInputString>(d => enter(d, "SN0002"));
                Wizard.Answer("Yes");
                Wizard.WaitFor(() => w.Text("labelInfoSerialNoNew") == "SN0002");
            }
            ctrl.Stop();
        }

        [Fact]
        public void UnfitPackagesAreRefusedAndTheWizardGoesBack()
        {
            StandIn ctrl = ConnectTests.Controller();
            // Each case builds one unfit package and expects its box, then a return to step 2. The
            // cases are a package made for another MIB/DB pair, a damaged last byte, a package
            // that is not license-free (which the controller itself rejects), and a controller
            // whose hardware type no longer matches.
            var cases = new (Action make, string message)[]
            {
                (() => Packages.Make("Setup.cdp", "1.2.0.0", mib: 1, db: 3), "The firmware data file for this controller was not found."),
                (() => { string f = Packages.Make("Setup.cdp", "1.2.0.0"); byte[] b = File.ReadAllBytes(f); b[b.Length - 1] ^= 0x55; File.WriteAllBytes(f, b); },
                    "The checksum of the firmware data file is invalid."),
                (() => Packages.Make("Setup.cdp", "1.2.0.0", licenseFree: false), "The controller returned an error response."),
                (() => { Packages.Make("Setup.cdp", "1.2.0.0"); ctrl.HardwareType = new byte[] { 1, 2, 0, 0 }; },
                    "The firmware data file does not fit the hardware type of the controller."),
            };
            using (Wizard w = ConnectTests.ConnectPage(ctrl))
            {
                foreach (var c in cases)
                {
                    // Clearing before each case leaves only that case's package in the folder.
                    Packages.Clear();
                    c.make();
                    w.Click("buttonNext");
                    Assert.Equal(c.message, Wizard.Answer("OK"));
                    Wizard.WaitFor(() => w.Title.EndsWith("Step 2/5"));
                }
            }
            ctrl.Stop();
        }

        [Fact]
        public void OlderPackageIsRefusedForUpgradeAndOnlyWarnedForInitialize()
        {
            Packages.Make("Setup.cdp", "0.9.0.0");
            StandIn ctrl = ConnectTests.Controller();
            using (Wizard w = ConnectTests.ConnectPage(ctrl))
            {
                w.Click("buttonNext");
                Assert.Equal("Version up is not possible as the version is the same or later.", Wizard.Answer("OK"));
                // For Upgrade, the new version turns red and Next stays disabled. The second pass
                // shows that Initialize only warns and then enables Next.
                Wizard.WaitFor(() => w.Ui(() => w.Find("labelInfoVersionNew").ForeColor == Color.Red));
                Assert.False(w.Ui(() => w.Find("buttonNext").Enabled));
            }
            using (Wizard w = ConnectTests.ConnectPage(ctrl, "radioInstallTypeInit"))
            {
                w.Click("buttonNext");
                Assert.Equal("Version is the same or later.", Wizard.Answer("OK"));
                Wizard.WaitFor(() => w.Ui(() => w.Find("buttonNext").Enabled));
            }
            ctrl.Stop();
        }

        [Fact]
        public void InstallSendsRestartsAndFinishShowsTheNewVersion()
        {
            Packages.Make("Setup.cdp", "1.2.0.0");
            StandIn ctrl = ConnectTests.Controller();
            using (Wizard w = InfoPage(ctrl))
            {
                WaitInfoRead(w);
                w.Click("buttonNext");
                Wizard.WaitFor(() => w.Title.EndsWith("Step 4/5"));
                Wizard.WaitFor(() => w.Text("labelCompletedCopy") == "Please click the Next button to confirm the installation results.");
                // Each step finished is listed with a check mark, one per line, in the order of
                // transfer, install and restart.
                Assert.Equal("✓ Transfer firmware data file\n✓ Install firmware\n✓ Restart Controller\n", w.Text("labelProgress"));
                Assert.Equal(1, ctrl.Restarts);
                Assert.True(File.Exists(Path.Combine(ctrl.Folder, "ramdisk", "b.bin")));

                w.Click("buttonNext");
                Wizard.WaitFor(() => w.Text("labelDescriptionFinish") == "Installation completed.");
                Assert.Equal("1.2.0.0", w.Text("labelFinishVersionCur"));
                w.Click("buttonCancel");
                Wizard.WaitFor(() => w.Form.IsDisposed);
            }
            Assert.Equal("1.2.0.0", ctrl.Version);
            ctrl.Stop();
        }

        [Fact]
        public void GlobalAddressOffersToDisableThePasswordAndInstallAppliesIt()
        {
            // The package is built once and used by both passes, because nothing clears the folder
            // inside the loop.
            Packages.Make("Setup.cdp", "1.2.0.0");
            // A controller that keeps its setting fails the install before the restart.
            foreach (bool kept in new[] { false, true })
            {
                StandIn ctrl = ConnectTests.Controller("--ip", "203.0.113.10", "--passena", "1");
                // When kept is true, the disable step stays marked with an arrow, there is no
                // restart and the password stays enabled. When it is false, the step is checked,
                // one restart follows and the password ends up disabled.
                ctrl.PassEnabledKept = kept;
                using (Wizard w = ConnectTests.ConnectPage(ctrl))
                {
                    w.Click("buttonNext");
                    // The confirm dialog has to be accepted before the Info page shows the disable
                    // check box.
                    Wizard.OnDialog<FormAuthConfirm>(d => d.AcceptButton.PerformClick());
                    Wizard.WaitFor(() => w.Ui(() => w.Find("checkBoxInfoAuthDisable").Visible && w.Find("checkBoxInfoAuthDisable").Enabled));
                    w.Ui(() => ((CheckBox)w.Find("checkBoxInfoAuthDisable")).Checked = true);

                    w.Click("buttonNext");
                    Assert.StartsWith("Connection will not be secured", Wizard.Answer("Yes"));
                    Wizard.WaitFor(() => w.Text("labelCompletedCopy").StartsWith(kept ? "An error occurred" : "Please click the Next button"));
                    Assert.Contains((kept ? "→" : "✓") + " Send password authentication", w.Text("labelProgress"));
                    Assert.Equal(kept ? 0 : 1, ctrl.Restarts);
                }
                Assert.Equal(kept, ctrl.PassEnabled);
                ctrl.Stop();
            }
        }

        [Fact]
        public void GlobalAddressWithAPasswordIsUpgradedWithoutTheDisableOffer()
        {
            Packages.Make("Setup.cdp", "1.2.0.0");
            // With a password set, the password dialog is asked instead; the test then checks that
            // no confirm dialog and no disable box appear.
            StandIn ctrl = ConnectTests.Controller("--ip", "203.0.113.10", "--passena", "1", "--password", "secret");
            using (Wizard w = ConnectTests.ConnectPage(ctrl))
            {
                w.Click("buttonNext");
                Wizard.OnDialog<FormPasswordInput>(d => { d.Controls.Find("textBoxPassword", true)[0].Text = "secret"; d.AcceptButton.PerformClick(); });
                WaitInfoRead(w);
                Assert.False(w.Ui(() => w.Find("checkBoxInfoAuthDisable").Visible));
                Assert.Empty(Application.OpenForms.OfType<FormAuthConfirm>());

                // The reconnect after the restart gives the password again.
                w.Click("buttonNext");
                Wizard.WaitFor(() => w.Text("labelCompletedCopy").StartsWith("Please click the Next button"));
            }
            ctrl.Stop();
        }

        [Fact]
        public void FailedInstallShowsTheErrorAndBack()
        {
            // With empty set, Source creates only the empty sub folder, so the package holds no
            // files and the controller's install fails.
            Packages.Make("Setup.cdp", "1.2.0.0", empty: true);
            StandIn ctrl = ConnectTests.Controller();
            using (Wizard w = InfoPage(ctrl))
            {
                WaitInfoRead(w);
                w.Click("buttonNext");
                Wizard.WaitFor(() => w.Text("labelCompletedCopy").StartsWith("An error occurred"));
                Assert.Equal("An error occurred during the installation process!\r\nThe controller failed to install the firmware.", w.Text("labelCompletedCopy"));
                Assert.Equal(Color.Red, w.Ui(() => w.Find("labelCompletedCopy").ForeColor));
                // After the failure Back becomes enabled, and the zero restart count shows the
                // wizard stopped before the restart step.
                Wizard.WaitFor(() => w.Ui(() => w.Find("buttonBack").Enabled));
                Assert.Equal(0, ctrl.Restarts);
            }
            ctrl.Stop();
        }
    }
}
