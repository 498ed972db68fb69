/*
 * Runs the wizard's installation step. On forward entry only, OnShow clears the failure flag and
 * decides which CopyStep entries apply by comparing new and current values on the main form. It
 * then starts ExecInstall on a thread-pool task. ExecInstall walks the steps in a fixed order:
 * file transfer, install, the optional name, serial, MAC, hardware type and password settings,
 * restart and reconnect, task abort, program mode, and clock sync. It publishes each step through
 * UpdateProgress and stops at the first failure, keeping the result in rcExecInstall and setting
 * InstallationFailed. GetDescription and GetCompDescription turn the current step and the failure
 * state into the page texts.
 */
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using CtrlSetupLib;

namespace CtrlSetup {
    /// <summary>
    /// コピー中ページクラス
    /// </summary>
    internal class PageCopy : WizardPage {
        /// <summary>
        /// コントローラ通信モジュールの参照
        /// </summary>
        public ControllerManager ctrlManager;

        /// <summary>
        /// インストール処理タスク
        /// </summary>
        private Task taskInstall;

        /// <summary>
        /// インストール処理の結果
        /// </summary>
        private ResultCode rcExecInstall;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">メインフォーム</param>
        public PageCopy(FormCtrlSetup parent, ControllerManager manager)
            : base(parent, PageIdx.Copy) {
            ctrlManager = manager;
        }

        /// <summary>
        /// ショー時の処理を行う
        /// </summary>
        /// <param name="back">戻りの場合 true</param>
        public override void OnShow(bool back) {
            // Returning via Back does not rerun the installation or start a second task.
            if (!back) {
                // The flag is cleared before the task starts, so a failure from an earlier run
                // does not show on the new one.
                parentForm.InstallationFailed = false;

                // 実施項目決定
                parentForm.CopyStepTarget[(int)CopyStep.Copying] = true;
                // Copying, Processing, Restart and Complete are always targeted. The other steps
                // are targeted only when the new value differs from the current one.
                parentForm.CopyStepTarget[(int)CopyStep.Processing] = true;
                parentForm.CopyStepTarget[(int)CopyStep.ControllerName] =
                    (parentForm.NewCtrlName != parentForm.CurCtrlName);
                parentForm.CopyStepTarget[(int)CopyStep.SerialNo] =
                    (parentForm.NewSerialNo != parentForm.CurSerialNo);
                parentForm.CopyStepTarget[(int)CopyStep.MacAddress] =
                    (parentForm.NewMacAddress != parentForm.CurMacAddress);
                // The hardware type step also needs SetHardwareType to be true, besides a
                // difference between the current and new values.
                parentForm.CopyStepTarget[(int)CopyStep.HardwareType] =
                    (parentForm.SetHardwareType && (parentForm.CurHardwareType != parentForm.NewHardwareType));
                // The password step is targeted only when the setting is changeable and the
                // requested state differs from the current one.
                parentForm.CopyStepTarget[(int)CopyStep.PasswordDissable] =
                    parentForm.AuthDisableChangeable && (parentForm.NewAuthEnable != parentForm.CurAuthEnable);
                parentForm.CopyStepTarget[(int)CopyStep.Restart] = true;
                // With the targets set, the installation runs on a background task, so this method
                // returns at once and the page refreshes while the work goes on. taskInstall keeps
                // the task reference.
                parentForm.CopyStepTarget[(int)CopyStep.Complete] = true;

                // インストール実行
                taskInstall = Task.Run(() => { ExecInstall(); });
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
            return true;
        }

        /// <summary>
        /// 戻るボタンの処理を行う
        /// </summary>
        /// <returns>前項目に戻る場合はtrue</returns>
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
            // The result stays empty if the current step matches none of the cases.
            string text = "";

            // 進捗説明
            switch (parentForm.CopyStepProgress) {
            // Each CopyStep maps to one fixed sentence describing the step in progress, read from
            // CopyStepProgress, which the background task updates.
            case CopyStep.Copying:
                text = "Copying data file to the controller.";
                break;

            case CopyStep.Processing:
                text = "Validating and updating data files.";
                break;

            case CopyStep.ControllerName:
                text = "Applying new Controller Name.";
                break;

            case CopyStep.SerialNo:
                text = "Applying new Serial Number.";
                break;

            case CopyStep.MacAddress:
                text = "Applying new MAC Address.";
                break;

            case CopyStep.HardwareType:
                text = "Applying new Hardware Type.";
                break;

            case CopyStep.PasswordDissable:
                text = "Applying new Password Authentication Setting.";
                break;

            case CopyStep.Restart:
                text = "Restarting Controller.";
                break;

            case CopyStep.Complete:
                text = "Installation is complete.";
                break;
            }

            return text;
        }

        /// <summary>
        /// 説明文を取得する
        /// </summary>
        public string GetCompDescription() {
            string text = "";

            // Failure takes precedence over progress. The message is built from rcExecInstall, the
            // code of the step that failed.
            if (parentForm.InstallationFailed) {
                text = "An error occurred during the installation process!";
                text += "\r\n";
                text += CommonFunc.GetErrorMessage(rcExecInstall);
            }
            else if (parentForm.CopyStepProgress == CopyStep.Complete) {
                // Reached only when ExecInstall ran every step and set Complete.
                text = "Please click the Next button to confirm the installation results.";
            }
            else {
                text = "Warning: Do not turn off the controller while processing.";
            }

            return text;
        }

        /// <summary>
        /// インストール処理を実行する
        /// </summary>
        private void ExecInstall() {
            // The result is reset to OK, so a leftover error code cannot be reported for this run.
            rcExecInstall = ResultCode.OK;

            // コピー中
            UpdateProgress(CopyStep.Copying);
            // Each failure branch below follows one pattern: keep the code, set
            // InstallationFailed, refresh, and return. CopyStepProgress stays on the failing step.
            rcExecInstall = ProcCopying();
            if (rcExecInstall != ResultCode.OK) {
                parentForm.InstallationFailed = true;
                parentForm.UpdateDisp();
                return;
            }

            // ファイル準備
            UpdateProgress(CopyStep.Processing);
            // Once all files have been transferred, the controller is told to install them
            // according to the selected InstallType.
            rcExecInstall = ctrlManager.Install(parentForm.InstallType);
            if (rcExecInstall != ResultCode.OK) {
                parentForm.InstallationFailed = true;
                parentForm.UpdateDisp();
                return;
            }

            // 装置名設定
            if (parentForm.CopyStepTarget[(int)CopyStep.ControllerName]) {
                // The optional steps below run only if OnShow marked them as targets, and only in
                // this fixed order.
                UpdateProgress(CopyStep.ControllerName);
                rcExecInstall = ctrlManager.SetControllerName(parentForm.NewCtrlName);
                if (rcExecInstall != ResultCode.OK) {
                    parentForm.InstallationFailed = true;
                    parentForm.UpdateDisp();
                    return;
                }
            }

            // シリアルナンバー設定
            if (parentForm.CopyStepTarget[(int)CopyStep.SerialNo]) {
                UpdateProgress(CopyStep.SerialNo);
                rcExecInstall = ctrlManager.SetSerialNo(parentForm.NewSerialNo);
                if (rcExecInstall != ResultCode.OK) {
                    parentForm.InstallationFailed = true;
                    parentForm.UpdateDisp();
                    return;
                }
            }

            // MACアドレス設定
            if (parentForm.CopyStepTarget[(int)CopyStep.MacAddress]) {
                UpdateProgress(CopyStep.MacAddress);
                rcExecInstall = ctrlManager.SetMacAddress(parentForm.NewMacAddress);
                if (rcExecInstall != ResultCode.OK) {
                    parentForm.InstallationFailed = true;
                    parentForm.UpdateDisp();
                    return;
                }
            }

            // HardwareType設定
            if (parentForm.CopyStepTarget[(int)CopyStep.HardwareType]) {
                UpdateProgress(CopyStep.HardwareType);
                rcExecInstall = ctrlManager.SetHardwareType(parentForm.NewHardwareType);
                if (rcExecInstall != ResultCode.OK) {
                    parentForm.InstallationFailed = true;
                    parentForm.UpdateDisp();
                    return;
                }
            }

            // Password Authentication設定
            if (parentForm.CopyStepTarget[(int)CopyStep.PasswordDissable]) {
                UpdateProgress(CopyStep.PasswordDissable);
                // This step writes the setting and then checks it by reading it back.
                rcExecInstall = ProcPasswordDissable();
                if (rcExecInstall != ResultCode.OK) {
                    parentForm.InstallationFailed = true;
                    parentForm.UpdateDisp();
                    return;
                }
            }

            // 再起動
            UpdateProgress(CopyStep.Restart);
            // Restart is unconditional. ResetController also reconnects, so the steps after it run
            // on a fresh session.
            rcExecInstall = ResetController();
            if (rcExecInstall != ResultCode.OK) {
                parentForm.InstallationFailed = true;
                parentForm.UpdateDisp();
                return;
            }

            // コントローラ情報取得は次画面でやるので、
            // ここでは、プログラムモードへの切り替えだけ行う

            // 実行中のタスクがあったらアボート
            rcExecInstall = ctrlManager.AbortAllTaskAndWait(30000);
            // The post-restart steps mirror the connection page's sequence, minus the
            // confirmation. Any running task is aborted without asking, passing 30000 as the wait
            // argument.
            if (rcExecInstall != ResultCode.OK) {
                parentForm.InstallationFailed = true;
                parentForm.UpdateDisp();
                return;
            }

            // プログラムモードに切替
            rcExecInstall = ctrlManager.ChangeToProgramMode();
            if (rcExecInstall != ResultCode.OK) {
                parentForm.InstallationFailed = true;
                parentForm.UpdateDisp();
                return;
            }

            // コントローラの時刻を同期
            rcExecInstall = ctrlManager.SetCurrentTime();
            if (rcExecInstall != ResultCode.OK) {
                parentForm.InstallationFailed = true;
                parentForm.UpdateDisp();
                return;
            }

            // Complete is set only when every earlier step returned OK.
            UpdateProgress(CopyStep.Complete);
        }

        /// <summary>
        /// コントローラにファイルを転送する
        /// </summary>
        /// <returns>正常終了:SUCCESS</returns>
        private ResultCode ProcCopying() {
            // An import session is opened before any file is sent; if it fails, nothing is
            // transferred.
            ResultCode ret = ctrlManager.StartFileImport();
            if (ret != ResultCode.OK) {
                return ret;
            }

            // 展開済みファイルを順に転送
            foreach (string file in parentForm.FWDataFile.UnpackedFiles) {
                string fn = file;
                // Each unpacked file goes to "/ramdisk" in enumeration order, and the loop stops
                // at the first failure.
                ret = ctrlManager.SendFile(fn, "/ramdisk");
                if (ret != ResultCode.OK) {
                    // The transfer is aborted on a failed send, and the send's error is returned,
                    // not the abort's result.
                    ctrlManager.AbortFileTransportt();
                    return ret;
                }
            }

            // すべてのファイル転送を完了
            ret = ctrlManager.CompleteFileTransport();
            // The session is closed only after every file has been sent successfully.
            if (ret != ResultCode.OK) {
                return ret;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// パスワード認証の設定を処理する
        /// </summary>
        /// <returns>SUCCESS/ERROR</returns>
        private ResultCode ProcPasswordDissable() {
            ResultCode rc;
            // The value is copied to a local because the call takes it by ref. The check below
            // compares against the form's own value, not this local.
            bool newAuthEnable = parentForm.NewAuthEnable;
            // The setting is read back after it is written; a mismatch is logged and fails the step.
            rc = ctrlManager.SetPasswordEnabled(ref newAuthEnable);
            if (rc != ResultCode.OK) {
                return rc;
            }

            bool curAuthEnable;
            rc = ctrlManager.GetPasswordEnabled(out curAuthEnable);
            if (rc != ResultCode.OK) {
                return rc;
            }
            // A successful write whose read-back differs is logged and reported as a generic
            // Error.
            if (curAuthEnable != parentForm.NewAuthEnable) {
                FormCommLog.AddLogErr("Password Authentication settings have not been changed!");
                return ResultCode.Error;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// 進捗状況を更新する
        /// </summary>
        /// <param name="step">インストール進捗状況</param>
        private void UpdateProgress(CopyStep step, int progress = -1) {
            // The step is stored on the shared form and the display refreshed at once. This is
            // called from the background install task.
            parentForm.CopyStepProgress = step;
            parentForm.UpdateDisp();
        }

        /// <summary>
        /// コントローラをリセットし、再度接続しなおす
        /// </summary>
        /// <returns>正常終了 : SUCCESS</returns>
        private ResultCode ResetController() {
            ResultCode ret;

            // リセット
            ret = ctrlManager.ResetController(true);
            // If the reset command itself fails, no disconnect or reconnect is attempted.
            if (ret != ResultCode.OK) {
                return ret;
            }

            // リセット直後は切断しても大丈夫
            Thread.Sleep(1000);
            // The connection is dropped one second after the reset command.
            ret = ctrlManager.Disconnect();
            if (ret != ResultCode.OK) {
                return ret;
            }

            // A real controller gets an extra SHUTDOWN_WAIT pause to go down; a virtual one is
            // reconnected right away.
            if (!WBCommon.UseVirtualController) {
                Thread.Sleep(WBConst.SHUTDOWN_WAIT);
            }

            // 再度接続
            ret = ctrlManager.Connect(
                ctrlManager.Address,
                ctrlManager.Port,
                WBConst.CONNECTION_TIMEOUT_RESTART,
                ctrlManager.Password);
            // The reconnect above reuses the Address, Port and Password the manager kept from the
            // earlier session, with the longer restart timeout.
            if (ret != ResultCode.OK) {
                return ret;
            }
            return ResultCode.OK;
        }
    }
}
