/*
 * Drives the wizard's connection step. OnShow resets the connection type to USB unless the install
 * is a firmware recovery, and the UI handlers store the chosen type and address on the main form.
 * OnNext calls Connect, which picks an address and port for the connection type and connects with
 * an empty password. If the controller asks for a password, Connect prompts for one and retries;
 * it then asks before aborting running tasks, switches to program mode, syncs the clock, and reads
 * the model and version into the main form. On any failure OnNext disconnects and stays on the
 * page, showing an error except after a cancel. On success it sets the firmware data folder and
 * the recovery-mode flag.
 */
using System.Windows.Forms;

using CtrlSetupLib;
using System.Net;

namespace CtrlSetup {
    /// <summary>
    /// 接続ページクラス
    /// </summary>
    internal class PageConnect : WizardPage {
        /// <summary>
        /// コントローラ通信モジュールの参照
        /// </summary>
        public ControllerManager ctrlManager;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">メインフォーム</param>
        public PageConnect(FormCtrlSetup parent, ControllerManager manager)
            : base(parent, PageIdx.Connect) {
            ctrlManager = manager;
        }

        /// <summary>
        /// ショー時の処理を行う
        /// </summary>
        /// <param name="back">戻りの場合 true</param>
        public override void OnShow(bool back) {
            // In firmware recovery the previously chosen connection type is kept. Otherwise every
            // showing of the page, including a return via Back, resets it to USB.
            if (parentForm.InstallType != InstallType.FIRMWARE_RECOVERY) {
                // ファイル更新時のデフォルトはUSB接続
                parentForm.ConnectType = ConnectionType.USB;
            }
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// クローズ時の処理を行う
        /// </summary>
        public override void OnClose() {
        }

        /// <summary>
        /// [次へ]ボタンの処理を行う
        /// </summary>
        /// <returns>次へ進む場合はtrue</returns>
        public override bool OnNext() {
            // Connect returns OK only after the whole post-connect sequence has succeeded, so any
            // other value means the session may be half set up.
            ResultCode ret = Connect();
            if (ret != ResultCode.OK) {
                // Disconnect runs on every non-OK result, including Cancel, so a session that
                // connected but was then declined or failed is closed before the user stays on
                // this page.
                ctrlManager.Disconnect();

                // Cancel comes from a dismissed password dialog or a declined task abort; the user
                // already chose it, so no error box is shown.
                if (ret == ResultCode.Cancel) {
                    return false;
                }

                // エラー
                string message = CommonFunc.GetErrorMessage(ret);
                // Receive timeouts and connect failures get only the base error text. Other errors
                // get a hint appended, and the password variant is used when the manager reports
                // that a password was required.
                if ((ret != ResultCode.E_ReceiveTimeout) && (ret != ResultCode.E_Connect)) {
                    if (ctrlManager.PasswordReq) {
                        message += "\n\n";
                        message += Properties.Resources.MsgConnectionErrorWithPassword;
                    }
                    else {
                        message += "\n\n";
                        message += Properties.Resources.MsgConnectionError;
                    }
                }
                MessageBox.Show(parentForm, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // Returning false keeps the wizard on this page so the user can retry.
                return false;
            }

            // フォルダパス決定
            if (!parentForm.SpecifiedFWDataFolder) {
                // Only when no folder was specified is the path derived: BaseFolder, a backslash,
                // then a folder name from the ControllerType that Connect just read.
                parentForm.FWDataFolder = 
                    parentForm.BaseFolder + "\\" + CommonFunc.GetFWDataFolderName(parentForm.ControllerType);
            }

            // 復旧モード？
            parentForm.RecoveryMode = 
                (CommonFunc.ConmpareVersion(parentForm.CurVersion, WBConst.VER_RECOVERY_MODE) == 0);

            // RecoveryMode, set just above, is true only when the version read by Connect compares
            // equal (result 0) to VER_RECOVERY_MODE.
            return true;
        }

        /// <summary>
        /// [戻る]ボタンの処理を行う
        /// </summary>
        /// <returns>前に戻る場合はtrue</returns>
        public override bool OnBack() {
            return true;
        }

        /// <summary>
        /// [キャンセル]ボタンの処理を行う
        /// </summary>
        public override void OnCancel() {
        }

        /// <summary>
        /// 接続タイプが選択された
        /// </summary>
        /// <param name="type">USB/NW</param>
        public void OnSelectConnectionType(ConnectionType type) {
            parentForm.ConnectType = type;
            // Every selection refreshes the display so it can reflect the new connection type.
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// 接続先IPアドレス変更
        /// </summary>
        /// <param name="str">IPアドレス</param>
        public void OnChangeIpAddress(string str) {
            // Text that fails VerifyIPAddress leaves ConnectIpAddress at its last valid value, so
            // partial typing never clears it. The display is still refreshed either way.
            if (CommonFunc.VerifyIPAddress(str)) {
                parentForm.ConnectIpAddress = IPAddress.Parse(str);
            }
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// 説明文を取得する
        /// </summary>
        public string GetDescription() {
            return "This installer can only execute on the controller.\n\n"
                + "Caution!!\nDo not turn off controller power during the installation.";
        }

        /// <summary>
        /// コントローラと接続
        /// </summary>
        private ResultCode Connect() {
            IPAddress addr;
            int port;
            // USB uses the /RMS address and /RNDISPort port when given, else the fixed RNDIS ones.
            if (parentForm.ConnectType == ConnectionType.USB) {
                // USB-RNDIS
                addr = parentForm.RMSIPAddress ?? ControllerAddress.AddrRNDIS;
                // The USB port always comes from PortRNDIS, whichever source supplied the address.
                port = parentForm.PortRNDIS;
            }
            else {
                // Ethernet
                addr = parentForm.ConnectIpAddress;
                // Ethernet uses the address typed on this page with a fixed port.
                port = ControllerAddress.PortEthernet;
            }

            // A virtual controller gets its own connection timeout constant.
            int timeout = (WBCommon.UseVirtualController ? WBConst.CONNECTION_TIMEOUT_V : WBConst.CONNECTION_TIMEOUT);
            // The first attempt always sends an empty password. Only E_PasswordRequired leads to a
            // prompt.
            ResultCode ret = ctrlManager.Connect(addr, port, timeout, "");

            switch (ret) {
            case ResultCode.E_PasswordRequired:
                {
                    // The cursor is saved before the dialog, because showing the dialog changes
                    // it.
                    Cursor bkCursor = Cursor.Current;
                    using FormPasswordInput dlg = new FormPasswordInput();
                    DialogResult dlgret = dlg.ShowDialog(parentForm);
                    // Closing the dialog without OK returns Cancel, which OnNext handles silently.
                    if (dlgret != DialogResult.OK) {
                        return ResultCode.Cancel;
                    }

                    string password = dlg.Password;
                    Cursor.Current = bkCursor;   // ダイアログ表示で戻るので...

                    // The retry reuses the same address, port and timeout, adding the entered
                    // password. A second failure is returned as is, with no further prompt.
                    ret = ctrlManager.Connect(addr, port, timeout, password);
                    if (ret != ResultCode.OK) {
                        // エラー時
                        return ret;
                    }
                    // Jumping to the OK case makes a successful password retry run the same
                    // post-connect sequence as a direct success.
                    goto case ResultCode.OK;
                }

            case ResultCode.OK:
                {
                    // 実行中のタスクがあったらアボート
                    uint taskCount = 0;
                    ret = ctrlManager.GetRunningTaskCount(out taskCount);
                    if (ret != ResultCode.OK) {
                        return ret;
                    }
                    // Running tasks must be stopped before the controller can be switched to
                    // program mode, so the user is asked first. No is the default button.
                    if (taskCount > 0) {
                        // 実行中のタスクあり
                        string message = Properties.Resources.MsgConfirmAbortTask;
                        DialogResult dlgRet = MessageBox.Show(parentForm, message, parentForm.Text,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        // Yes aborts every task, passing 30000 as the wait argument; a failed
                        // abort ends the sequence.
                        if (dlgRet == DialogResult.Yes) {
                            // アボートする
                            ret = ctrlManager.AbortAllTaskAndWait(30000);
                            if (ret != ResultCode.OK) {
                                return ret;
                            }
                        }
                        else {
                            // 装置一覧ウインドウに戻る
                            ctrlManager.ChangeToMonitorMode();
                            // After a No, the controller is returned to monitor mode and a
                            // disconnect is notified. OnNext will also call Disconnect on the
                            // resulting Cancel.
                            ctrlManager.NotifyDisconnect();
                            return ResultCode.Cancel;
                        }
                    }

                    // プログラムモードに切替
                    ret = ctrlManager.ChangeToProgramMode();
                    // From here each step returns at its first non-OK result, so later steps run
                    // only on a controller already in program mode.
                    if (ret != ResultCode.OK) {
                        return ret;
                    }

                    // コントローラの時刻を同期
                    ret = ctrlManager.SetCurrentTime();
                    if (ret != ResultCode.OK) {
                        return ret;
                    }

                    // コントローラのモデル名を取得
                    HWINFO modelName = default(HWINFO);
                    ret = ctrlManager.GetControllerType(out modelName);
                    if (ret != ResultCode.OK) {
                        return ret;
                    }
                    // The model read here is what OnNext uses to name the firmware data folder.
                    parentForm.ControllerType = modelName;

                    // コントローラのバージョンを取得
                    ushort[] ver;
                    ret = ctrlManager.GetControllerVersion(out ver);
                    if (ret != ResultCode.OK) {
                        return ret;
                    }
                    // The version read here is what OnNext compares against VER_RECOVERY_MODE.
                    parentForm.CurVersion = ver;

                    return ResultCode.OK;
                }
            }

            // Any other first-attempt error falls through the switch and is returned unchanged.
            return ret;
        }
    }
}
