/*
 * Drives the setup wizard's form through Wizard.Start, which each UI test opens inside a using
 * block. Controls are found by name and checked for title, label text, visibility and enabled
 * state. Message boxes raised by the form are dismissed with Wizard.Answer, and the tests assert
 * on the caption it returns. The last test calls CommonFunc.GetErrorMessage directly, with no
 * form.
 */
using System.Windows.Forms;
using CtrlSetupLib;
using Xunit;

namespace CtrlSetup.Tests
{
    public class WizardTests
    {
        [Fact]
        public void StartShowsSelectPageWithTermsAddress()
        {
            using (var w = Wizard.Start())
            {
                Assert.Equal("CtrlSetup - Step 1/5", w.Title);
                string text = w.Text("labelDescriptionInstalType");
                Assert.StartsWith("Upgrade the controller firmware.", text);
                Assert.Contains("https://support.example/terms/", text);
                // The setup-type radio button is expected to be hidden when the wizard first
                // opens.
                Assert.False(w.Ui(() => w.Find("radioInstallTypeSetup").Visible));

                // A second copy is refused while the first runs.
                var second = new System.Threading.Thread(() =>
                    typeof(FormCtrlSetup).Assembly.GetType("CtrlSetup.Program")
                        .GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                        .Invoke(null, new object[] { new string[0] }));
                // Main is non-public and static, so it is reached through reflection and run on
                // its own thread. The test waits on that thread only after the refusal box has
                // been answered.
                second.Start();
                Assert.Equal("Already Running!", Wizard.Answer("OK"));
                second.Join();
            }
        }

        [Fact]
        public void TypeChoiceChangesDescriptionAndNextBackCancel()
        {
            using (var w = Wizard.Start())
            {
                w.Check("radioInstallTypeInit");
                // Polled, because the description is expected to change only after the check takes
                // effect.
                Wizard.WaitFor(() => w.Text("labelDescriptionInstalType").StartsWith("Initialize the controller firmware."));

                w.Click("buttonNext");
                // Choosing Initialize adds the type to the title and relabels Next as Connect on
                // step 2.
                Wizard.WaitFor(() => w.Title == "CtrlSetup <Initialize> - Step 2/5");
                Assert.Equal("Connect", w.Text("buttonNext"));
                Assert.False(w.Ui(() => w.Find("radioConnectionEthernet").Enabled));

                w.Click("buttonBack");
                Wizard.WaitFor(() => w.Title == "CtrlSetup - Step 1/5");

                w.Click("buttonCancel");
                // Answering No must leave the form open. A second Cancel answered Yes must dispose
                // it.
                Assert.Equal("Are you sure you want to CANCEL?", Wizard.Answer("No"));
                Assert.True(w.Ui(() => w.Form.Visible));
                w.Click("buttonCancel");
                Wizard.Answer("Yes");
                Wizard.WaitFor(() => w.Form.IsDisposed);
            }
        }

        [Fact]
        public void ResultCodesHaveMessages()
        {
            Assert.Equal("The checksum of the firmware data file is invalid.", CommonFunc.GetErrorMessage(ResultCode.E_CheckSum));
            Assert.Equal("Cannot connect to the controller.", CommonFunc.GetErrorMessage(ResultCode.E_Connect));
            // A code without a case gets its name.
            Assert.Equal("ERROR E_NotReadCtrlName", CommonFunc.GetErrorMessage(ResultCode.E_NotReadCtrlName));
        }
    }
}
