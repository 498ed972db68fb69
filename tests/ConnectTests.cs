using System;
using System.Drawing;
using System.Windows.Forms;
using ControllerStandIn;
using Xunit;

namespace CtrlSetup.Tests
{
    public class ConnectTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this clear runs before every test and
        /// removes any package another test class left behind.
        /// </summary>
        public ConnectTests() => Packages.Clear();

        /// <summary>
        /// This box only appears after the controller has been read, so the tests use it as proof
        /// that the connection worked.
        /// </summary>
        private const string NoPackage = "The firmware data file for this controller was not found.";

        internal static StandIn Controller(params string[] args)
        {
            var standIn = new StandIn(args);
            standIn.Port = 0;
            standIn.Start();
            return standIn;
        }

        internal static Wizard ConnectPage(StandIn ctrl, string type = "radioInstallTypeUpgrade")
        {
            var w = Wizard.Start("/RMS=127.0.0.1", "/RNDISPort=" + ctrl.Port);
            w.Check(type);
            w.Click("buttonNext");
            // Check and Click are only posted to the UI thread, so the title is polled until the
            // wizard reaches step 2.
            Wizard.WaitFor(() => w.Title.EndsWith("Step 2/5"));
            return w;
        }

        [Fact]
        public void UsbConnectReachesTheStandInAndLeavesTheConnectPage()
        {
            StandIn ctrl = Controller();
            using (var w = ConnectPage(ctrl))
            {
                w.Click("buttonNext");
                // The Info page reads the controller, then finds no package beside the exe and goes back.
                Assert.Equal(NoPackage, Wizard.Answer("OK"));
                Wizard.WaitFor(() => w.Title.EndsWith("Step 2/5"));
                Assert.Contains("SetDate", ctrl.Records);
            }
            ctrl.Stop();
        }

        [Fact]
        public void PasswordIsAskedAndAWrongOneIsRefusedWithTheHint()
        {
            StandIn ctrl = Controller("--passena", "1", "--password", "secret");
            using (var w = ConnectPage(ctrl))
            {
                w.Click("buttonNext");
                // The password dialog opens before any message box; it is filled and accepted
                // without waiting, so that Answer can then catch the refusal.
                Wizard.OnDialog<FormPasswordInput>(d => { d.Controls.Find("textBoxPassword", true)[0].Text = "wrong"; d.AcceptButton.PerformClick(); });
                string message = Wizard.Answer("OK");
                Assert.StartsWith("The controller returned an error response.", message);
                Assert.Contains("The password setting may have been different", message);
                // "Step 2/5" has 8 characters, so this checks the title's tail and shows the
                // wizard stayed on the connect page.
                Assert.Equal("Step 2/5", w.Title.Substring(w.Title.Length - 8));

                w.Click("buttonNext");
                Wizard.OnDialog<FormPasswordInput>(d => { d.Controls.Find("textBoxPassword", true)[0].Text = "secret"; d.AcceptButton.PerformClick(); });
                Assert.Equal(NoPackage, Wizard.Answer("OK"));
            }
            ctrl.Stop();
        }

        [Fact]
        public void RunningTasksAreOfferedForAbort()
        {
            StandIn ctrl = Controller("--tasks", "2");
            using (var w = ConnectPage(ctrl))
            {
                w.Click("buttonNext");
                Assert.Contains("Continue aborting", Wizard.Answer("No"));
                // Answering No keeps the wizard on step 2; Next must be enabled again before the
                // second click, and Tasks still being 2 shows that nothing was aborted.
                Wizard.WaitFor(() => w.Ui(() => w.Find("buttonNext").Enabled));
                Assert.EndsWith("Step 2/5", w.Title);
                Assert.Equal(2u, ctrl.Tasks);

                w.Click("buttonNext");
                Wizard.Answer("Yes");
                Assert.Equal(NoPackage, Wizard.Answer("OK"));
                Assert.Equal(0u, ctrl.Tasks);
            }
            ctrl.Stop();
        }

        [Fact]
        public void EthernetNeedsAPrivateAddress()
        {
            StandIn ctrl = Controller();
            using (var w = ConnectPage(ctrl))
            {
                w.Check("radioConnectionEthernet");
                // The cases are a global address, an octet above 255, only three octets, and a
                // valid private address; only the last one is accepted.
                foreach (var (text, ok) in new[] { ("203.0.113.10", false), ("192.168.0.300", false), ("192.168.0", false), ("10.1.2.3", true) })
                {
                    w.Ui(() => w.Find("textBoxIpAddress").Text = text);
                    Assert.Equal(ok, w.Ui(() => w.Find("buttonNext").Enabled));
                    // A refused address turns the box light pink and disables Next; a valid one
                    // restores the normal window colour.
                    Assert.Equal(ok ? SystemColors.Window : Color.LightPink, w.Ui(() => w.Find("textBoxIpAddress").BackColor));
                }
            }
            ctrl.Stop();
        }
    }
}
