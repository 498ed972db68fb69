/*
 * Runs a five-step controller firmware wizard: select install type, connect, review controller
 * info, install, finish. Each step is a WizardPage held in a list whose order must match both the
 * PageIdx values and the tab order. Navigation buttons call the current page's OnNext or OnBack
 * and move only when it returns true. The pages and the install worker write state into this
 * form's public properties, then call UpdateDisp, which moves onto the UI thread and repaints only
 * the visible step from that state. ControllerManager is shared by every page except the select
 * page, and it is disconnected when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CtrlSetup.Properties;
using CtrlSetupLib;
using System.Net;

namespace CtrlSetup
{
	public class FormCtrlSetup : Form
	{
		#region ------------ Public property ------------

		/// <summary>
		/// Flags set only through this class's own setters. ParseCommanLine resets all five to
		/// false before it reads the arguments.
		/// </summary>
		public bool EnableSetupInstall { get; private set; }
		public bool EnableMacAddresSetting { get; private set; }
		public bool SpecifiedFWDataFolder { get; private set; }
		public bool RMSMode { get; private set; }
		public bool SetHardwareType { get; private set; }
		public IPAddress RMSIPAddress { get; private set; }
		public byte[] NewHardwareType { get; private set; }

		#endregion --------------------------------------

		#region ------------ Public member ------------

		public string BaseFolder { get; private set; }
		/// <summary>
		/// State shared between this form and the pages. Pages write these values, and the
		/// UpdateDisp* methods only read them to fill the controls.
		/// </summary>
		public string FWDataFolder { get; set; }
		public FileUnpack FWDataFile { get; set; } = new FileUnpack();

		public InstallType InstallType { get; set; }
		public bool RecoveryMode { get; set; }
		public ConnectionType ConnectType { get; set; }
		public IPAddress ConnectIpAddress { get; set; } = ControllerAddress.AddrEthernet;
		/// <summary>
		/// Starts at the library default and is replaced only by a /RNDISPort=n argument that
		/// parses as an int.
		/// </summary>
		public int PortRNDIS { get; private set; } = ControllerAddress.PortRNDIS;
		public HWINFO ControllerType { get; set; }
		public bool CanNotInstall { get; set; }
		public DateTime UpgradeExpairy { get; set; }

		#region ------------ Current controller data ------------

		public ushort[] CurVersion { get; set; }
		public string CurCtrlName { get; set; }
		public string CurSerialNo { get; set; }
		public System.Net.NetworkInformation.PhysicalAddress CurMacAddress { get; set; }
		public byte[] CurHardwareType { get; set; }
		public IPAddress CurIpAddress { get; set; } = new IPAddress(0);
		public IPAddress CurSubnetMask { get; set; } = new IPAddress(0);
		public bool CurAuthEnable { get; set; }
		public bool CurPasswordExist { get; set; }

		#endregion ---------------------------------------

		#region ------------ New controller data ------------

		public ushort[] NewVersion { get; set; }
		public string NewCtrlName { get; set; }
		public string NewSerialNo { get; set; }
		public System.Net.NetworkInformation.PhysicalAddress NewMacAddress { get; set; }
		public bool NewAuthEnable { get; set; }
		public bool VersionDown { get; set; }

		#endregion ---------------------------------------

		#region ------------ Information data ------------

		public bool AuthDisableVisible { get; set; }
		public bool AuthDisableChangeable { get; set; }
		public bool AuthDisableUnderstand { get; set; }
		public InfoStep InfoStepProgress { get; set; }

		#endregion ---------------------------------------

		#region ------------ Copy/Unzip data ------------

		public CopyStep CopyStepProgress { get; set; }
		/// <summary>
		/// Indexed by (int)CopyStep, and its length is the number of enum values. The enum values
		/// must therefore be contiguous from 0, or an index will fall outside the array.
		/// </summary>
		public bool[] CopyStepTarget { get; set; } = new bool[Enum.GetValues(typeof(CopyStep)).Length];
		/// <summary>
		/// Progress text for each step. UpdateDispCopy stops before Complete, so the Complete text
		/// never appears in the progress list.
		/// </summary>
		static public Dictionary<CopyStep, string> InstallProgress = new Dictionary<CopyStep, string>()
		{
			{CopyStep.Copying, "Transfer firmware data file"},
			{CopyStep.Processing, "Install firmware"},
			{CopyStep.ControllerName, "Send controller name"},
			{CopyStep.SerialNo, "Send serial number"},
			{CopyStep.MacAddress, "Send MAC address"},
			{CopyStep.HardwareType, "Send hardware type"},
			{CopyStep.PasswordDissable, "Send password authentication"},
			{CopyStep.Restart, "Restart Controller"},
			{CopyStep.Complete, "Complete"},
		};


		#endregion ---------------------------------------

		#region ------------ Finish data ------------

		public bool WaitNewInfo { get; set; }

		#endregion ---------------------------------------

		public bool InstallationFailed { get; set; }
		public bool InvalidVersion { get; set; }


		#endregion --------------------------------------
		#region ------------ Private member ------------

		/// <summary>
		/// Order matters: index 0..4 is Select, Connect, Info, Copy, Finish. The GetPage* casts and
		/// the PageIdx comparisons depend on this order.
		/// </summary>
		private List<WizardPage> wizardPages;
		private ControllerManager ctrlManager = new ControllerManager();
		/// <summary>
		/// -1 means no page has been shown yet. UpdateDisp and UpdateButtonName do nothing while it
		/// holds this value.
		/// </summary>
		private int currentPage = -1;
		private string _strEULA = "";

		#endregion --------------------------------------

		#region ------------ Public method ------------

		public FormCtrlSetup(string[] args)
		{
			InitializeComponent();

			// Makes the executable's folder the working directory before BaseFolder is taken from
			// it and before LoadEULA opens its relative file name.
			Environment.CurrentDirectory = Directory.GetParent(Assembly.GetEntryAssembly().Location).FullName;
			ParseCommanLine(args);
			BaseFolder = Environment.CurrentDirectory;

			wizardPages = new List<WizardPage>();
			// Pages are added in PageIdx order so that the list index, the tab index and the enum
			// value stay the same.
			wizardPages.Add(new PageSelect(this));
			wizardPages.Add(new PageConnect(this, ctrlManager));
			wizardPages.Add(new PageInfo(this, ctrlManager));
			wizardPages.Add(new PageCopy(this, ctrlManager));
			wizardPages.Add(new PageFinish(this, ctrlManager));

			InstallType = InstallType.Upgrade;

			// Overwrites the designer's placeholder text. This raises TextChanged, which passes
			// the default address to the connect page.
			textBoxIpAddress.Text = ConnectIpAddress.ToString();
		}

		#endregion --------------------------------------
		#region ------------ FormCtrlSetup function ------------

		private void FormCtrlSetup_Load(object sender, EventArgs e)
		{
			Text = Resources.DialogTitle;

			// A fixed 0×1 item size with button appearance hides the tab headers, so users can
			// change pages only with the Back and Next buttons.
			tabControlWizard.Appearance = TabAppearance.Buttons;
			tabControlWizard.SizeMode = TabSizeMode.Fixed;
			tabControlWizard.ItemSize = new Size(0, 1);
			LoadEULA();
		}

		private void FormCtrlSetup_Shown(object sender, EventArgs e)
		{
			// currentPage is -1 at this point, so ShowPage(0) always runs and calls the first
			// page's OnShow.
			ShowPage(0);

			if (FormCommLog.formCommLog != null) {
				// Places the communication log window, if one exists, directly to the right of the
				// wizard.
				FormCommLog.formCommLog.Top = this.Top;
				FormCommLog.formCommLog.Left = this.Right;
			}
		}

		private void FormCtrlSetup_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Each page gets OnClose before the shared controller connection is dropped and the
			// firmware data file is cleaned up.
			foreach (var page in wizardPages) {
				page.OnClose();
			}
			wizardPages.Clear();
			ctrlManager.Disconnect();

			FWDataFile.CleanUp();

            FormCommLog.CloseCommlog();
		}

		#endregion ---------------------------------------

		/// <summary>
		/// Reads "option=value" arguments. Only /RNDISPort and /RMS are recognized, and the match
		/// is case-sensitive because ignoreCase is false.
		/// </summary>
		private void ParseCommanLine(string[] args)
		{
			EnableSetupInstall = false;
			EnableMacAddresSetting = false;
			SpecifiedFWDataFolder = false;
			RMSMode = false;
			SetHardwareType = false;
			foreach (string arg in args) {
				string option = arg;
				string value = "";
				// Splits at the first '='. For example, "/RNDISPort=5000" gives option
				// "/RNDISPort" and value "5000". An argument with no '=' or a leading '=' is kept
				// whole as the option, with an empty value.
				int n_idx = arg.IndexOf('=');
				if (n_idx > 0) {
					option = arg.Substring(0, n_idx);
					value = arg.Substring(n_idx + 1);
				}

                if (option.Length >= 2) {
					if (string.Compare(option, "/RNDISPort", false) == 0) {
						// A value that does not parse, such as "/RNDISPort=abc", leaves the
						// default port in place.
						if (int.TryParse(value, out int port))
						{
							PortRNDIS = port;
						}

					} else if (string.Compare(option, "/RMS", false) == 0) {
						// RMS mode is switched on even when the value is not a valid address. In
						// that case RMSIPAddress keeps its earlier value.
						RMSMode = true;
						if (CommonFunc.VerifyIPAddress(value)) {
							RMSIPAddress = IPAddress.Parse(value);
						}
					}
				}
			}
		}
		/// <summary>
		/// Loads the license text shown on the select page. Any failure to open or read the file
		/// replaces it with a fixed reference text.
		/// </summary>
		private void LoadEULA()
		{
			_strEULA = "";
			try {
				// The relative path resolves against the executable's folder because the
				// constructor set the current directory first.
				using (StreamReader sr = new StreamReader(@"EULA_en.txt", Encoding.GetEncoding("UTF-8"))) {
					_strEULA = sr.ReadToEnd();
				}
			} catch {
				_strEULA = "https://support.example/terms/";
			}
		}

		/// <summary>
		/// Switches to a page and updates the title and buttons. Calling it with the page already
		/// shown does nothing.
		/// </summary>
		private void ShowPage(int page)
		{
			if (currentPage == page)
				return;

			// True when moving backward, so the page's OnShow can tell a return from a first
			// visit.
			bool former = (currentPage > page);
			currentPage = page;
			tabControlWizard.SelectedIndex = currentPage;
			buttonBack.Enabled = page > 0;
			// On the last page, Next is disabled because buttonNext_Click has no page to move to.
			buttonNext.Enabled = page < (wizardPages.Count - 1);

			string installType = "";
			// Every step after the select page shows the chosen install type in the title. For
			// example, Upgrade on the connect page with five pages gives "{title} <Upgrade> - Step
			// 2/5".
			if (currentPage != (int)PageIdx.Select) {
				switch (InstallType) {
					case InstallType.Init:
						installType = radioInstallTypeInit.Text;
						break;
					case InstallType.Upgrade:
						installType = radioInstallTypeUpgrade.Text;
						break;
					case InstallType.Setup:
						installType = radioInstallTypeSetup.Text;
						break;
				}
				if (installType != "") {
					installType = " <" + installType + ">";
				}
			}
			Text = string.Format("{0}{1} - Step {2}/{3}", Resources.DialogTitle, installType, currentPage + 1, wizardPages.Count);

			wizardPages[currentPage].OnShow(former);
			UpdateButtonName();
		}

		/// <summary>
		/// May be called from any thread. Off the UI thread it queues itself with BeginInvoke and
		/// returns at once, so the caller does not wait for the repaint.
		/// </summary>
		public void UpdateDisp()
		{
			if (currentPage == -1) return;

			if (InvokeRequired) {
				BeginInvoke(new UpdateDispDelegate(UpdateDisp));
                return;
			}

			// Dispatches on the page's own PageIndex. Each UpdateDisp* method also checks
			// currentPage against its PageIdx value.
			switch (wizardPages[currentPage].PageIndex) {
				case PageIdx.Select:
					UpdateDispSelect();
					break;
				case PageIdx.Connect:
					UpdateDispConnect();
					break;
				case PageIdx.Info:
					UpdateDispInfo();
					break;
				case PageIdx.Copy:
					UpdateDispCopy();
					break;
				case PageIdx.Finish:
					UpdateDispFinish();
					break;
			}
		}
		delegate void UpdateDispDelegate();

		/// <summary>
		/// Sets the Next label for the page's action, such as "Connect" on the connect step and
		/// "Install" on the info step. On the finish step, Cancel reads "Finish".
		/// </summary>
		private void UpdateButtonName()
		{
			if (currentPage == -1) return;

			switch (wizardPages[currentPage].PageIndex) {
				case PageIdx.Select:
					buttonNext.Text = "Next (&N) >";
					buttonBack.Text = "< Back(&B)";
					buttonCancel.Text = "Cancel";
					break;
				case PageIdx.Connect:
					buttonNext.Text = "Connect";
					buttonBack.Text = "< Back(&B)";
					buttonCancel.Text = "Cancel";
					break;
				case PageIdx.Info:
					buttonNext.Text = "Install";
					buttonBack.Text = "< Back(&B)";
					buttonCancel.Text = "Cancel";
					break;
				case PageIdx.Copy:
					buttonNext.Text = "Next (&N) >";
					buttonBack.Text = "< Back(&B)";
					buttonCancel.Text = "Cancel";
					break;
				case PageIdx.Finish:
					buttonNext.Text = "Next (&N) >";
					buttonBack.Text = "< Back(&B)";
					buttonCancel.Text = "Finish";
					break;
			}
		}

		/// <summary>
		/// Lets pages move the wizard through the same button handlers as a user click. If the
		/// button is disabled, PerformClick does nothing.
		/// </summary>
		public void PerformClickNext()
		{
			buttonNext.PerformClick();
		}

		public void PerformClickBack()
		{
			buttonBack.PerformClick();
		}


		#region ------------ Cancel/Next/Back button ------------

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Asks for confirmation on every step except Finish. No is the default button, so
			// pressing Enter does not cancel.
			if (currentPage != (int)PageIdx.Finish) {
				if (MessageBox.Show(this, "Are you sure you want to CANCEL?",
                        Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No) {
					return;
				}
			}

			Cursor.Current = Cursors.WaitCursor;

			// The current page's OnCancel runs before Close, and Close then triggers FormClosing
			// cleanup for all pages.
			wizardPages[currentPage].OnCancel();
			Close();
		}
		private void buttonNext_Click(object sender, EventArgs e)
		{
			if (currentPage < 0) return;
			// With five pages, Next works only from pages 0 to 3. The page's OnNext can still
			// block the move by returning false, for example while validating or connecting.
			if (currentPage > wizardPages.Count - 2) return;

			Cursor.Current = Cursors.WaitCursor;

			if (wizardPages[currentPage].OnNext() == false) {
				return;
			}

			ShowPage(currentPage + 1);
		}
		private void buttonBack_Click(object sender, EventArgs e)
		{
			// Back is ignored on the first page. The current page's OnBack decides whether the
			// move happens.
			if (currentPage < 1) return;
			if (currentPage > wizardPages.Count - 1) return;

			Cursor.Current = Cursors.WaitCursor;

			if (wizardPages[currentPage].OnBack() == false) {
				return;
			}

			ShowPage(currentPage - 1);
		}

		#endregion --------------------------------------

		#region ------------ PageSelect ------------

		private PageSelect GetPageSelect()
		{
			return (PageSelect)wizardPages[0];
		}
		/// <summary>
		/// Rebuilds the select page from the current state. The description is the page's text
		/// followed by a separator and the license text.
		/// </summary>
		private void UpdateDispSelect()
		{
			if (currentPage != (int)PageIdx.Select) return;

            radioInstallTypeSetup.Visible = EnableSetupInstall;
			switch (InstallType){
				case InstallType.Init:
					// Setting Checked changes the radio state and raises
					// radioInstalType_CheckedChanged, which reports the selection to the select
					// page again.
					radioInstallTypeInit.Checked = true;
					break;
				case InstallType.Upgrade:
					radioInstallTypeUpgrade.Checked = true;
					break;
				case InstallType.Setup:
					radioInstallTypeSetup.Checked = true;
					break;
			}

			string strText = GetPageSelect().GetDescription();
			strText += "\n\n";
			strText += "Before the installation, please confirm \"Terms\" below.\n";
			strText += "------------------------------------------------------------------------------------------\n";
			strText += _strEULA;
			// The text box needs CRLF line endings to break lines, so each bare LF is expanded.
			strText = strText.Replace("\n", "\r\n");
			labelDescriptionInstalType.Text = strText;
		}
		/// <summary>
		/// Runs for both the radio that was cleared and the one that was set. The chain reads
		/// whichever radio is now checked and returns if none is.
		/// </summary>
		private void radioInstalType_CheckedChanged(object sender, EventArgs e)
		{
			InstallType installType;
			if (radioInstallTypeInit.Checked) {
				installType = InstallType.Init;
			} else if (radioInstallTypeUpgrade.Checked) {
				installType = InstallType.Upgrade;
			} else if (radioInstallTypeSetup.Checked) {
				installType = InstallType.Setup;
			} else {
				return;
			}

			GetPageSelect().OnSelectInstalType(installType);
		}

		#endregion ---------------------------------------

		#region ------------ PageConnect ------------

		private PageConnect GetPageConnect()
		{
			return (PageConnect)wizardPages[1];
		}
		private void UpdateDispConnect()
		{
			if (currentPage != (int)PageIdx.Connect) return;

			labelDescriptionConnect.Text = GetPageConnect().GetDescription();
			// Ethernet is offered only for Upgrade installs. Other install types can connect only
			// through USB.
			radioConnectionEthernet.Enabled = (InstallType == InstallType.Upgrade);

			switch (ConnectType) {
				case ConnectionType.USB:
					radioConnectionUSB.Checked = true;
					textBoxIpAddress.Enabled = false;
					break;
				case ConnectionType.Ethernet:
					radioConnectionEthernet.Checked = true;
					textBoxIpAddress.Enabled = true;
					break;
			}

			// USB leaves both flags at their passing values, so Next is enabled. For Ethernet,
			// text that does not parse, or a parsed address outside the private ranges, turns the
			// box pink and disables Next.
			bool parseError = false;
			bool pvstIP = true;
			if (ConnectType == ConnectionType.Ethernet) {
				parseError = !CommonFunc.VerifyIPAddress(textBoxIpAddress.Text);
				if (!parseError) {
					pvstIP = CommonFunc.IsPrivateAddress(IPAddress.Parse(textBoxIpAddress.Text));
				}
			}
			textBoxIpAddress.BackColor = (parseError || pvstIP == false ? Color.LightPink : System.Drawing.SystemColors.Window);
			labelPrivateIpAddress.Visible = (pvstIP == false);
			buttonNext.Enabled = (parseError == false && pvstIP == true);
		}
		/// <summary>
		/// Any state other than USB checked counts as Ethernet, including the moment during a
		/// switch when neither radio is checked.
		/// </summary>
		private void radioConnection_CheckedChanged(object sender, EventArgs e)
		{
			ConnectionType connectionType;
			if (radioConnectionUSB.Checked) {
				connectionType = ConnectionType.USB;
			} else {
				connectionType = ConnectionType.Ethernet;
			}

			GetPageConnect().OnSelectConnectionType(connectionType);
		}

		/// <summary>
		/// Each keystroke goes to the connect page, which can store the address and call UpdateDisp
		/// to revalidate it.
		/// </summary>
		private void textBoxIpAddress_TextChanged(object sender, EventArgs e)
		{
			GetPageConnect().OnChangeIpAddress(textBoxIpAddress.Text);
		}

		#endregion ---------------------------------------

		#region ------------ PageInfo ------------

		private PageInfo GetPageInfo()
		{
			return (PageInfo)wizardPages[2];
		}
		/// <summary>
		/// Fills the current and new columns of the info step. The name, serial and MAC setting
		/// buttons appear only for Setup installs, and the MAC and hardware type rows also depend
		/// on their own flags.
		/// </summary>
		private void UpdateDispInfo()
		{
			if (currentPage != (int)PageIdx.Info) return;

			bool enbable = (InstallType == InstallType.Setup);
			buttonInfoSettingCtrlName.Visible = enbable;
			buttonInfoSettingSerialNo.Visible = enbable;
			buttonInfoSettingMacAddress.Visible = enbable && EnableMacAddresSetting;
			labelInfoMacAddressNew.Visible = enbable && EnableMacAddresSetting;
			labelInfoHardwareType.Visible = (enbable && SetHardwareType);
			labelInfoHardwareTypeCur.Visible = (enbable && SetHardwareType);
			labelInfoHardwareTypeNew.Visible = (enbable && SetHardwareType);

			// Copied into a local because a property cannot be passed by ref.
			ushort[] version = CurVersion;
			labelInfoVersionCur.Text = RecoveryMode ? "Recovery Mode" : CommonFunc.VersionToString(ref version);
			labelInfoCtrlNameCur.Text = CurCtrlName;
			labelInfoSerialNoCur.Text = CurSerialNo;
			labelInfoMacAddressCur.Text = CommonFunc.MacAddressToString(CurMacAddress);
			labelInfoIpAddressCur.Text = CurIpAddress.ToString();
			labelInfoSubnetMaskCur.Text = CurSubnetMask.ToString();
			// Only the first byte of the hardware type array is shown, and nothing is written when
			// the array is null.
			if (labelInfoHardwareTypeCur.Visible && CurHardwareType != null) {
				labelInfoHardwareTypeCur.Text = CurHardwareType[0].ToString();
			}
			version = NewVersion;
			labelInfoVersionNew.Text = CommonFunc.VersionToString(ref version);
			labelInfoVersionNew.ForeColor = VersionDown ? Color.Red : System.Drawing.SystemColors.ControlText;
			labelInfoCtrlNameNew.Text = NewCtrlName;
			labelInfoSerialNoNew.Text = NewSerialNo;
			if (labelInfoMacAddressNew.Visible) {
				labelInfoMacAddressNew.Text = CommonFunc.MacAddressToString(NewMacAddress);
			}
			if (labelInfoHardwareTypeNew.Visible && NewHardwareType != null) {
				labelInfoHardwareTypeNew.Text = NewHardwareType[0].ToString();
			}

			checkBoxInfoAuthDisable.Visible = AuthDisableVisible;
			checkBoxInfoAuthDisable.Enabled = AuthDisableChangeable;
			// The box shows the inverse of NewAuthEnable. When the value changes, CheckedChanged
			// reports it back to the info page.
			checkBoxInfoAuthDisable.Checked = !NewAuthEnable;

			// Install and the setting buttons stay disabled until AuthDisableUnderstand is set.
			// CanNotInstall also blocks Install.
			buttonNext.Enabled = AuthDisableUnderstand && !CanNotInstall;
			buttonInfoSettingCtrlName.Enabled = AuthDisableUnderstand;
			buttonInfoSettingSerialNo.Enabled = AuthDisableUnderstand;
			buttonInfoSettingMacAddress.Enabled = AuthDisableUnderstand;

			switch (InfoStepProgress) {
				case InfoStep.Complete:
					labelReading.Visible = false;
					labelLoading.Visible = false;
					break;
				case InfoStep.CtrlReading:
					// While a step is in progress, each UpdateDisp call flips the label's
					// visibility, so repeated calls make it blink.
					labelReading.Visible = (!labelReading.Visible);
					labelLoading.Visible = false;
					break;
				case InfoStep.FileLoading:
					labelReading.Visible = false;
					labelLoading.Visible = (!labelLoading.Visible);
					break;
			}
		}

		private void checkBoxInfoAuthDisable_CheckedChanged(object sender, EventArgs e)
		{
			GetPageInfo().OnChangeAuthDisable(checkBoxInfoAuthDisable.Checked);
		}


		private void buttonInfoSettingCtrlName_Click(object sender, EventArgs e)
		{
			GetPageInfo().OnSettingCtrlName();
		}
		private void buttonInfoSettingSerialNo_Click(object sender, EventArgs e)
		{
			GetPageInfo().OnSettingSerialNo();
		}
		private void buttonInfoSettingMacAddress_Click(object sender, EventArgs e)
		{
			GetPageInfo().OnSettingMacAddress();
		}

		#endregion ---------------------------------------

		#region ------------ PageCopy ------------

		private PageCopy GetPageCopy()
		{
			return (PageCopy)wizardPages[3];
		}
		/// <summary>
		/// Lists the selected install steps with a marker for each. For example, with targets
		/// Copying, Processing and Restart and progress at Processing, it shows "✓ Transfer
		/// firmware data file", "→ Install firmware" and "   Restart Controller".
		/// </summary>
		private void UpdateDispCopy()
		{
			if (currentPage != (int)PageIdx.Copy) return;

			labelDescriptionCopy.Text = GetPageCopy().GetDescription();

			string strProgress = "";
			foreach (CopyStep step in Enum.GetValues(typeof(CopyStep))) {
				if (step == CopyStep.Complete) break;
				if (CopyStepTarget[(int)step]) {
					// Compares by enum value, so a step is marked done when it comes before the
					// current step in declaration order.
					if (step < CopyStepProgress) {
						strProgress += "✓ ";
					} else if (step == CopyStepProgress) {
						strProgress += "→ ";
					} else {
						strProgress += "   ";
					}
					strProgress += InstallProgress[step] + "\n";
				}
			}
			labelProgress.Text = strProgress;

			// While installing, all three buttons are locked. After a failure, Cancel is available
			// and Back works only if the controller is still connected. Once complete, only Next
			// is enabled.
			if (CopyStepProgress != CopyStep.Complete) {
				if (InstallationFailed == false) {
					buttonNext.Enabled = false;
					buttonBack.Enabled = false;
					buttonCancel.Enabled = false;
					labelCompletedCopy.ForeColor = Color.Black;
                } else {
					buttonNext.Enabled = false;
					buttonBack.Enabled = ctrlManager.Connected;
					buttonCancel.Enabled = true;
					labelCompletedCopy.ForeColor = Color.Red;
				}
			} else {
				buttonNext.Enabled = true;
				buttonBack.Enabled = false;
				buttonCancel.Enabled = false;
				labelCompletedCopy.ForeColor = Color.Blue;
			}
			labelCompletedCopy.Text = GetPageCopy().GetCompDescription();
			labelCompletedCopy.Visible = true;
		}

		#endregion ---------------------------------------

		#region ------------ PageFinish ------------

		private PageFinish GetPageFinish()
		{
			return (PageFinish)wizardPages[4];
		}
		/// <summary>
		/// Shows the controller data read back after installing. While WaitNewInfo is set, Cancel,
		/// which reads Finish on this page, is disabled and the wait cursor is shown.
		/// </summary>
		private void UpdateDispFinish()
		{
			if (currentPage != (int)PageIdx.Finish) return;

			labelDescriptionFinish.Text = GetPageFinish().GetDescription();

			if (InstallType == InstallType.Setup && SetHardwareType) {
				labelFinishHardwareType.Visible = true;
				labelFinishHardwareTypeCur.Visible = true;
			}else{
				labelFinishHardwareType.Visible = false;
				labelFinishHardwareTypeCur.Visible = false;
			}

			if (WaitNewInfo) {
				buttonCancel.Enabled = false;
				this.Cursor = Cursors.WaitCursor;
			} else {
				// After a failure, the data labels are not filled and only the description is
				// coloured red.
				if (InstallationFailed == false) {
					ushort[] version = CurVersion;
					labelFinishVersionCur.Text = CommonFunc.VersionToString(ref version);
					labelFinishCtrlNameCur.Text = CurCtrlName;
					labelFinishSerialNoCur.Text = CurSerialNo;
					labelFinishMacAddressCur.Text = CommonFunc.MacAddressToString(CurMacAddress);
					labelFinishIpAddressCur.Text = CurIpAddress.ToString();
					labelFinishSubnetMaskCur.Text = CurSubnetMask.ToString();
					if (labelFinishHardwareTypeCur.Visible && CurHardwareType != null) {
						labelFinishHardwareTypeCur.Text = CurHardwareType[0].ToString();
					}
					// A version flagged as invalid colours the description and version rows red,
					// while the other values are still shown.
					if (InvalidVersion) {
						labelDescriptionFinish.ForeColor = Color.Red;
						labelFinishVersion.ForeColor = Color.Red;
						labelFinishVersionCur.ForeColor = Color.Red;
					}
				} else {
					labelDescriptionFinish.ForeColor = Color.Red;
				}

				buttonCancel.Enabled = true;
				this.Cursor = Cursors.Default;
			}
			// Finish has no Next or Back, so Cancel, labelled Finish, is the only way to close the
			// wizard.
			buttonNext.Visible = false;
			buttonBack.Visible = false;
		}

        #endregion ---------------------------------------

        #region Windows Form のデザイナで生成されたコード

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を
		///             false。</param>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer components before the base class disposes the controls.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード/// 

		/// <summary>
		/// Creates and places every control and wires its events. The tabs are added in PageIdx
		/// order to match the wizardPages list.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCtrlSetup));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonBack = new System.Windows.Forms.Button();
			this.buttonNext = new System.Windows.Forms.Button();
			this.tabControlWizard = new System.Windows.Forms.TabControl();
			this.tabSelect = new System.Windows.Forms.TabPage();
			this.labelDescriptionInstalType = new System.Windows.Forms.TextBox();
			this.groupBoxInstallType = new System.Windows.Forms.GroupBox();
			this.radioInstallTypeSetup = new System.Windows.Forms.RadioButton();
			this.radioInstallTypeUpgrade = new System.Windows.Forms.RadioButton();
			this.radioInstallTypeInit = new System.Windows.Forms.RadioButton();
			this.tabConnect = new System.Windows.Forms.TabPage();
			this.groupBoxConnectionType = new System.Windows.Forms.GroupBox();
			this.labelPrivateIpAddress = new System.Windows.Forms.Label();
			this.textBoxIpAddress = new System.Windows.Forms.TextBox();
			this.radioConnectionEthernet = new System.Windows.Forms.RadioButton();
			this.radioConnectionUSB = new System.Windows.Forms.RadioButton();
			this.labelDescriptionConnect = new System.Windows.Forms.Label();
			this.tabInfo = new System.Windows.Forms.TabPage();
			this.checkBoxInfoAuthDisable = new System.Windows.Forms.CheckBox();
			this.buttonInfoSettingMacAddress = new System.Windows.Forms.Button();
			this.buttonInfoSettingCtrlName = new System.Windows.Forms.Button();
			this.buttonInfoSettingSerialNo = new System.Windows.Forms.Button();
			this.labelInfoHardwareType = new System.Windows.Forms.Label();
			this.labelInfoSubnetMask = new System.Windows.Forms.Label();
			this.labelInfoIpAddress = new System.Windows.Forms.Label();
			this.labelInfoMacAddress = new System.Windows.Forms.Label();
			this.labelInfoSerialNo = new System.Windows.Forms.Label();
			this.labelInfoCtrlName = new System.Windows.Forms.Label();
			this.labelInfoNew = new System.Windows.Forms.Label();
			this.labelLoading = new System.Windows.Forms.Label();
			this.labelReading = new System.Windows.Forms.Label();
			this.labelInfoCurrent = new System.Windows.Forms.Label();
			this.labelInfoVersionNew = new System.Windows.Forms.Label();
			this.labelInfoSerialNoNew = new System.Windows.Forms.Label();
			this.labelInfoCtrlNameNew = new System.Windows.Forms.Label();
			this.labelInfoCtrlNameCur = new System.Windows.Forms.Label();
			this.labelInfoMacAddressNew = new System.Windows.Forms.Label();
			this.labelInfoHardwareTypeNew = new System.Windows.Forms.Label();
			this.labelInfoHardwareTypeCur = new System.Windows.Forms.Label();
			this.labelInfoSubnetMaskCur = new System.Windows.Forms.Label();
			this.labelInfoIpAddressCur = new System.Windows.Forms.Label();
			this.labelInfoMacAddressCur = new System.Windows.Forms.Label();
			this.labelInfoSerialNoCur = new System.Windows.Forms.Label();
			this.labelInfoVersionCur = new System.Windows.Forms.Label();
			this.labelInfoVersion = new System.Windows.Forms.Label();
			this.tabCopy = new System.Windows.Forms.TabPage();
			this.labelProgress = new System.Windows.Forms.Label();
			this.labelCompletedCopy = new System.Windows.Forms.Label();
			this.labelDescriptionCopy = new System.Windows.Forms.Label();
			this.tabFinish = new System.Windows.Forms.TabPage();
			this.labelFinishHardwareType = new System.Windows.Forms.Label();
			this.labelFinishSubnetMask = new System.Windows.Forms.Label();
			this.labelFinishIpAddress = new System.Windows.Forms.Label();
			this.labelFinishHardwareTypeCur = new System.Windows.Forms.Label();
			this.labelFinishSubnetMaskCur = new System.Windows.Forms.Label();
			this.labelFinishIpAddressCur = new System.Windows.Forms.Label();
			this.labelFinishMacAddress = new System.Windows.Forms.Label();
			this.labelFinishMacAddressCur = new System.Windows.Forms.Label();
			this.labelFinishSerialNo = new System.Windows.Forms.Label();
			this.labelFinishCtrlName = new System.Windows.Forms.Label();
			this.labelFinishCtrlNameCur = new System.Windows.Forms.Label();
			this.labelFinishSerialNoCur = new System.Windows.Forms.Label();
			this.labelFinishVersionCur = new System.Windows.Forms.Label();
			this.labelFinishVersion = new System.Windows.Forms.Label();
			this.labelDescriptionFinish = new System.Windows.Forms.Label();
			this.tabControlWizard.SuspendLayout();
			this.tabSelect.SuspendLayout();
			this.groupBoxInstallType.SuspendLayout();
			this.tabConnect.SuspendLayout();
			this.groupBoxConnectionType.SuspendLayout();
			this.tabInfo.SuspendLayout();
			this.tabCopy.SuspendLayout();
			this.tabFinish.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.Location = new System.Drawing.Point(450, 251);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonBack
			// 
			this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonBack.Location = new System.Drawing.Point(273, 251);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.Size = new System.Drawing.Size(75, 23);
			this.buttonBack.TabIndex = 4;
			this.buttonBack.Text = "< Back (&B)";
			this.buttonBack.UseVisualStyleBackColor = true;
			this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
			// 
			// buttonNext
			// 
			this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonNext.Location = new System.Drawing.Point(354, 251);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(75, 23);
			this.buttonNext.TabIndex = 5;
			this.buttonNext.Text = "Next (&N) >";
			this.buttonNext.UseVisualStyleBackColor = true;
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// tabControlWizard
			// 
			this.tabControlWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControlWizard.Controls.Add(this.tabSelect);
			this.tabControlWizard.Controls.Add(this.tabConnect);
			this.tabControlWizard.Controls.Add(this.tabInfo);
			this.tabControlWizard.Controls.Add(this.tabCopy);
			this.tabControlWizard.Controls.Add(this.tabFinish);
			this.tabControlWizard.Location = new System.Drawing.Point(13, 12);
			this.tabControlWizard.Name = "tabControlWizard";
			this.tabControlWizard.SelectedIndex = 0;
			this.tabControlWizard.Size = new System.Drawing.Size(512, 233);
			this.tabControlWizard.TabIndex = 3;
			// 
			// tabSelect
			// 
			this.tabSelect.Controls.Add(this.labelDescriptionInstalType);
			this.tabSelect.Controls.Add(this.groupBoxInstallType);
			this.tabSelect.Location = new System.Drawing.Point(4, 23);
			this.tabSelect.Name = "tabSelect";
			this.tabSelect.Padding = new System.Windows.Forms.Padding(3);
			this.tabSelect.Size = new System.Drawing.Size(504, 206);
			this.tabSelect.TabIndex = 0;
			this.tabSelect.Text = "Select";
			this.tabSelect.UseVisualStyleBackColor = true;
			// 
			// labelDescriptionInstalType
			// 
			this.labelDescriptionInstalType.BackColor = System.Drawing.SystemColors.Control;
			this.labelDescriptionInstalType.Location = new System.Drawing.Point(186, 7);
			this.labelDescriptionInstalType.Multiline = true;
			this.labelDescriptionInstalType.Name = "labelDescriptionInstalType";
			this.labelDescriptionInstalType.ReadOnly = true;
			this.labelDescriptionInstalType.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.labelDescriptionInstalType.Size = new System.Drawing.Size(308, 191);
			this.labelDescriptionInstalType.TabIndex = 2;
			this.labelDescriptionInstalType.TabStop = false;
			this.labelDescriptionInstalType.WordWrap = false;
			// 
			// groupBoxInstallType
			// 
			this.groupBoxInstallType.Controls.Add(this.radioInstallTypeSetup);
			this.groupBoxInstallType.Controls.Add(this.radioInstallTypeUpgrade);
			this.groupBoxInstallType.Controls.Add(this.radioInstallTypeInit);
			this.groupBoxInstallType.Location = new System.Drawing.Point(4, 7);
			this.groupBoxInstallType.Name = "groupBoxInstallType";
			this.groupBoxInstallType.Size = new System.Drawing.Size(162, 168);
			this.groupBoxInstallType.TabIndex = 0;
			this.groupBoxInstallType.TabStop = false;
			this.groupBoxInstallType.Text = "Select Installation Type";
			// 
			// radioInstallTypeSetup
			// 
			this.radioInstallTypeSetup.AutoSize = true;
			this.radioInstallTypeSetup.Location = new System.Drawing.Point(18, 134);
			this.radioInstallTypeSetup.Name = "radioInstallTypeSetup";
			this.radioInstallTypeSetup.Size = new System.Drawing.Size(56, 18);
			this.radioInstallTypeSetup.TabIndex = 0;
			this.radioInstallTypeSetup.TabStop = true;
			this.radioInstallTypeSetup.Text = "Setup";
			this.radioInstallTypeSetup.UseVisualStyleBackColor = true;
			this.radioInstallTypeSetup.CheckedChanged += new System.EventHandler(this.radioInstalType_CheckedChanged);
			// 
			// radioInstallTypeUpgrade
			// 
			this.radioInstallTypeUpgrade.AutoSize = true;
			this.radioInstallTypeUpgrade.Location = new System.Drawing.Point(18, 79);
			this.radioInstallTypeUpgrade.Name = "radioInstallTypeUpgrade";
			this.radioInstallTypeUpgrade.Size = new System.Drawing.Size(71, 18);
			this.radioInstallTypeUpgrade.TabIndex = 0;
			this.radioInstallTypeUpgrade.TabStop = true;
			this.radioInstallTypeUpgrade.Text = "Upgrade";
			this.radioInstallTypeUpgrade.UseVisualStyleBackColor = true;
			this.radioInstallTypeUpgrade.CheckedChanged += new System.EventHandler(this.radioInstalType_CheckedChanged);
			// 
			// radioInstallTypeInit
			// 
			this.radioInstallTypeInit.AutoSize = true;
			this.radioInstallTypeInit.Location = new System.Drawing.Point(18, 24);
			this.radioInstallTypeInit.Name = "radioInstallTypeInit";
			this.radioInstallTypeInit.Size = new System.Drawing.Size(74, 18);
			this.radioInstallTypeInit.TabIndex = 0;
			this.radioInstallTypeInit.TabStop = true;
			this.radioInstallTypeInit.Text = "Initialize";
			this.radioInstallTypeInit.UseVisualStyleBackColor = true;
			this.radioInstallTypeInit.CheckedChanged += new System.EventHandler(this.radioInstalType_CheckedChanged);
			// 
			// tabConnect
			// 
			this.tabConnect.Controls.Add(this.groupBoxConnectionType);
			this.tabConnect.Controls.Add(this.labelDescriptionConnect);
			this.tabConnect.Location = new System.Drawing.Point(4, 22);
			this.tabConnect.Name = "tabConnect";
			this.tabConnect.Padding = new System.Windows.Forms.Padding(3);
			this.tabConnect.Size = new System.Drawing.Size(504, 207);
			this.tabConnect.TabIndex = 1;
			this.tabConnect.Text = "Connect";
			this.tabConnect.UseVisualStyleBackColor = true;
			// 
			// groupBoxConnectionType
			// 
			this.groupBoxConnectionType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBoxConnectionType.Controls.Add(this.labelPrivateIpAddress);
			this.groupBoxConnectionType.Controls.Add(this.textBoxIpAddress);
			this.groupBoxConnectionType.Controls.Add(this.radioConnectionEthernet);
			this.groupBoxConnectionType.Controls.Add(this.radioConnectionUSB);
			this.groupBoxConnectionType.Location = new System.Drawing.Point(6, 131);
			this.groupBoxConnectionType.Name = "groupBoxConnectionType";
			this.groupBoxConnectionType.Size = new System.Drawing.Size(267, 68);
			this.groupBoxConnectionType.TabIndex = 1;
			this.groupBoxConnectionType.TabStop = false;
			this.groupBoxConnectionType.Text = "Connection";
			// 
			// labelPrivateIpAddress
			// 
			this.labelPrivateIpAddress.ForeColor = System.Drawing.Color.Red;
			this.labelPrivateIpAddress.Location = new System.Drawing.Point(105, 24);
			this.labelPrivateIpAddress.Name = "labelPrivateIpAddress";
			this.labelPrivateIpAddress.Size = new System.Drawing.Size(150, 13);
			this.labelPrivateIpAddress.TabIndex = 3;
			this.labelPrivateIpAddress.Text = "Input Private IP Address";
			this.labelPrivateIpAddress.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// textBoxIpAddress
			// 
			this.textBoxIpAddress.Location = new System.Drawing.Point(105, 40);
			this.textBoxIpAddress.Name = "textBoxIpAddress";
			this.textBoxIpAddress.Size = new System.Drawing.Size(150, 22);
			this.textBoxIpAddress.TabIndex = 2;
			this.textBoxIpAddress.Text = "000.000.000.000";
			this.textBoxIpAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBoxIpAddress.TextChanged += new System.EventHandler(this.textBoxIpAddress_TextChanged);
			// 
			// radioConnectionEthernet
			// 
			this.radioConnectionEthernet.AutoSize = true;
			this.radioConnectionEthernet.Location = new System.Drawing.Point(18, 40);
			this.radioConnectionEthernet.Name = "radioConnectionEthernet";
			this.radioConnectionEthernet.Size = new System.Drawing.Size(71, 18);
			this.radioConnectionEthernet.TabIndex = 1;
			this.radioConnectionEthernet.TabStop = true;
			this.radioConnectionEthernet.Text = "Ethernet";
			this.radioConnectionEthernet.UseVisualStyleBackColor = true;
			this.radioConnectionEthernet.CheckedChanged += new System.EventHandler(this.radioConnection_CheckedChanged);
			// 
			// radioConnectionUSB
			// 
			this.radioConnectionUSB.AutoSize = true;
			this.radioConnectionUSB.Location = new System.Drawing.Point(18, 18);
			this.radioConnectionUSB.Name = "radioConnectionUSB";
			this.radioConnectionUSB.Size = new System.Drawing.Size(46, 18);
			this.radioConnectionUSB.TabIndex = 0;
			this.radioConnectionUSB.TabStop = true;
			this.radioConnectionUSB.Text = "USB";
			this.radioConnectionUSB.UseVisualStyleBackColor = true;
			this.radioConnectionUSB.CheckedChanged += new System.EventHandler(this.radioConnection_CheckedChanged);
			// 
			// labelDescriptionConnect
			// 
			this.labelDescriptionConnect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelDescriptionConnect.Location = new System.Drawing.Point(6, 3);
			this.labelDescriptionConnect.Name = "labelDescriptionConnect";
			this.labelDescriptionConnect.Size = new System.Drawing.Size(492, 57);
			this.labelDescriptionConnect.TabIndex = 0;
			this.labelDescriptionConnect.Text = "Description";
			// 
			// tabInfo
			// 
			this.tabInfo.Controls.Add(this.checkBoxInfoAuthDisable);
			this.tabInfo.Controls.Add(this.buttonInfoSettingMacAddress);
			this.tabInfo.Controls.Add(this.buttonInfoSettingCtrlName);
			this.tabInfo.Controls.Add(this.buttonInfoSettingSerialNo);
			this.tabInfo.Controls.Add(this.labelInfoHardwareType);
			this.tabInfo.Controls.Add(this.labelInfoSubnetMask);
			this.tabInfo.Controls.Add(this.labelInfoIpAddress);
			this.tabInfo.Controls.Add(this.labelInfoMacAddress);
			this.tabInfo.Controls.Add(this.labelInfoSerialNo);
			this.tabInfo.Controls.Add(this.labelInfoCtrlName);
			this.tabInfo.Controls.Add(this.labelInfoNew);
			this.tabInfo.Controls.Add(this.labelLoading);
			this.tabInfo.Controls.Add(this.labelReading);
			this.tabInfo.Controls.Add(this.labelInfoCurrent);
			this.tabInfo.Controls.Add(this.labelInfoVersionNew);
			this.tabInfo.Controls.Add(this.labelInfoSerialNoNew);
			this.tabInfo.Controls.Add(this.labelInfoCtrlNameNew);
			this.tabInfo.Controls.Add(this.labelInfoCtrlNameCur);
			this.tabInfo.Controls.Add(this.labelInfoMacAddressNew);
			this.tabInfo.Controls.Add(this.labelInfoHardwareTypeNew);
			this.tabInfo.Controls.Add(this.labelInfoHardwareTypeCur);
			this.tabInfo.Controls.Add(this.labelInfoSubnetMaskCur);
			this.tabInfo.Controls.Add(this.labelInfoIpAddressCur);
			this.tabInfo.Controls.Add(this.labelInfoMacAddressCur);
			this.tabInfo.Controls.Add(this.labelInfoSerialNoCur);
			this.tabInfo.Controls.Add(this.labelInfoVersionCur);
			this.tabInfo.Controls.Add(this.labelInfoVersion);
			this.tabInfo.Location = new System.Drawing.Point(4, 22);
			this.tabInfo.Name = "tabInfo";
			this.tabInfo.Padding = new System.Windows.Forms.Padding(3);
			this.tabInfo.Size = new System.Drawing.Size(504, 207);
			this.tabInfo.TabIndex = 2;
			this.tabInfo.Text = "Info";
			this.tabInfo.UseVisualStyleBackColor = true;
			// 
			// checkBoxInfoAuthDisable
			// 
			this.checkBoxInfoAuthDisable.AutoSize = true;
			this.checkBoxInfoAuthDisable.Location = new System.Drawing.Point(109, 179);
			this.checkBoxInfoAuthDisable.Name = "checkBoxInfoAuthDisable";
			this.checkBoxInfoAuthDisable.Size = new System.Drawing.Size(187, 18);
			this.checkBoxInfoAuthDisable.TabIndex = 6;
			this.checkBoxInfoAuthDisable.Text = "Disable connection password";
			this.checkBoxInfoAuthDisable.UseVisualStyleBackColor = true;
			this.checkBoxInfoAuthDisable.CheckedChanged += new System.EventHandler(this.checkBoxInfoAuthDisable_CheckedChanged);
			// 
			// buttonInfoSettingMacAddress
			// 
			this.buttonInfoSettingMacAddress.Location = new System.Drawing.Point(422, 90);
			this.buttonInfoSettingMacAddress.Name = "buttonInfoSettingMacAddress";
			this.buttonInfoSettingMacAddress.Size = new System.Drawing.Size(75, 21);
			this.buttonInfoSettingMacAddress.TabIndex = 5;
			this.buttonInfoSettingMacAddress.Text = "Setting...";
			this.buttonInfoSettingMacAddress.UseVisualStyleBackColor = true;
			this.buttonInfoSettingMacAddress.Click += new System.EventHandler(this.buttonInfoSettingMacAddress_Click);
			// 
			// buttonInfoSettingCtrlName
			// 
			this.buttonInfoSettingCtrlName.Location = new System.Drawing.Point(422, 46);
			this.buttonInfoSettingCtrlName.Name = "buttonInfoSettingCtrlName";
			this.buttonInfoSettingCtrlName.Size = new System.Drawing.Size(75, 21);
			this.buttonInfoSettingCtrlName.TabIndex = 3;
			this.buttonInfoSettingCtrlName.Text = "Setting...";
			this.buttonInfoSettingCtrlName.UseVisualStyleBackColor = true;
			this.buttonInfoSettingCtrlName.Click += new System.EventHandler(this.buttonInfoSettingCtrlName_Click);
			// 
			// buttonInfoSettingSerialNo
			// 
			this.buttonInfoSettingSerialNo.Location = new System.Drawing.Point(422, 68);
			this.buttonInfoSettingSerialNo.Name = "buttonInfoSettingSerialNo";
			this.buttonInfoSettingSerialNo.Size = new System.Drawing.Size(75, 21);
			this.buttonInfoSettingSerialNo.TabIndex = 4;
			this.buttonInfoSettingSerialNo.Text = "Setting...";
			this.buttonInfoSettingSerialNo.UseVisualStyleBackColor = true;
			this.buttonInfoSettingSerialNo.Click += new System.EventHandler(this.buttonInfoSettingSerialNo_Click);
			// 
			// labelInfoHardwareType
			// 
			this.labelInfoHardwareType.Location = new System.Drawing.Point(15, 159);
			this.labelInfoHardwareType.Name = "labelInfoHardwareType";
			this.labelInfoHardwareType.Size = new System.Drawing.Size(86, 15);
			this.labelInfoHardwareType.TabIndex = 0;
			this.labelInfoHardwareType.Text = "Hardware Type :";
			this.labelInfoHardwareType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelInfoSubnetMask
			// 
			this.labelInfoSubnetMask.Location = new System.Drawing.Point(16, 137);
			this.labelInfoSubnetMask.Name = "labelInfoSubnetMask";
			this.labelInfoSubnetMask.Size = new System.Drawing.Size(86, 15);
			this.labelInfoSubnetMask.TabIndex = 0;
			this.labelInfoSubnetMask.Text = "Subnet Mask :";
			this.labelInfoSubnetMask.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelInfoIpAddress
			// 
			this.labelInfoIpAddress.Location = new System.Drawing.Point(16, 115);
			this.labelInfoIpAddress.Name = "labelInfoIpAddress";
			this.labelInfoIpAddress.Size = new System.Drawing.Size(86, 15);
			this.labelInfoIpAddress.TabIndex = 0;
			this.labelInfoIpAddress.Text = "IP Address :";
			this.labelInfoIpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelInfoMacAddress
			// 
			this.labelInfoMacAddress.Location = new System.Drawing.Point(16, 93);
			this.labelInfoMacAddress.Name = "labelInfoMacAddress";
			this.labelInfoMacAddress.Size = new System.Drawing.Size(86, 15);
			this.labelInfoMacAddress.TabIndex = 0;
			this.labelInfoMacAddress.Text = "MAC Address :";
			this.labelInfoMacAddress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelInfoSerialNo
			// 
			this.labelInfoSerialNo.Location = new System.Drawing.Point(16, 71);
			this.labelInfoSerialNo.Name = "labelInfoSerialNo";
			this.labelInfoSerialNo.Size = new System.Drawing.Size(86, 15);
			this.labelInfoSerialNo.TabIndex = 0;
			this.labelInfoSerialNo.Text = "Serial No. :";
			this.labelInfoSerialNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelInfoCtrlName
			// 
			this.labelInfoCtrlName.Location = new System.Drawing.Point(16, 49);
			this.labelInfoCtrlName.Name = "labelInfoCtrlName";
			this.labelInfoCtrlName.Size = new System.Drawing.Size(86, 15);
			this.labelInfoCtrlName.TabIndex = 0;
			this.labelInfoCtrlName.Text = "Name :";
			this.labelInfoCtrlName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelInfoNew
			// 
			this.labelInfoNew.Location = new System.Drawing.Point(266, 7);
			this.labelInfoNew.Name = "labelInfoNew";
			this.labelInfoNew.Size = new System.Drawing.Size(58, 14);
			this.labelInfoNew.TabIndex = 0;
			this.labelInfoNew.Text = "New";
			this.labelInfoNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelLoading
			// 
			this.labelLoading.ForeColor = System.Drawing.Color.Blue;
			this.labelLoading.Location = new System.Drawing.Point(330, 7);
			this.labelLoading.Name = "labelLoading";
			this.labelLoading.Size = new System.Drawing.Size(81, 14);
			this.labelLoading.TabIndex = 0;
			this.labelLoading.Text = "<Loading>";
			this.labelLoading.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.labelLoading.Visible = false;
			// 
			// labelReading
			// 
			this.labelReading.ForeColor = System.Drawing.Color.Blue;
			this.labelReading.Location = new System.Drawing.Point(173, 7);
			this.labelReading.Name = "labelReading";
			this.labelReading.Size = new System.Drawing.Size(80, 14);
			this.labelReading.TabIndex = 0;
			this.labelReading.Text = "<Reading>";
			this.labelReading.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.labelReading.Visible = false;
			// 
			// labelInfoCurrent
			// 
			this.labelInfoCurrent.Location = new System.Drawing.Point(109, 7);
			this.labelInfoCurrent.Name = "labelInfoCurrent";
			this.labelInfoCurrent.Size = new System.Drawing.Size(58, 14);
			this.labelInfoCurrent.TabIndex = 0;
			this.labelInfoCurrent.Text = "Current";
			this.labelInfoCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoVersionNew
			// 
			this.labelInfoVersionNew.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoVersionNew.Location = new System.Drawing.Point(266, 27);
			this.labelInfoVersionNew.Name = "labelInfoVersionNew";
			this.labelInfoVersionNew.Size = new System.Drawing.Size(145, 15);
			this.labelInfoVersionNew.TabIndex = 0;
			this.labelInfoVersionNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoSerialNoNew
			// 
			this.labelInfoSerialNoNew.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoSerialNoNew.Location = new System.Drawing.Point(266, 71);
			this.labelInfoSerialNoNew.Name = "labelInfoSerialNoNew";
			this.labelInfoSerialNoNew.Size = new System.Drawing.Size(145, 15);
			this.labelInfoSerialNoNew.TabIndex = 0;
			this.labelInfoSerialNoNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoCtrlNameNew
			// 
			this.labelInfoCtrlNameNew.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoCtrlNameNew.Location = new System.Drawing.Point(266, 49);
			this.labelInfoCtrlNameNew.Name = "labelInfoCtrlNameNew";
			this.labelInfoCtrlNameNew.Size = new System.Drawing.Size(145, 15);
			this.labelInfoCtrlNameNew.TabIndex = 0;
			this.labelInfoCtrlNameNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoCtrlNameCur
			// 
			this.labelInfoCtrlNameCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoCtrlNameCur.Location = new System.Drawing.Point(109, 49);
			this.labelInfoCtrlNameCur.Name = "labelInfoCtrlNameCur";
			this.labelInfoCtrlNameCur.Size = new System.Drawing.Size(145, 15);
			this.labelInfoCtrlNameCur.TabIndex = 0;
			this.labelInfoCtrlNameCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoMacAddressNew
			// 
			this.labelInfoMacAddressNew.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoMacAddressNew.Location = new System.Drawing.Point(266, 93);
			this.labelInfoMacAddressNew.Name = "labelInfoMacAddressNew";
			this.labelInfoMacAddressNew.Size = new System.Drawing.Size(145, 15);
			this.labelInfoMacAddressNew.TabIndex = 0;
			this.labelInfoMacAddressNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoHardwareTypeNew
			// 
			this.labelInfoHardwareTypeNew.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoHardwareTypeNew.Location = new System.Drawing.Point(266, 159);
			this.labelInfoHardwareTypeNew.Name = "labelInfoHardwareTypeNew";
			this.labelInfoHardwareTypeNew.Size = new System.Drawing.Size(145, 15);
			this.labelInfoHardwareTypeNew.TabIndex = 0;
			this.labelInfoHardwareTypeNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoHardwareTypeCur
			// 
			this.labelInfoHardwareTypeCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoHardwareTypeCur.Location = new System.Drawing.Point(108, 159);
			this.labelInfoHardwareTypeCur.Name = "labelInfoHardwareTypeCur";
			this.labelInfoHardwareTypeCur.Size = new System.Drawing.Size(145, 15);
			this.labelInfoHardwareTypeCur.TabIndex = 0;
			this.labelInfoHardwareTypeCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoSubnetMaskCur
			// 
			this.labelInfoSubnetMaskCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoSubnetMaskCur.Location = new System.Drawing.Point(109, 137);
			this.labelInfoSubnetMaskCur.Name = "labelInfoSubnetMaskCur";
			this.labelInfoSubnetMaskCur.Size = new System.Drawing.Size(145, 15);
			this.labelInfoSubnetMaskCur.TabIndex = 0;
			this.labelInfoSubnetMaskCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoIpAddressCur
			// 
			this.labelInfoIpAddressCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoIpAddressCur.Location = new System.Drawing.Point(109, 115);
			this.labelInfoIpAddressCur.Name = "labelInfoIpAddressCur";
			this.labelInfoIpAddressCur.Size = new System.Drawing.Size(145, 15);
			this.labelInfoIpAddressCur.TabIndex = 0;
			this.labelInfoIpAddressCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoMacAddressCur
			// 
			this.labelInfoMacAddressCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoMacAddressCur.Location = new System.Drawing.Point(109, 93);
			this.labelInfoMacAddressCur.Name = "labelInfoMacAddressCur";
			this.labelInfoMacAddressCur.Size = new System.Drawing.Size(145, 15);
			this.labelInfoMacAddressCur.TabIndex = 0;
			this.labelInfoMacAddressCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoSerialNoCur
			// 
			this.labelInfoSerialNoCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoSerialNoCur.Location = new System.Drawing.Point(109, 71);
			this.labelInfoSerialNoCur.Name = "labelInfoSerialNoCur";
			this.labelInfoSerialNoCur.Size = new System.Drawing.Size(145, 15);
			this.labelInfoSerialNoCur.TabIndex = 0;
			this.labelInfoSerialNoCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoVersionCur
			// 
			this.labelInfoVersionCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelInfoVersionCur.Location = new System.Drawing.Point(109, 27);
			this.labelInfoVersionCur.Name = "labelInfoVersionCur";
			this.labelInfoVersionCur.Size = new System.Drawing.Size(145, 15);
			this.labelInfoVersionCur.TabIndex = 0;
			this.labelInfoVersionCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelInfoVersion
			// 
			this.labelInfoVersion.Location = new System.Drawing.Point(16, 27);
			this.labelInfoVersion.Name = "labelInfoVersion";
			this.labelInfoVersion.Size = new System.Drawing.Size(86, 15);
			this.labelInfoVersion.TabIndex = 0;
			this.labelInfoVersion.Text = "Version :";
			this.labelInfoVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tabCopy
			// 
			this.tabCopy.Controls.Add(this.labelProgress);
			this.tabCopy.Controls.Add(this.labelCompletedCopy);
			this.tabCopy.Controls.Add(this.labelDescriptionCopy);
			this.tabCopy.Location = new System.Drawing.Point(4, 22);
			this.tabCopy.Name = "tabCopy";
			this.tabCopy.Padding = new System.Windows.Forms.Padding(3);
			this.tabCopy.Size = new System.Drawing.Size(504, 207);
			this.tabCopy.TabIndex = 3;
			this.tabCopy.Text = "Copy";
			this.tabCopy.UseVisualStyleBackColor = true;
			// 
			// labelProgress
			// 
			this.labelProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelProgress.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelProgress.Location = new System.Drawing.Point(38, 23);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(434, 126);
			this.labelProgress.TabIndex = 1;
			this.labelProgress.Text = "label1";
			// 
			// labelCompletedCopy
			// 
			this.labelCompletedCopy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelCompletedCopy.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelCompletedCopy.Location = new System.Drawing.Point(6, 148);
			this.labelCompletedCopy.Name = "labelCompletedCopy";
			this.labelCompletedCopy.Size = new System.Drawing.Size(491, 53);
			this.labelCompletedCopy.TabIndex = 0;
			this.labelCompletedCopy.Text = "Description";
			// 
			// labelDescriptionCopy
			// 
			this.labelDescriptionCopy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelDescriptionCopy.Location = new System.Drawing.Point(3, 3);
			this.labelDescriptionCopy.Name = "labelDescriptionCopy";
			this.labelDescriptionCopy.Size = new System.Drawing.Size(498, 20);
			this.labelDescriptionCopy.TabIndex = 0;
			this.labelDescriptionCopy.Text = "Description";
			// 
			// tabFinish
			// 
			this.tabFinish.Controls.Add(this.labelFinishHardwareType);
			this.tabFinish.Controls.Add(this.labelFinishSubnetMask);
			this.tabFinish.Controls.Add(this.labelFinishIpAddress);
			this.tabFinish.Controls.Add(this.labelFinishHardwareTypeCur);
			this.tabFinish.Controls.Add(this.labelFinishSubnetMaskCur);
			this.tabFinish.Controls.Add(this.labelFinishIpAddressCur);
			this.tabFinish.Controls.Add(this.labelFinishMacAddress);
			this.tabFinish.Controls.Add(this.labelFinishMacAddressCur);
			this.tabFinish.Controls.Add(this.labelFinishSerialNo);
			this.tabFinish.Controls.Add(this.labelFinishCtrlName);
			this.tabFinish.Controls.Add(this.labelFinishCtrlNameCur);
			this.tabFinish.Controls.Add(this.labelFinishSerialNoCur);
			this.tabFinish.Controls.Add(this.labelFinishVersionCur);
			this.tabFinish.Controls.Add(this.labelFinishVersion);
			this.tabFinish.Controls.Add(this.labelDescriptionFinish);
			this.tabFinish.Location = new System.Drawing.Point(4, 22);
			this.tabFinish.Name = "tabFinish";
			this.tabFinish.Padding = new System.Windows.Forms.Padding(3);
			this.tabFinish.Size = new System.Drawing.Size(504, 207);
			this.tabFinish.TabIndex = 4;
			this.tabFinish.Text = "Finish";
			this.tabFinish.UseVisualStyleBackColor = true;
			// 
			// labelFinishHardwareType
			// 
			this.labelFinishHardwareType.Location = new System.Drawing.Point(30, 170);
			this.labelFinishHardwareType.Name = "labelFinishHardwareType";
			this.labelFinishHardwareType.Size = new System.Drawing.Size(86, 15);
			this.labelFinishHardwareType.TabIndex = 10;
			this.labelFinishHardwareType.Text = "Hardware Type :";
			this.labelFinishHardwareType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelFinishSubnetMask
			// 
			this.labelFinishSubnetMask.Location = new System.Drawing.Point(30, 148);
			this.labelFinishSubnetMask.Name = "labelFinishSubnetMask";
			this.labelFinishSubnetMask.Size = new System.Drawing.Size(86, 15);
			this.labelFinishSubnetMask.TabIndex = 10;
			this.labelFinishSubnetMask.Text = "Subnet Mask :";
			this.labelFinishSubnetMask.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelFinishIpAddress
			// 
			this.labelFinishIpAddress.Location = new System.Drawing.Point(30, 126);
			this.labelFinishIpAddress.Name = "labelFinishIpAddress";
			this.labelFinishIpAddress.Size = new System.Drawing.Size(86, 15);
			this.labelFinishIpAddress.TabIndex = 11;
			this.labelFinishIpAddress.Text = "IP Address :";
			this.labelFinishIpAddress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelFinishHardwareTypeCur
			// 
			this.labelFinishHardwareTypeCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFinishHardwareTypeCur.Location = new System.Drawing.Point(123, 170);
			this.labelFinishHardwareTypeCur.Name = "labelFinishHardwareTypeCur";
			this.labelFinishHardwareTypeCur.Size = new System.Drawing.Size(145, 15);
			this.labelFinishHardwareTypeCur.TabIndex = 12;
			this.labelFinishHardwareTypeCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFinishSubnetMaskCur
			// 
			this.labelFinishSubnetMaskCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFinishSubnetMaskCur.Location = new System.Drawing.Point(123, 148);
			this.labelFinishSubnetMaskCur.Name = "labelFinishSubnetMaskCur";
			this.labelFinishSubnetMaskCur.Size = new System.Drawing.Size(145, 15);
			this.labelFinishSubnetMaskCur.TabIndex = 12;
			this.labelFinishSubnetMaskCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFinishIpAddressCur
			// 
			this.labelFinishIpAddressCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFinishIpAddressCur.Location = new System.Drawing.Point(123, 126);
			this.labelFinishIpAddressCur.Name = "labelFinishIpAddressCur";
			this.labelFinishIpAddressCur.Size = new System.Drawing.Size(145, 15);
			this.labelFinishIpAddressCur.TabIndex = 13;
			this.labelFinishIpAddressCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFinishMacAddress
			// 
			this.labelFinishMacAddress.Location = new System.Drawing.Point(30, 105);
			this.labelFinishMacAddress.Name = "labelFinishMacAddress";
			this.labelFinishMacAddress.Size = new System.Drawing.Size(86, 15);
			this.labelFinishMacAddress.TabIndex = 8;
			this.labelFinishMacAddress.Text = "MAC Address :";
			this.labelFinishMacAddress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelFinishMacAddressCur
			// 
			this.labelFinishMacAddressCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFinishMacAddressCur.Location = new System.Drawing.Point(123, 105);
			this.labelFinishMacAddressCur.Name = "labelFinishMacAddressCur";
			this.labelFinishMacAddressCur.Size = new System.Drawing.Size(145, 15);
			this.labelFinishMacAddressCur.TabIndex = 9;
			this.labelFinishMacAddressCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFinishSerialNo
			// 
			this.labelFinishSerialNo.Location = new System.Drawing.Point(30, 83);
			this.labelFinishSerialNo.Name = "labelFinishSerialNo";
			this.labelFinishSerialNo.Size = new System.Drawing.Size(86, 15);
			this.labelFinishSerialNo.TabIndex = 2;
			this.labelFinishSerialNo.Text = "Serial No. :";
			this.labelFinishSerialNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelFinishCtrlName
			// 
			this.labelFinishCtrlName.Location = new System.Drawing.Point(30, 61);
			this.labelFinishCtrlName.Name = "labelFinishCtrlName";
			this.labelFinishCtrlName.Size = new System.Drawing.Size(86, 15);
			this.labelFinishCtrlName.TabIndex = 3;
			this.labelFinishCtrlName.Text = "Name :";
			this.labelFinishCtrlName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelFinishCtrlNameCur
			// 
			this.labelFinishCtrlNameCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFinishCtrlNameCur.Location = new System.Drawing.Point(123, 61);
			this.labelFinishCtrlNameCur.Name = "labelFinishCtrlNameCur";
			this.labelFinishCtrlNameCur.Size = new System.Drawing.Size(145, 15);
			this.labelFinishCtrlNameCur.TabIndex = 4;
			this.labelFinishCtrlNameCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFinishSerialNoCur
			// 
			this.labelFinishSerialNoCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFinishSerialNoCur.Location = new System.Drawing.Point(123, 83);
			this.labelFinishSerialNoCur.Name = "labelFinishSerialNoCur";
			this.labelFinishSerialNoCur.Size = new System.Drawing.Size(145, 15);
			this.labelFinishSerialNoCur.TabIndex = 5;
			this.labelFinishSerialNoCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFinishVersionCur
			// 
			this.labelFinishVersionCur.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFinishVersionCur.Location = new System.Drawing.Point(123, 39);
			this.labelFinishVersionCur.Name = "labelFinishVersionCur";
			this.labelFinishVersionCur.Size = new System.Drawing.Size(145, 15);
			this.labelFinishVersionCur.TabIndex = 6;
			this.labelFinishVersionCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFinishVersion
			// 
			this.labelFinishVersion.Location = new System.Drawing.Point(30, 39);
			this.labelFinishVersion.Name = "labelFinishVersion";
			this.labelFinishVersion.Size = new System.Drawing.Size(86, 15);
			this.labelFinishVersion.TabIndex = 7;
			this.labelFinishVersion.Text = "Version :";
			this.labelFinishVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelDescriptionFinish
			// 
			this.labelDescriptionFinish.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelDescriptionFinish.Location = new System.Drawing.Point(3, 3);
			this.labelDescriptionFinish.Name = "labelDescriptionFinish";
			this.labelDescriptionFinish.Size = new System.Drawing.Size(498, 28);
			this.labelDescriptionFinish.TabIndex = 1;
			this.labelDescriptionFinish.Text = "Description";
			// 
			// FormCtrlSetup
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(537, 286);
			this.ControlBox = false;
			this.Controls.Add(this.tabControlWizard);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.buttonCancel);
			this.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCtrlSetup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Controller Setup";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCtrlSetup_FormClosing);
			this.Load += new System.EventHandler(this.FormCtrlSetup_Load);
			this.Shown += new System.EventHandler(this.FormCtrlSetup_Shown);
			this.tabControlWizard.ResumeLayout(false);
			this.tabSelect.ResumeLayout(false);
			this.tabSelect.PerformLayout();
			this.groupBoxInstallType.ResumeLayout(false);
			this.groupBoxInstallType.PerformLayout();
			this.tabConnect.ResumeLayout(false);
			this.groupBoxConnectionType.ResumeLayout(false);
			this.groupBoxConnectionType.PerformLayout();
			this.tabInfo.ResumeLayout(false);
			this.tabInfo.PerformLayout();
			this.tabCopy.ResumeLayout(false);
			this.tabFinish.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Back and Next are enabled and disabled by ShowPage and by each step's UpdateDisp*
		/// method, which can override ShowPage's defaults.
		/// </summary>
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonBack;
		private System.Windows.Forms.Button buttonNext;
		/// <summary>
		/// SelectedIndex is set only by ShowPage, because the hidden headers leave no way to click
		/// a tab.
		/// </summary>
		private System.Windows.Forms.TabControl tabControlWizard;
		private System.Windows.Forms.TabPage tabSelect;
		private System.Windows.Forms.TabPage tabConnect;
		private System.Windows.Forms.TabPage tabInfo;
		private System.Windows.Forms.TabPage tabCopy;
		private System.Windows.Forms.TabPage tabFinish;
        private System.Windows.Forms.GroupBox groupBoxInstallType;
		/// <summary>
		/// The Setup radio's visibility follows EnableSetupInstall on each select page update.
		/// </summary>
		private System.Windows.Forms.RadioButton radioInstallTypeSetup;
		private System.Windows.Forms.RadioButton radioInstallTypeUpgrade;
		private System.Windows.Forms.RadioButton radioInstallTypeInit;
		private System.Windows.Forms.Label labelDescriptionConnect;
		private System.Windows.Forms.Label labelInfoSubnetMask;
		private System.Windows.Forms.Label labelInfoIpAddress;
		private System.Windows.Forms.Label labelInfoMacAddress;
		private System.Windows.Forms.Label labelInfoSerialNo;
		private System.Windows.Forms.Label labelInfoCtrlName;
		private System.Windows.Forms.Label labelInfoVersion;
		private System.Windows.Forms.Label labelInfoNew;
		private System.Windows.Forms.Label labelInfoCurrent;
		private System.Windows.Forms.Label labelInfoVersionNew;
		private System.Windows.Forms.Label labelInfoSerialNoNew;
		private System.Windows.Forms.Label labelInfoCtrlNameNew;
		private System.Windows.Forms.Label labelInfoCtrlNameCur;
		private System.Windows.Forms.Label labelInfoMacAddressNew;
		private System.Windows.Forms.Label labelInfoSubnetMaskCur;
		private System.Windows.Forms.Label labelInfoIpAddressCur;
		private System.Windows.Forms.Label labelInfoMacAddressCur;
		private System.Windows.Forms.Label labelInfoSerialNoCur;
		private System.Windows.Forms.Label labelInfoVersionCur;
		private System.Windows.Forms.Button buttonInfoSettingMacAddress;
		private System.Windows.Forms.Button buttonInfoSettingCtrlName;
		private System.Windows.Forms.Button buttonInfoSettingSerialNo;
		/// <summary>
		/// Its CheckedChanged handler also fires when UpdateDispInfo sets Checked in code, not only
		/// on user clicks.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxInfoAuthDisable;
		private System.Windows.Forms.Label labelDescriptionCopy;
		private System.Windows.Forms.Label labelCompletedCopy;
		private System.Windows.Forms.Label labelDescriptionFinish;
		private System.Windows.Forms.Label labelFinishSerialNo;
		private System.Windows.Forms.Label labelFinishCtrlName;
		private System.Windows.Forms.Label labelFinishCtrlNameCur;
		private System.Windows.Forms.Label labelFinishSerialNoCur;
		private System.Windows.Forms.Label labelFinishVersionCur;
		private System.Windows.Forms.Label labelFinishVersion;
		private System.Windows.Forms.GroupBox groupBoxConnectionType;
		private System.Windows.Forms.RadioButton radioConnectionEthernet;
		private System.Windows.Forms.RadioButton radioConnectionUSB;
		/// <summary>
		/// Its text is checked on every connect page update. The designer placeholder is replaced
		/// in the constructor.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxIpAddress;
		private System.Windows.Forms.Label labelFinishMacAddress;
		private System.Windows.Forms.Label labelFinishMacAddressCur;
		private System.Windows.Forms.Label labelFinishSubnetMask;
		private System.Windows.Forms.Label labelFinishIpAddress;
		private System.Windows.Forms.Label labelFinishSubnetMaskCur;
		private System.Windows.Forms.Label labelFinishIpAddressCur;
		private System.Windows.Forms.Label labelInfoHardwareType;
		private System.Windows.Forms.Label labelInfoHardwareTypeCur;
		private System.Windows.Forms.Label labelInfoHardwareTypeNew;
		private System.Windows.Forms.Label labelFinishHardwareType;
		private System.Windows.Forms.Label labelFinishHardwareTypeCur;
		/// <summary>
		/// Holds the step list built in UpdateDispCopy, with one line per selected CopyStep.
		/// </summary>
		private Label labelProgress;
		private Label labelPrivateIpAddress;
		/// <summary>
		/// Both labels start hidden and are toggled by UpdateDispInfo according to
		/// InfoStepProgress.
		/// </summary>
		private Label labelReading;
		private Label labelLoading;
		/// <summary>
		/// Despite its name, this is a read-only multiline TextBox with scroll bars, so the long
		/// license text can be scrolled.
		/// </summary>
		private TextBox labelDescriptionInstalType;

		#endregion
		#endregion
	}
}
