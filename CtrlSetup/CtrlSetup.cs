/*
 * Defines the wizard's first two pages, the step enums, and the UI text they use. PageSelect
 * stores the chosen InstallType on the parent form and supplies its description. On a forward
 * visit, PageInfo reads the controller's settings on a worker task while the UI thread polls and
 * redraws, then unpacks the newest firmware package. It then runs ordered checks on package IDs,
 * hardware, upgrade license, version and auth-disable state, and steps back on a blocking error.
 * All state is shared through fields of the parent form.
 */
using CtrlSetupLib;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CtrlSetup
{
    public enum ConnectionType
    {
        USB,
        Ethernet
    }

    /// <summary>
    /// Stages of PageInfo's background read, in the order GetInfoThread sets them; they are written
    /// from the worker task while the UI thread keeps calling UpdateDisp.
    /// </summary>
    public enum InfoStep
    {
        CtrlReading,
        FileLoading,
        Complete
    }

    public enum CopyStep
    {
        Copying,
        Processing,
        ControllerName,
        SerialNo,
        MacAddress,
        HardwareType,
        PasswordDissable,
        Restart,
        Complete,
    }

    /// <summary>
    /// First page: selecting an install type only updates the parent form, and both navigation
    /// hooks allow moving on unconditionally.
    /// </summary>
    class PageSelect : WizardPage
    {
        public PageSelect(FormCtrlSetup parent) : base(parent, PageIdx.Select)
        {
        }

        public override void OnShow(bool back)
        {
            parentForm.UpdateDisp();
        }

        public override void OnClose()
        {
        }

        public override bool OnNext()
        {
            return true;
        }

        public override bool OnBack()
        {
            return true;
        }

        public override void OnCancel()
        {
        }

        /// <summary>
        /// Returns early when the type is unchanged, so reselecting the current option causes no
        /// redraw; otherwise the type is stored before UpdateDisp so the display reflects it.
        /// </summary>
        public void OnSelectInstalType(InstallType type)
        {
            if (parentForm.InstallType == type)
            {
                return;
            }

            parentForm.InstallType = type;
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// Maps the parent's InstallType to its description text; any value not listed in the
        /// switch yields an empty string.
        /// </summary>
        public string GetDescription()
        {
            string strInfo = "";

            switch (parentForm.InstallType)
            {
                case InstallType.Init:
                    strInfo = MessageDefine.DescriptionTypeInit;
                    break;
                case InstallType.Upgrade:
                    strInfo = MessageDefine.DescriptionTypeUpgrade;
                    break;
                case InstallType.Setup:
                    strInfo = MessageDefine.DescriptionTypeSetup;
                    break;
            }

            return (strInfo);
        }
    }

    class PageInfo : WizardPage
    {
        public ControllerManager ctrlManager;

        /// <summary>
        /// Search pattern for firmware packages in FWDataFolder; when several files match,
        /// GetNewFirmwareInfo picks the most recently written one.
        /// </summary>
        const string PACKING_FILE_TMP = "Setup*.cdp";

        public PageInfo(FormCtrlSetup parent, ControllerManager manager) : base(parent, PageIdx.Info)
        {
            ctrlManager = manager;
        }

        /// <summary>
        /// back is true when returning from a later page: the controller and package are then not
        /// read again, but every check below runs again on the data already stored. A blocking
        /// failure shows an error and steps back via PerformClickBack.
        /// </summary>
        public override void OnShow(bool back)
        {
            // Can update
            parentForm.CanNotInstall = false;

            parentForm.InfoStepProgress = InfoStep.Complete;
            parentForm.UpdateDisp();
            parentForm.Refresh();

            ResultCode result;

            // Load controller info, Load new version data file
            if (back == false)
            {
                // GetInfoThread runs on a pool thread while this UI thread waits in 500 ms slices.
                // Between slices it redraws, so the InfoStepProgress values set by the worker
                // appear and the window stays painted. The loop has no overall timeout and ends
                // only when the task ends.
                Task<ResultCode> task = Task.Run(new Func<ResultCode>(this.GetInfoThread));
                while (task.Wait(500) == false)
                {
                    parentForm.UpdateDisp();
                    parentForm.Refresh();
                }
                // Set to Complete even when the task stopped partway, because GetInfoThread
                // returns early on failure without doing so.
                parentForm.InfoStepProgress = InfoStep.Complete;

                if (task.Result != ResultCode.OK)
                {
                    string strErrMes = CommonFunc.GetErrorMessage(task.Result);
                    MessageBox.Show(parentForm, strErrMes, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    parentForm.PerformClickBack();
                    return;
                }

                parentForm.UpdateDisp();
                parentForm.Refresh();
            }

            // Check file type
            if ((parentForm.FWDataFile.MIB != parentForm.ControllerType.MibID) ||
                (parentForm.FWDataFile.DB != parentForm.ControllerType.DbID))
            {
                // Reached when the unpacked package's MIB or DB ID differs from the connected
                // controller type; a mismatched package is reported as E_FileNotExist.
                result = ResultCode.E_FileNotExist;
                string strErrMes2 = CommonFunc.GetErrorMessage(result);
                MessageBox.Show(parentForm, strErrMes2, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                parentForm.PerformClickBack();
                return;
            }

            // Hardware check
            if (parentForm.CurHardwareType[1] > 1)
            {
                // Reached when byte 1 of the hardware type read from the controller exceeds 1: a
                // value of 2 is rejected, while 0 or 1 passes.
                result = ResultCode.E_HardwareType;
                string strErrMes = CommonFunc.GetErrorMessage(result);
                MessageBox.Show(parentForm, strErrMes, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                parentForm.PerformClickBack();
                return;
            }

            // Upgrade check
            if (parentForm.FWDataFile.Release.licenseFree == false)
            {
                // Only packages not marked licenseFree need the controller's upgrade license; a
                // failed read steps back like the other checks.
                ControllerManager.LicenseInfo licenseInfo;
                result = ctrlManager.GetUpgradeLicensekey(out licenseInfo);
                if (result != ResultCode.OK)
                {
                    string strErrMes2 = CommonFunc.GetErrorMessage(result);
                    MessageBox.Show(parentForm, strErrMes2, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    parentForm.PerformClickBack();
                    return;
                }
                // The expiry is kept on the parent form and also shown in the message. A license
                // whose expiry is earlier than the release's established date blocks the install,
                // and both dates are printed as yyyy/MM/dd.
                parentForm.UpgradeExpairy = licenseInfo.expairy;
                if (parentForm.UpgradeExpairy < parentForm.FWDataFile.Release.establishedDate)
                {
                    string strErrMes = Properties.Resources.UpgradeLicenceOver + "\n";
                    strErrMes += "\n";
                    strErrMes += "Upgrade deadline : " + parentForm.UpgradeExpairy.ToString("yyyy/MM/dd") + "\n";
                    strErrMes += "Established date : " + parentForm.FWDataFile.Release.establishedDate.ToString("yyyy/MM/dd");
                    MessageBox.Show(parentForm, strErrMes, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    parentForm.PerformClickBack();
                    return;
                }
            }

            // Old ver check
            ushort[] curVersion = parentForm.CurVersion;
            // A positive result from ConmpareVersion, given the current version first and the
            // package version second, sets VersionDown.
            parentForm.VersionDown = CommonFunc.ConmpareVersion(ref curVersion, ref parentForm.FWDataFile.Release.version) > 0;
            if (parentForm.VersionDown)
            {
                string strErrMessage = "";
                // For Init and Setup a downgrade only shows a warning. For Upgrade it sets
                // CanNotInstall and shows an error but, unlike the checks above, stays on this
                // page instead of stepping back.
                switch (parentForm.InstallType)
                {
                    case InstallType.Init:
                    case InstallType.Setup:
                        strErrMessage = Properties.Resources.OldVersionWarning;
                        MessageBox.Show(parentForm, strErrMessage, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;

                    case InstallType.Upgrade:
                        parentForm.CanNotInstall = true;
                        strErrMessage = Properties.Resources.OldVersionError;
                        MessageBox.Show(parentForm, strErrMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
            }

            // Auth disable confirmation
            result = DecideAuthDisableState();
            if (result != ResultCode.OK)
            {
                string strErrMes = CommonFunc.GetErrorMessage(result);
                MessageBox.Show(parentForm, strErrMes, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                parentForm.PerformClickBack();
                return;
            }

            // Update disp
            parentForm.UpdateDisp();
        }

        public override void OnClose()
        {
        }

        /// <summary>
        /// Asks for confirmation only when the auth-disable option is both shown and changeable.
        /// The question defaults to No, and answering No keeps the wizard on this page.
        /// NewAuthEnable false (disable chosen) gets the insecure-connection warning; true gets the
        /// may-not-connect warning.
        /// </summary>
        public override bool OnNext()
        {
            if (parentForm.AuthDisableVisible && parentForm.AuthDisableChangeable)
            {
                string strMessage;
                if (parentForm.NewAuthEnable == false)
                {
                    strMessage = MessageDefine.AuthWarningMessageCheched;
                }
                else
                {
                    strMessage = MessageDefine.AuthWarningMessageUncheched;
                }

                DialogResult result =
                    MessageBox.Show(parentForm, strMessage, parentForm.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Disconnects first. If that fails, the error is shown, the page stays, and the unpacked
        /// firmware data is kept. FWDataFile is cleaned up only after a successful disconnect.
        /// </summary>
        public override bool OnBack()
        {
            // Disconnect
            ResultCode result = ctrlManager.Disconnect();
            if (result != ResultCode.OK)
            {
                string strErrMes = CommonFunc.GetErrorMessage(result);
                MessageBox.Show(parentForm, strErrMes, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                
                return false;
            }
            
            // Cleanup data file
            parentForm.FWDataFile.CleanUp();

            return true;
        }

        public override void OnCancel()
        {
        }

        /// <summary>
        /// The caller passes a disable flag while the form stores an enable flag, so it is
        /// inverted: disable true stores NewAuthEnable false.
        /// </summary>
        public void OnChangeAuthDisable(bool disable)
        {
            parentForm.NewAuthEnable = !disable;
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// The dialog starts from CurCtrlName rather than NewCtrlName, so reopening it shows the
        /// controller's value, not a pending edit; Cancel leaves NewCtrlName unchanged.
        /// </summary>
        public void OnSettingCtrlName()
        {
            using FormInputString dlg = new FormInputString("Controller Name", parentForm.CurCtrlName, MessageDefine.ControllerNameSettingDescription, "");
            if (dlg.ShowDialog(parentForm) == DialogResult.Cancel)
            {
                return;
            }
            parentForm.NewCtrlName = dlg.NewString;
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// Same flow as the controller name, but the dialog also receives SerialNoChangingConfirm
        /// as extra confirmation text.
        /// </summary>
        public void OnSettingSerialNo()
        {
            using FormInputString dlg = new FormInputString("Serial No.", parentForm.CurSerialNo, MessageDefine.SerialNoSettingDescription, MessageDefine.SerialNoChangingConfirm);

            if (dlg.ShowDialog(parentForm) == DialogResult.Cancel)
            {
                return;
            }
            parentForm.NewSerialNo = dlg.NewString;
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// The current MAC is shown as text, and the dialog checks input with
        /// VerifyMacAddressFormat. The accepted string is parsed back into a PhysicalAddress for
        /// NewMacAddress.
        /// </summary>
        public void OnSettingMacAddress()
        {
            using FormInputString dlg = new FormInputString("MAC Address", CommonFunc.MacAddressToString(parentForm.CurMacAddress), MessageDefine.MacAddressSettingDescription, "");

            dlg.isValidString = CommonFunc.VerifyMacAddressFormat;

            if (dlg.ShowDialog(parentForm) == DialogResult.Cancel)
            {
                return;
            }

            System.Net.NetworkInformation.PhysicalAddress naddr = CommonFunc.MacAddressFromString(dlg.NewString);
            
            parentForm.NewMacAddress = naddr;
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// Runs on the pool thread started by OnShow and sets InfoStepProgress before each stage,
        /// so the polling UI thread can display it. The first failing stage's code is returned and
        /// later stages are skipped.
        /// </summary>
        private ResultCode GetInfoThread()
        {
            // CtrlMan
            parentForm.InfoStepProgress = InfoStep.CtrlReading;
            ResultCode result = GetControllerInfo();
            if (result != ResultCode.OK)
            {
                return result;
            }

            // GetNewFirmwareInfo
            parentForm.InfoStepProgress = InfoStep.FileLoading;
            result = GetNewFirmwareInfo();
            if (result != ResultCode.OK)
            {
                return result;
            }

            parentForm.InfoStepProgress = InfoStep.Complete;
            return ResultCode.OK;
        }

        /// <summary>
        /// Reads controller values in a fixed order and stores each on the parent form as soon as
        /// it is read, so values read before a failure stay set. When the name read returns
        /// E_NotReadCtrlName, whatever the out parameter holds is still stored.
        /// </summary>
        private ResultCode GetControllerInfo()
        {
            ResultCode result;
            string strTmp;
            System.Net.NetworkInformation.PhysicalAddress naddr;

            // ControllerName
            result = ctrlManager.GetControllerName(out strTmp);
            if (result != ResultCode.OK && result != ResultCode.E_NotReadCtrlName)
            {
                return result;
            }
            parentForm.CurCtrlName = strTmp;

            // SerialNo
            result = ctrlManager.GetSerialNo(out strTmp);
            // The serial number tolerates the same E_NotReadCtrlName code as the controller name.
            if (result != ResultCode.OK && result != ResultCode.E_NotReadCtrlName)
            {
                return result;
            }
            parentForm.CurSerialNo = strTmp;

            // MAC
            result = ctrlManager.GetMacAddress(out naddr);
            if (result != ResultCode.OK)
            {
                return result;
            }
            parentForm.CurMacAddress = naddr;

            // IP
            System.Net.IPAddress ip, subnet;
            result = ctrlManager.GetIpAddress(out ip, out subnet);
            if (result != ResultCode.OK)
            {
                return result;
            }
            // This IP decides below whether auth state is queried, and DecideAuthDisableState uses
            // it again.
            parentForm.CurIpAddress = ip;
            parentForm.CurSubnetMask = subnet;

            // HardwareType
            byte[] hwtype;
            result = ctrlManager.GetHardwareType(out hwtype);
            if (result != ResultCode.OK)
            {
                return result;
            }
            parentForm.CurHardwareType = hwtype;

            // Auth
            if ((parentForm.InstallType == InstallType.Upgrade) &&
                CommonFunc.IsGlobalAddress(ip))
            {
                // Password state is read only for an Upgrade to a controller on a global address;
                // otherwise CurAuthEnable and CurPasswordExist keep their previous values. Whether
                // a password exists is asked only when authentication is enabled.
                bool enable;
                result = ctrlManager.GetPasswordEnabled(out enable);
                if (result != ResultCode.OK)
                {
                    return result;
                }
                parentForm.CurAuthEnable = enable;

                // Password text not exist
                if (parentForm.CurAuthEnable == true)
                {
                    bool exist;
                    result = ctrlManager.GetAuthPasswordExist(out exist);
                    if (result != ResultCode.OK)
                    {
                        return result;
                    }
                    parentForm.CurPasswordExist = exist;
                }
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// Locates and unpacks the firmware package, then seeds each New value from the matching
        /// current value, with the version taken from the package, so unedited settings stay as
        /// they are. This reset happens on every forward visit and discards earlier edits.
        /// </summary>
        private ResultCode GetNewFirmwareInfo()
        {
            ResultCode result;

            // Directory exist
            if (Directory.Exists(parentForm.FWDataFolder) == false)
            {
                return ResultCode.E_FileNotExist;
            }

            // Filename
            string strPackingFile;
            try
            {
                // If no file matches, indexing element 0 throws and the catch reports E_FileRead,
                // as it does for any file system error here. With several matches the newest
                // last-write time wins; because the comparison is strict, a tie keeps the file
                // listed first.
                string[] strCdpfiles = Directory.GetFiles(parentForm.FWDataFolder, PACKING_FILE_TMP);
                strPackingFile = strCdpfiles[0];
                // Get latest
                if (strCdpfiles.Length > 1)
                {
                    DateTime latest = File.GetLastWriteTime(strPackingFile);
                    for (int i = 1; i < strCdpfiles.Length; i++)
                    {
                        DateTime ctime = File.GetLastWriteTime(strCdpfiles[i]);
                        if (ctime > latest)
                        {
                            strPackingFile = strCdpfiles[i];
                            latest = ctime;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return ResultCode.E_FileRead;
            }

            // Unpack
            result = parentForm.FWDataFile.Unpack(strPackingFile);
            if (result != ResultCode.OK)
            {
                return result;
            }

            // New param
            parentForm.NewVersion = parentForm.FWDataFile.Release.version;
            parentForm.NewCtrlName = parentForm.CurCtrlName;
            parentForm.NewSerialNo = parentForm.CurSerialNo;
            parentForm.NewMacAddress = parentForm.CurMacAddress;
            parentForm.NewAuthEnable = parentForm.CurAuthEnable;

            return ResultCode.OK;
        }

        /// <summary>
        /// Defaults the flags to hidden, not changeable and understood. A non-global address keeps
        /// the option hidden, as does an Upgrade where authentication is off or a password already
        /// exists. Every other case, including Init and Setup on a global address, shows the option
        /// and opens FormAuthConfirm: OK makes it changeable, and any other result clears
        /// AuthDisableUnderstand. Returns OK on every path.
        /// </summary>
        private ResultCode DecideAuthDisableState()
        {
            parentForm.AuthDisableVisible = false;
            parentForm.AuthDisableChangeable = false;
            parentForm.AuthDisableUnderstand = true;

            if (!CommonFunc.IsGlobalAddress(parentForm.CurIpAddress))    // Local only address
            {
                parentForm.AuthDisableVisible = false;
                parentForm.AuthDisableChangeable = false;
                return ResultCode.OK;
            }

            if (parentForm.InstallType == InstallType.Upgrade)
            {
                if (parentForm.CurAuthEnable == false)
                {
                    parentForm.AuthDisableVisible = false;
                    return ResultCode.OK;
                }

                if (parentForm.CurPasswordExist)
                {
                    parentForm.AuthDisableVisible = false;
                    return ResultCode.OK;
                }
            }

            parentForm.AuthDisableVisible = true;

            using FormAuthConfirm dlg2 = new FormAuthConfirm();
            if (dlg2.ShowDialog(parentForm) == DialogResult.OK)
            {
                parentForm.AuthDisableChangeable = true;
            }
            else
            {
                parentForm.AuthDisableUnderstand = false;
            }

            return ResultCode.OK;
        }
    }

    /// <summary>
    /// Fixed UI strings. An &amp; in button text marks the next letter as the WinForms access key,
    /// so Alt+N and Alt+B trigger Next and Back.
    /// </summary>
    static class MessageDefine
    {
        public const string ButtonNext = "Next (&N) >";
        public const string ButtonBack = "< Back(&B)";
        public const string ButtonCancel = "Cancel";
        public const string ButtonConnect = "Connect";
        public const string ButtonInstall = "Install";
        public const string ButtunFinish = "Finish";

        /// <summary>
        /// The Init and Setup descriptions ask for a USB connection; the Upgrade description does
        /// not.
        /// </summary>
        public const string DescriptionTypeInit = "Initialize the controller firmware.\nThe controller setting will be cleared.\n\nPlease connect with a USB cable.";
        public const string DescriptionTypeUpgrade = "Upgrade the controller firmware.\nThe controller settings will be maintained.";
        public const string DescriptionTypeSetup = "Setup the controller firmware.\n\nPlease connect with a USB cable.";

        public const string DescriptionConnect = "This installer can only execute on the controller.\n\nCaution!!\nDo not turn off controller power during the installation.";

        public const string ControllerNameSettingDescription = "Input new Controller Name.";
        public const string SerialNoSettingDescription = "Input New Serial Number.";
        public const string MacAddressSettingDescription = "Input new MAC Address\n  \"XX-XX-XX-XX-XX-XX\"\n  \"XX:XX:XX:XX:XX:XX\"\n  \"XXXXXXXXXXXX\"";
        public const string SerialNoChangingConfirm = "The serial number has changed since the last value.\nContinue?";

        // Copy
        public const string DescriptionCopy_Copying = "Copying data file to the controller.";
        public const string DescriptionCopy_Processing = "Validating and updating data files.";
        public const string DescriptionCopy_ControllerName = "Applying new Controller Name.";
        public const string DescriptionCopy_SerialNo = "Applying new Serial Number.";
        public const string DescriptionCopy_MacAddress = "Applying new MAC Address.";
        public const string DescriptionCopy_PasswordDisable = "Applying new Password Authentication Setting.";
        public const string DescriptionCopy_Restart = "Restarting Controller.";
        public const string DescriptionCopy_Completed = "Installation is complete.";
        public const string DescriptionCopy_Error = "An error occurred during the installation process!";
        public const string CompletedCopy = "Please click the Next button to confirm the installation results.";
        public const string DoNotTurnOff = "Warning: Do not turn off the controller while processing.";

        // Finish
        public const string DescriptionFinish = "Installation completed.";
        public const string DescriptionFinishFailed = "Installation failed.";
        public const string DescriptionWaitRestart = "Waiting for controller to restart.";
        public const string VersionUpdateFailed = "Controller version has not been updated.";

        // Auth confirm
        public const string AuthConfirmTitle = "Attention";
        public const string AuthConfirmMessage1 = "If you do not have the latest version of RC+, you will not be able to connect to the controller by the following methods after installation the firmware.\n\n    Ethernet* Including RC+ API\n    Remote Ethernet";
        public const string AuthConfirmMessage2 = "To avoid this problem, disable the connection password in the next step.\nConnection will not be secured if the password is disabled.";
        /// <summary>
        /// PageInfo.OnNext shows the Cheched text when NewAuthEnable is false and the Uncheched
        /// text when it is true.
        /// </summary>
        public const string AuthWarningMessageCheched = "Connection will not be secured if the password authentication is disabled.\nAre you sure you want to install the firmware?";
        public const string AuthWarningMessageUncheched = "You may not be able to connect to the controller after installation.\nAre you sure you want to install the firmware?";
    }

    /// <summary>
    /// Identifies each wizard page; PageSelect passes Select and PageInfo passes Info to the
    /// WizardPage constructor.
    /// </summary>
    public enum PageIdx
    {
        Select,
        Connect,
        Info,
        Copy,
        Finish
    }

    public struct Range
    {
        public uint min;
        public uint max;
    }
}
