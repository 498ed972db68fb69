/*
 * Final wizard page that checks the controller after its restart. Each time the page is shown,
 * OnShow sets WaitNewInfo, clears InvalidVersion, and starts GetControllerInfoThread on a
 * background task. That thread reads the version, name, serial number, MAC, IP and subnet, and
 * hardware type into the main form's current fields, stopping at the first failing read. On
 * failure it marks the installation failed and shows an error; otherwise it flags InvalidVersion
 * when the version read differs from NewVersion. Its finally block always disconnects, clears
 * WaitNewInfo and refreshes, which moves GetDescription from the waiting text to a result.
 */
using System.Windows.Forms;
using CtrlSetupLib;
using System.Threading.Tasks;

namespace CtrlSetup {
    /// <summary>
    /// 完了ページ
    /// </summary>
    internal class PageFinish : WizardPage {
        /// <summary>
        /// コントローラ通信モジュールの参照
        /// </summary>
        public ControllerManager ctrlManager;

        /// <summary>
        /// 再起動後の情報取得タスク
        /// </summary>
        private Task taskRestart;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">メインフォーム</param>
        public PageFinish(FormCtrlSetup parent, ControllerManager manager)
            : base(parent, PageIdx.Finish) {
            ctrlManager = manager;
        }

        /// <summary>
        /// ショー時の処理を行う
        /// </summary>
        /// <param name="back">戻りの場合 true</param>
        public override void OnShow(bool back) {
            // This is set before the task starts, so the refresh below shows the waiting text.
            // Only the thread's finally block clears it.
            parentForm.WaitNewInfo = true;
            parentForm.InvalidVersion = false;

            // 最新のコントローラ情報を取得
            taskRestart = Task.Run(() => { GetControllerInfoThread(); });

            // This refresh runs while the background read is probably still going on.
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
        /// 説明文を取得する
        /// </summary>
        public string GetDescription() {
            string text;

            // The waiting text takes precedence, then installation failure, then the version
            // check.
            if (parentForm.WaitNewInfo) {
                // 状態確認中
                text = "Waiting for controller to restart.";
            }
            else if (!parentForm.InstallationFailed) {
                // InstallationFailed may have been set by the copy page or by a failed read on
                // this page. InvalidVersion is checked only when neither applies.
                if (!parentForm.InvalidVersion) {
                    // インストール成功
                    text = "Installation completed.";
                }
                else {
                    // Version change error
                    text = "Installation failed.";
                    text += "\r\n";
                    text += "Controller version has not been updated.";
                }
            }
            else {
                // インストール失敗
                text = "Installation failed.";
            }

            return text;
        }

        /// <summary>
        /// コントローラからの最新情報を取得
        /// </summary>
        private void GetControllerInfoThread() {
            try {
                ResultCode ret = GetControllerInfo();
                if (ret != ResultCode.OK) {
                    // コントローラとの通信エラー
                    parentForm.InstallationFailed = true;
                    string text = CommonFunc.GetErrorMessage(ret);
                    MessageBox.Show(parentForm, text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // バージョン比較
                if (CommonFunc.ConmpareVersion(parentForm.CurVersion, parentForm.NewVersion) != 0) {
                    // A nonzero comparison means the restarted controller reports a different
                    // version from the one installed.
                    parentForm.InvalidVersion = true;
                }
            }
            finally {
                // The finally block also runs after the early return and after any exception, so
                // the session is always closed and the page always leaves its waiting state.
                ctrlManager.NotifyDisconnect();
                ctrlManager.Disconnect();
                parentForm.WaitNewInfo = false;
                parentForm.UpdateDisp();
            }
        }

        /// <summary>
        /// コントローラから最新情報を取得する
        /// </summary>
        /// <returns>SUCCESS/ERROR</returns>
        private ResultCode GetControllerInfo() {
            ResultCode ret;

            // バージョン取得
            {
                ushort[] ver;
                // Reads stop at the first error. Fields read before it are already updated on the
                // form, and the ones after it keep their old values.
                ret = ctrlManager.GetControllerVersion(out ver);
                if (ret != ResultCode.OK) {
                    return ret;
                }
                parentForm.CurVersion = ver;
            }

            // 装置名取得
            {
                string ctrlName;
                ret = ctrlManager.GetControllerName(out ctrlName);
                if (ret != ResultCode.OK) {
                    return ret;
                }
                parentForm.CurCtrlName = ctrlName;
            }

            // シリアル番号取得
            {
                string serialNo;
                ret = ctrlManager.GetSerialNo(out serialNo);
                if (ret != ResultCode.OK) {
                    return ret;
                }
                parentForm.CurSerialNo = serialNo;
            }

            // MACアドレス取得
            {
                System.Net.NetworkInformation.PhysicalAddress macAddress;
                ret = ctrlManager.GetMacAddress(out macAddress);
                if (ret != ResultCode.OK) {
                    return ret;
                }
                parentForm.CurMacAddress = macAddress;
            }

            // IPアドレス/サブネットマスク取得
            {
                System.Net.IPAddress ipAddress;
                System.Net.IPAddress subnetMask;
                ret = ctrlManager.GetIpAddress(out ipAddress, out subnetMask);
                if (ret != ResultCode.OK) {
                    return ret;
                }
                // The address and subnet mask come from a single call and are stored together.
                parentForm.CurIpAddress = ipAddress;
                parentForm.CurSubnetMask = subnetMask;
            }

            // HardwareType取得
            {
                byte[] hardwareType;
                ret = ctrlManager.GetHardwareType(out hardwareType);
                if (ret != ResultCode.OK) {
                    return ret;
                }
                // The hardware type is the last value read back, after the version, name, serial
                // number, MAC, and IP and subnet.
                parentForm.CurHardwareType = hardwareType;
            }

            return ResultCode.OK;
        }

    }
}
