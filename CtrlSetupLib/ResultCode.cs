namespace CtrlSetupLib
{
    /// <summary>
    /// 処理結果コード
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// OK is 0 and later members are numbered in declaration order. Inserting a member
        /// renumbers every member after it.
        /// </summary>
        OK = 0,
        Error,
        Cancel,

        // 通信
        E_Connect,
        E_NotConnected,
        E_Send,
        E_Receive,
        E_ReceiveTimeout,
        E_ResponseMsg,
        E_InvalidResData,
        E_PasswordRequired,
        E_AlreadyConnected,
        E_ExecIpCmd,
        E_InvalidIpCmdResult,
        E_GetAuthSetting,

        // コントローラ
        E_InstallExec,
        E_ControllerType,
        E_ControllerInitFailed,
        E_TaskRunning,
        E_HardwareType,
        E_NoRobot,
        E_NotReadCtrlName,

        // ファイル
        E_FileOpen,
        E_FileNotExist,
        E_FileRead,
        E_FileWrite,
        E_FileRename,
        E_FolderCreate,
        E_FolderNotExist,
        E_FolderNotEmpty,
        E_SignFile,
        E_UnsignFile,
        E_Unzip,
        E_TarExtruct,

        // パッケージファイル
        E_Unpack,
        E_CheckSum,
        E_Format,
        E_FileDesc,
        E_PackFileVer,
    }

    /// <summary>
    /// インストール種別（WM_WB_INSTALL の wParam）
    /// </summary>
    public enum InstallType : uint
    {
        /// <summary>
        /// Sent as wParam, so values 0 to 3 must keep this order.
        /// </summary>
        Init,
        Upgrade,
        Setup,
        FIRMWARE_RECOVERY,
    }

    public static class WBCommon
    {
        /// <summary>
        /// PC上の仮想コントローラを使用する
        /// </summary>
        public static bool UseVirtualController = false;
    }
}
