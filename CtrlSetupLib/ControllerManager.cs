/*
 * Runs a request/response session with a controller over a ControllerAccess transport. Connect
 * opens the socket, trying the requested port and then 10001, and waits for the first incoming
 * message. It then answers a password request if one arrived and registers this client's console
 * type. Every later operation goes through SendRecvWBMsg: it stores the accepted reply numbers in
 * WaitingResponseMsg, sends, and blocks until OnReceive sees a matching message, copies it into
 * resWBMsg and reslParamArray, and clears the list to release the waiter. Because those result
 * fields are shared, only one request may be in flight at a time. OnReceive also answers polling
 * and handshake messages on its own, and all traffic is written to the optional addLog sink as
 * text and hex dumps.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CtrlSetupLib
{
    /// <summary>
    /// Holds one controller connection at a time; the request methods block until their reply
    /// arrives, and Dispose simply calls Disconnect.
    /// </summary>
    public class ControllerManager : IDisposable
    {
        #region パブリックメンバー

        /// <summary>
        /// The force and omitTime flags are passed through unchanged to the sink; AddLogErr and
        /// several connection messages set force to true, and hex dump lines set omitTime.
        /// </summary>
        public delegate void AddLogDelegate(string str, bool force, bool omitTime);

        /// <summary>
        /// Optional sink; when it is null, AddLog returns at once and every log line is dropped.
        /// </summary>
        public AddLogDelegate addLog;

        /// <summary>
        /// Set by Connect before the connection attempt, so it holds the requested address even
        /// when the connection then fails.
        /// </summary>
        public IPAddress Address { get; private set; }

        /// <summary>
        /// Keeps the requested port even when Connect falls back to port 10001.
        /// </summary>
        public int Port { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// Cleared at the start of Connect and set by OnReceive when the controller sends a
        /// password authentication request.
        /// </summary>
        public bool PasswordReq { get; private set; }

        /// <summary>
        /// Only polling messages are suppressed by this flag; all other traffic is still logged by
        /// AddLogMsg.
        /// </summary>
        public bool HidePollingLog { get; set; }

        /// <summary>
        /// Filled by GetUpgradeLicensekey from the 32-byte payload laid out by the LICENSE_POS_*
        /// constants.
        /// </summary>
        public class LicenseInfo
        {
            public string key;
            public DateTime expairy;
            /// <summary>
            /// Twelve bytes, the same as LICENSE_SIZE_OPTION_BIT, so the Array.Copy in
            /// GetUpgradeLicensekey fills it exactly.
            /// </summary>
            public byte[] option = new byte[12];
        }

        #endregion

        #region プライベートメンバー

        /// <summary>
        /// Transport whose send, receive and disconnect events are subscribed in Connect and
        /// removed again in Disconnect.
        /// </summary>
        private ControllerAccess CtrlAccess { get; } = new ControllerAccess();

        /// <summary>
        /// Guards waitingResponseMsg so that the pending list and the state of evtRecvResponse
        /// always change together.
        /// </summary>
        private readonly object lockObjResMsg = new object();

        /// <summary>
        /// Message numbers that the pending request accepts as its reply; null means that no
        /// request is waiting.
        /// </summary>
        private uint[] waitingResponseMsg;

        /// <summary>
        /// The setter ties the value to evtRecvResponse: setting null signals the event, which
        /// wakes SeqWaitRes, and setting a list resets it, so the waiter blocks until OnReceive
        /// clears it.
        /// </summary>
        private uint[] WaitingResponseMsg
        {
            get
            {
                lock (lockObjResMsg)
                    return waitingResponseMsg;
            }
            set
            {
                lock (lockObjResMsg)
                {
                    waitingResponseMsg = value;
                    if (waitingResponseMsg == null)
                        evtRecvResponse.Set();
                    else
                        evtRecvResponse.Reset();
                }
            }
        }

        /// <summary>
        /// Starts signalled because no request is pending when the object is created.
        /// </summary>
        private readonly ManualResetEvent evtRecvResponse = new ManualResetEvent(true);

        /// <summary>
        /// Header of the last matched reply; callers read its wParam after SendRecvWBMsg returns
        /// OK.
        /// </summary>
        private WBMsg resWBMsg;

        /// <summary>
        /// Last wParam received in a handshake message, with 0 meaning none yet; Connect treats 3
        /// as "already connected", and Disconnect waits briefly for it to become nonzero.
        /// </summary>
        private uint _handshakeReceived;

        /// <summary>
        /// Taken from bits 16 to 23 of the wParam of the authentication request, and used as the
        /// XOR key in SendAuthPassword.
        /// </summary>
        private byte _passwordCode;

        /// <summary>
        /// Payload of the last matched reply; it is reset to empty at the start of each
        /// SendRecvWBMsg so that stale data is never parsed.
        /// </summary>
        private byte[] reslParamArray = new byte[] { };

        /// <summary>
        /// Collects print notifications received while a request runs; it is cleared at each
        /// SendRecvWBMsg, and ExecIPCommand returns it as the command output.
        /// </summary>
        private List<string> resPrintList = new List<string>();

        private const int DEF_RESPONSE_TIMEOUT = 15000;

        /// <summary>
        /// Reply timeout in milliseconds used by every SendRecvWBMsg; Install raises it for one
        /// call and restores it afterwards.
        /// </summary>
        private int resTimeout = DEF_RESPONSE_TIMEOUT;

        private const int RESPONSE_TIMEOUT_INSTALL = 60000;

        /// <summary>
        /// Minimum payload length accepted by GetUpgradeLicensekey, which is 16 + 4 + 12 bytes.
        /// </summary>
        private const uint LICENSE_SIZE_INFO = 32;

        private const uint LICENSE_SIZE_KEY = 16;
        private const uint LICENSE_SIZE_EXPERY = 4;
        private const uint LICENSE_SIZE_OPTION_BIT = 12;

        private const uint LICENSE_POS_KEY = 0;
        /// <summary>
        /// The expiry starts at byte 16, right after the 16-byte key.
        /// </summary>
        private const uint LICENSE_POS_EXPERY = LICENSE_POS_KEY + LICENSE_SIZE_KEY;
        /// <summary>
        /// The option bits start at byte 20 and run to byte 31, ending exactly at
        /// LICENSE_SIZE_INFO.
        /// </summary>
        private const uint LICENSE_POS_OPTION_BIT = LICENSE_POS_EXPERY + LICENSE_SIZE_EXPERY;

        /// <summary>
        /// Set by OnReceive on any incoming message; Connect resets it and then waits on it to
        /// learn that the controller has started talking.
        /// </summary>
        private ManualResetEvent _received = new ManualResetEvent(false);

        /// <summary>
        /// All logging funnels through this helper, so a null delegate silences everything in one
        /// place.
        /// </summary>
        private void AddLog(string str, bool force = false, bool omitTime = false)
        {
            if(addLog == null)
                return;

            addLog(str, force, omitTime);
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Opens no connection; Connect must be called before any request method.
        /// </summary>
        public ControllerManager()
        {
        }

        public void Dispose()
        {
            // Disconnect unsubscribes the handlers and closes the transport only if it is still
            // open, so calling Dispose on an object that never connected has no effect on the
            // transport.
            Disconnect();
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// コントローラと接続する
        /// </summary>
        public ResultCode Connect(IPAddress addr, int port, int timeout, string password = "")
        {
            // Clears the flags from any earlier session so that the checks below only see messages
            // from this connection.
            PasswordReq = false;
            _received.Reset();
            _handshakeReceived = 0;

            // Handlers are attached before the socket opens so that the first message from the
            // controller reaches OnReceive and sets _received.
            CtrlAccess.onSend += OnSend;
            CtrlAccess.onReceive += OnReceive;
            CtrlAccess.onDiscoccect += OnDiscoccect;

            Address = addr;
            Port = port;
            Password = password;
            // Retry deadline, measured in milliseconds with Environment.TickCount.
            int startTime = Environment.TickCount;
            bool connected = false;

            AddLogCmt("Connecting... [" + Address.ToString() + " : " + port.ToString() + "]", true);
            // Each pass tries the requested port and then 10001, each with a 2000 ms timeout; the
            // condition is only checked after a pass, so at least one pass always runs. For
            // example, with timeout 5000 and every attempt using its full 2 s, the first pass ends
            // near 4 s, a second pass starts, and the loop gives up near 8 s.
            do
            {
                if (CtrlAccess.Connect(Address, Port, 2000))
                {
                    connected = true;
                    break;
                }

                if(CtrlAccess.Connect(Address, 10001, 2000))
                {
                    AddLogCmt("Using RC+ Port [10001]", true);
                    connected = true;
                    break;
                }

            } while (Environment.TickCount - startTime <= timeout);

            // Disconnect is called even though no socket is open, because it also removes the
            // three event handlers added above.
            if (connected == false)
            {
                AddLogErr("Controller Connection Timeout!");
                Disconnect();
                return ResultCode.E_Connect;
            }

            AddLogCmt("Connected!");

            // The same timeout value is used again here, so the whole Connect can take about twice
            // the given timeout.
            if (_received.WaitOne(timeout) == false)
            {
                AddLogErr("Failed to receive first message from controller!");
                Disconnect();
                return ResultCode.E_ReceiveTimeout;
            }

            // A handshake wParam of 3, recorded by PollingAutoResponse, is treated as a sign that
            // the controller already has another client.
            if(_handshakeReceived==3)
            {
                Disconnect();
                return ResultCode.E_AlreadyConnected;
            }

            // PasswordReq can only be true here if the authentication request arrived before this
            // check, since OnReceive sets it.
            if (PasswordReq == true)
            {
                if(password == "")
                {
                    AddLogErr("Connection authentication password has not been specified!");
                    Disconnect();
                    return ResultCode.E_PasswordRequired;
                }

                // The password is sent one way, without waiting for a reply; the following
                // SetConsolType round trip is the first exchange that must succeed after it.
                var res = SendAuthPassword(password, _passwordCode);
                if (res != ResultCode.OK)
                {
                    AddLogErr("Password Sending Error!");
                    Disconnect();
                    return res;
                }
            }

            // Registers this client with the controller and waits for the success reply; any
            // failure tears down the connection.
            var result=SetConsolType(true);
            if(result!=ResultCode.OK)
            {
                AddLogErr("Consol Type Setting Error!");
                Disconnect();
                return result;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// コントローラとの接続を切断する
        /// </summary>
        public ResultCode Disconnect()
        {
            // Only talks to the controller while the transport is still open; after a remote
            // disconnect it skips straight to unsubscribing.
            if (CtrlAccess.Connected == true)
            {
                // Waits up to 10 × 50 = 500 ms for the first handshake before announcing the
                // console type change.
                if(_handshakeReceived == 0)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        if (_handshakeReceived != 0)
                            break;
                        Thread.Sleep(50);
                    }
                }

                // This is the one-way form of SetConsolType, and its result is ignored so that
                // disconnection always goes ahead.
                SetConsolType(false);
            }

            // Removing a handler that is not subscribed has no effect, so this is harmless when
            // Connect failed early.
            CtrlAccess.onSend -= OnSend;
            CtrlAccess.onReceive -= OnReceive;
            CtrlAccess.onDiscoccect -= OnDiscoccect;

            // The connection state is checked again because the controller may have closed the
            // link during the steps above.
            if (CtrlAccess.Connected == true)
            {
                CtrlAccess.Disconnect();
                AddLogCmt("Disconnected!", true);
            }

            // Always returns OK, even when nothing was connected.
            return ResultCode.OK;
        }

        /// <summary>
        /// コントローラと接続中かどうかを返す
        /// </summary>
        public bool Connected
        {
            get { return CtrlAccess.Connected; }
        }

        #endregion

        #region プライベートメソッド

        private void OnSend(in WBMsg msg, in byte[] lParamArray)
        {
            // Every outgoing message, including automatic polling replies, is logged through the
            // same formatter as incoming ones.
            AddLogMsg(true, msg, lParamArray);
        }

        private void OnReceive(in WBMsg msg, in byte[] lParamArray)
        {
            // Logs first, so a reply appears in the log before the waiting request resumes.
            AddLogMsg(false, msg, lParamArray);

            // A snapshot is read once under the lock; the foreach then works on that array even
            // after the property is cleared.
            uint[] resMsgList = WaitingResponseMsg;
            if (resMsgList != null)
            {
                foreach (uint resMsg in resMsgList)
                {
                    if (msg.msgNum == resMsg)
                    {
                        // Both the header and the payload must be stored before the pending list
                        // is cleared, because clearing it signals the waiter, which immediately
                        // reads these fields.
                        resWBMsg = msg;
                        reslParamArray = lParamArray;
                        WaitingResponseMsg = null;
                    }
                }
            }

            // Handled whether or not a request is pending, so print notifications and password
            // requests are never lost.
            switch (msg.msgNum)
            {
                case (uint)WBMSG.WM_WB_NTF_PRINT:
                    // Print lines accumulate until the next SendRecvWBMsg clears the list;
                    // ExecIPCommand relies on them arriving before its end notification.
                    resPrintList.Add(CommonFunc.lParamArrayToString(lParamArray));
                    break;

                case (uint)WBMSG.WM_WB_PWD_AUTHENTICATION:
                    AddLogCmt("A connection PASSWORD has been requested!");
                    _passwordCode = (byte)(msg.wParam >> 16);
                    PasswordReq = true;
                    break;
            }

            // Automatic keep-alive and handshake replies are sent from inside the receive handler.
            PollingAutoResponse(msg);

            // 最初のメッセージを受け取ったらイベントを発行
            _received.Set();
        }

        /// <summary>
        /// Called by the transport when the link drops; it closes the transport but leaves the
        /// handlers subscribed until Disconnect. A request waiting in SeqWaitRes then ends with
        /// E_NotConnected.
        /// </summary>
        public void OnDiscoccect()
        {
            CtrlAccess.Disconnect();
            AddLogCmt("Disconnected! (OnDiscoccect)", true);
        }

        #region ポーリング

        private void PollingAutoResponse(in WBMsg msg)
        {
            // resmsg stays 0 when no reply is required, and the send at the end is skipped.
            uint resmsg = 0, reswp = 0, reslp = 0;

            if (msg.msgNum == (uint)WBMSG.WB_WB_PC_POLLING70)
            {
                // Polling wParam 1 is answered with 2; 3, 4 and 5 are echoed back; 100 is answered
                // with 4; 2 and any other value get no reply. Each reply carries the current tick
                // count in lParam.
                switch (msg.wParam)
                {
                    case 2:
                        break;

                    case 1:
                        resmsg = (uint)WBMSG.WB_WB_PC_POLLING70;
                        reswp = 2;
                        // Environment.TickCount is cast to uint, so a negative tick count is sent
                        // as its two's-complement value.
                        reslp = (uint)Environment.TickCount;
                        break;

                    case 3:
                    case 4:
                    case 5:
                        resmsg = (uint)WBMSG.WB_WB_PC_POLLING70;
                        reswp = msg.wParam;
                        reslp = (uint)Environment.TickCount;
                        break;

                    case 100:
                        resmsg = (uint)WBMSG.WB_WB_PC_POLLING70;
                        reswp = 4;
                        reslp = (uint)Environment.TickCount;
                        break;
                }
            }
            else if (msg.msgNum == (uint)WBMSG.WM_WB_PC_HANDSHAKE70)
            {
                switch (msg.wParam)
                {
                    // Handshake wParam 2 is answered with a polling message whose wParam is 1; 3,
                    // 4 and other values get no reply.
                    case 2:
                        resmsg = (uint)WBMSG.WB_WB_PC_POLLING70;
                        reswp = 1;
                        reslp = (uint)Environment.TickCount;
                        break;

                    case 3:
                        break;

                    case 4:
                        break;
                }

                // Recorded for every handshake wParam, including values not listed above, and read
                // by Connect and Disconnect.
                _handshakeReceived = msg.wParam;
            }

            if (resmsg != 0)
                CtrlAccess.SendWBMsg(resmsg, reswp, reslp);
        }

        #endregion

        #region 送受信

        /// <summary>
        /// レスポンスが来るまで待つ
        /// </summary>
        private ResultCode SeqWaitRes(int timeout)
        {
            // Waits in 200 ms slices so that a dropped connection is noticed between slices. The
            // deadline is checked only after a slice, so a timeout of 15000 returns
            // E_ReceiveTimeout after about 15000 to 15200 ms.
            int startTime = Environment.TickCount;
            do
            {
                // The event is signalled when OnReceive clears the pending list, and also whenever
                // no request is pending at all.
                if(evtRecvResponse.WaitOne(200))
                    return ResultCode.OK;

                if (Environment.TickCount - startTime > timeout)
                {
                    AddLogErr("SeqWaitRes : Receive Timeout");
                    return ResultCode.E_ReceiveTimeout;
                }

            } while (Connected);

            // Reached when the loop condition finds the transport closed, for example after
            // OnDiscoccect.
            AddLogErr("SeqWaitRes : Not Connected");
            return ResultCode.E_NotConnected;
        }

        /// <summary>
        /// ワードメッセージを送信して、返答を受け取る
        /// </summary>
        private ResultCode SendRecvWBMsg(uint msg, uint waitMsgOK, uint wParam = 0, uint lParam = 0)
        {
            // Resets the payload and the print list before sending, so callers never parse data
            // from an earlier reply.
            reslParamArray = new byte[] { };
            // A generic failure reply is accepted as well as the expected one, so an error ends
            // the wait at once instead of running into the timeout.
            uint resError = (uint)WBMSG.WM_WB_RSP_REQUEST_FAILED;
            resPrintList.Clear();

            if (!Connected)
            {
                AddLogErr("SendRecvWBMsg : Not Connected");
                return ResultCode.E_NotConnected;
            }

            // The pending list is set before sending so that a reply arriving immediately is still
            // matched.
            WaitingResponseMsg = new uint[] { waitMsgOK, resError };

            if (!CtrlAccess.SendWBMsg(msg, wParam, lParam))
            {
                AddLogErr("SendRecvWBMsg : Send Error");
                return ResultCode.E_Send;
            }

            ResultCode res = SeqWaitRes(resTimeout);
            if (res != ResultCode.OK)
                return res;

            // The failure reply carries an error code in wParam; code 1021 is reported as a
            // controller initialisation failure, and all other codes as a generic response error.
            if (resWBMsg.msgNum == resError)
            {
                AddLogErr("SendRecvWBMsg : Error Response Message");
                if (resWBMsg.wParam == 1021)
                    return ResultCode.E_ControllerInitFailed;
                return ResultCode.E_ResponseMsg;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// lParamに文字列を付加してワードメッセージを送信して、返答を受け取る
        /// </summary>
        private ResultCode SendRecvWBMsg(uint msg, uint waitMsgOK, uint wParam, in string lParamStr)
        {
            // Same sequence as the numeric overload, but the string is sent as the message
            // payload.
            reslParamArray = new byte[] { };
            uint resError = (uint)WBMSG.WM_WB_RSP_REQUEST_FAILED;
            resPrintList.Clear();

            if (!Connected)
            {
                AddLogErr("SendRecvWBMsg : Not Connected");
                return ResultCode.E_NotConnected;
            }


            WaitingResponseMsg = new uint[] { waitMsgOK, resError };

            if (!CtrlAccess.SendWBMsg(msg, wParam, lParamStr))
            {
                AddLogErr("SendRecvWBMsg : Send Error");
                return ResultCode.E_Send;
            }

            ResultCode res = SeqWaitRes(resTimeout);
            if (res != ResultCode.OK)
                return res;

            if (resWBMsg.msgNum == resError)
            {
                AddLogErr("SendRecvWBMsg : Error Response Message");
                if (resWBMsg.wParam == 1021)
                    return ResultCode.E_ControllerInitFailed;
                return ResultCode.E_ResponseMsg;
            }


            return ResultCode.OK;
        }

        /// <summary>
        /// lParamにバイナリデータを付加してワードメッセージを送信して、返答を受け取る
        /// </summary>
        private ResultCode SendRecvWBMsg(uint msg, uint waitMsgOK, uint wParam, in byte[] lParamArray)
        {
            // Same sequence again, with a raw byte array as the payload.
            reslParamArray = new byte[] { };
            uint resError = (uint)WBMSG.WM_WB_RSP_REQUEST_FAILED;
            resPrintList.Clear();

            if (!Connected)
            {
                AddLogErr("SendRecvWBMsg : Not Connected");
                return ResultCode.E_NotConnected;
            }

            WaitingResponseMsg = new uint[] { waitMsgOK, resError };

            if (!CtrlAccess.SendWBMsg(msg, wParam, lParamArray))
            {
                AddLogErr("SendRecvWBMsg : Send Message Error");
                return ResultCode.E_Send;
            }

            ResultCode res = SeqWaitRes(resTimeout);
            if (res != ResultCode.OK)
                return res;

            if (resWBMsg.msgNum == resError)
            {
                AddLogErr("SendRecvWBMsg : Error Response Message");
                if (resWBMsg.wParam == 1021)
                    return ResultCode.E_ControllerInitFailed;
                return ResultCode.E_ResponseMsg;
            }

            return ResultCode.OK;
        }

        #endregion

        #region 基本情報

        /// <summary>
        /// アプリケーション接続状態を設定する
        /// </summary>
        public ResultCode SetConsolType(bool connected)
        {
            ResultCode result;
            if (connected)
            {
                // Connecting is a full round trip that must end in a success reply before Connect
                // reports OK.
                uint wpara = CommonFunc.MakeUInt32(1, 0);
                uint lpara = 32768;
                result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_PC_CONSOLE_TYPE, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, wpara, lpara);
                if (result != ResultCode.OK)
                    return result;
            }
            else
            {
                // Disconnecting sends the console type without waiting for a reply, so Disconnect
                // cannot stall on a link that is going away.
                uint wpara = CommonFunc.MakeUInt32(0, 0);
                uint lpara = 32768;
                if (!CtrlAccess.SendWBMsg((uint)WBMSG.WM_WB_SET_PC_CONSOLE_TYPE, wpara, lpara))
                {
                    AddLogErr("SendRecvWBMsg : Send Error");
                    return ResultCode.E_Send;
                }
            }


            return ResultCode.OK;
        }

        /// <summary>
        /// モニタモードに入る
        /// </summary>
        public ResultCode ChangeToMonitorMode()
        {
            ResultCode result;
            // Uses the same console type message as SetConsolType but with different arguments,
            // and waits for a controller status notification instead of a success reply.
            uint wpara = CommonFunc.MakeUInt32(4, 3);
            uint lpara = 32768;

            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_PC_CONSOLE_TYPE, (uint)WBMSG.WM_WB_NTF_CONTROLLER_STATUS, wpara, lpara);
            if (result != ResultCode.OK)
                return result;


            return ResultCode.OK;
        }

        /// <summary>
        /// Programモードに入る
        /// </summary>
        public ResultCode ChangeToProgramMode()
        {
            uint msg = (uint)WBMSG.WM_WB_SET_OPERATION_MODE;
            uint resMsg = (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS;
            uint wParam = 4;
            // An empty string is passed so that the string overload of SendRecvWBMsg is used.
            string lParamStr = "";
            ResultCode result = SendRecvWBMsg(msg, resMsg, wParam, lParamStr);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// ハードウェアタイプの取得
        /// </summary>
        public ResultCode GetControllerType(out HWINFO type)
        {
            type = new HWINFO();
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_CONTROLLER_TYPE, (uint)WBMSG.WM_WB_RSP_CONTROLLER_TYPE, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // The payload must match the marshalled size of HWINFO exactly; it is then copied into
            // unmanaged memory and read back as the struct.
            int size = Marshal.SizeOf(typeof(HWINFO));
            if (reslParamArray.Length != size)
            {
                AddLogErr("GetIpAddress : Invalid lParam Array!");
                return ResultCode.E_InvalidResData;
            }

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(reslParamArray, 0, ptr, size);
            type = (HWINFO)Marshal.PtrToStructure(ptr, typeof(HWINFO));
            Marshal.FreeHGlobal(ptr);

            return ResultCode.OK;
        }

        /// <summary>
        /// MPU種別・ドライブ装置種別の取得
        /// </summary>
        public ResultCode GetHardwareType(out byte[] type)
        {
            type = new byte[32];
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_HARDWARE_TYPE, (uint)WBMSG.WM_WB_RSP_HARDWARE_TYPE, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // Payloads shorter than 4 bytes are rejected; longer ones are accepted.
            if (reslParamArray.Length < 4)
            {
                var str = "GetHardwareType : Hardware Type Error (Invalid result)";
                AddLogErr(str);
                return ResultCode.E_InvalidIpCmdResult;
            }

            {
                // At most 32 bytes are copied. For example, a 10-byte payload fills bytes 0 to 9
                // and leaves bytes 10 to 31 zero, while a 40-byte payload is cut to its first 32
                // bytes.
                int size = Math.Min(reslParamArray.Length, type.Length);
                Array.Copy(reslParamArray, type, size);
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// MPU種別・ドライブ装置種別の設定
        /// </summary>
        public ResultCode SetHardwareType(in byte[] type)
        {
            ResultCode result;
            // The bytes are sent unchanged as the message payload.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_HARDWARE_TYPE, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, type);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// プログラムモジュールバージョンの取得
        /// </summary>
        public ResultCode GetControllerVersion(out ushort[] version)
        {
            version = new ushort[WBConst.VER_ITEM_CNT];
            ResultCode result;
            // wParam 1 is sent with the request; the reply payload is a text string that
            // VersionFromString parses, and an empty result counts as invalid data.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_CONTROLLER_VER, (uint)WBMSG.WM_WB_RSP_CONTROLLER_VER, 1, 0);
            if (result != ResultCode.OK)
                return result;

            string str = CommonFunc.lParamArrayToString(reslParamArray);
            version = CommonFunc.VersionFromString(str);
            if (version.Length == 0)
                return ResultCode.E_InvalidResData;

            AddLogCmt(string.Format("Controller Version : {0}", str));

            return ResultCode.OK;
        }

        /// <summary>
        /// コントローラ名の取得
        /// </summary>
        public ResultCode GetControllerName(out string name)
        {
            name = "";
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_CONTROLLER_NAME, (uint)WBMSG.WM_WB_RSP_CONTROLLER_NAME, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // An empty payload still returns OK, with an empty name.
            if (reslParamArray.Length != 0)
            {
                name = CommonFunc.lParamArrayToString(reslParamArray);

                AddLogCmt(string.Format("Controller Name : {0}", name));
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// コントローラ名の設定（コントローラ再起動後に反映）
        /// </summary>
        public ResultCode SetControllerName(in string name)
        {
            ResultCode result;
            // The name is sent as a string payload; the summary says it takes effect after a
            // controller restart.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_CONTROLLER_NAME, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, name);
            if (result != ResultCode.OK)
                return result;


            return ResultCode.OK;
        }

        /// <summary>
        /// シリアルNo.の取得
        /// </summary>
        public ResultCode GetSerialNo(out string serial)
        {
            serial = "";
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_SERIALNO, (uint)WBMSG.WM_WB_RSP_SERIALNO, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // As with the name, an empty payload returns OK with an empty serial number.
            if (reslParamArray.Length != 0)
            {
                serial = CommonFunc.lParamArrayToString(reslParamArray);

                AddLogCmt(string.Format("Controller Serial No. : {0}", serial));
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// シリアルNo.の設定（コントローラ再起動後に反映）
        /// </summary>
        public ResultCode SetSerialNo(in string serial)
        {
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_SERIALNO, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, serial);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// MACアドレスの取得
        /// </summary>
        public ResultCode GetMacAddress(out PhysicalAddress mac)
        {
            byte[] ma = new byte[6];
            mac = new PhysicalAddress(ma);
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_MACADDRESS2, (uint)WBMSG.WM_WB_RSP_MACADDRESS2, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // The first four address bytes come from wParam, high byte first; the last two come
            // from the top two bytes of the first four payload bytes read as a uint. For example,
            // wParam 0x00112233 and a value of 0x4455xxxx give 00-11-22-33-44-55.
            uint wparam = resWBMsg.wParam;
            uint lparam = BitConverter.ToUInt32(reslParamArray, 0);
            ma[0] = (byte)(wparam >> 24);
            ma[1] = (byte)(wparam >> 16);
            ma[2] = (byte)(wparam >> 8);
            ma[3] = (byte)(wparam);
            ma[4] = (byte)(lparam >> 24);
            ma[5] = (byte)(lparam >> 16);

            mac = new PhysicalAddress(ma);
            AddLogCmt(string.Format("MAC Address : {0}", CommonFunc.MacAddressToString(mac)));

            return ResultCode.OK;
        }

        /// <summary>
        /// MACアドレスの設定
        /// </summary>
        public ResultCode SetMacAddress(in PhysicalAddress mac)
        {
            ResultCode result;
            byte[] ma = mac.GetAddressBytes();
            // Packs the address the same way GetMacAddress unpacks it: bytes 0 to 3 go into wParam
            // high byte first, and bytes 4 and 5 go into the top half of lParam, so the address
            // must have at least six bytes.
            uint wparam = (uint)((ma[0] << 24) + (ma[1] << 16) + (ma[2] << 8) + ma[3]);
            uint lparam = (uint)((ma[4] << 24) + (ma[5] << 16));
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_MACADDRESS, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, wparam, lparam);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// IPアドレスとサブネットマスクの取得
        /// </summary>
        public ResultCode GetIpAddress(out IPAddress ip, out IPAddress mask)
        {
            ip = new IPAddress(new byte[4]);
            mask = new IPAddress(new byte[4]);
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_IPADDRESS, (uint)WBMSG.WM_WB_RSP_IPADDRESS, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // The payload must be exactly the size of WBP_ADDR_INFO; the address and mask are then
            // turned back into bytes in the order the uint fields hold them in memory.
            int size = Marshal.SizeOf(typeof(WBP_ADDR_INFO));
            if (reslParamArray.Length != size)
            {
                AddLogErr("GetIpAddress : Invalid lParam Array!");
                return ResultCode.E_InvalidResData;
            }

            WBP_ADDR_INFO addrInfo = new WBP_ADDR_INFO();
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(reslParamArray, 0, ptr, size);
            addrInfo = (WBP_ADDR_INFO)Marshal.PtrToStructure(ptr, typeof(WBP_ADDR_INFO));
            Marshal.FreeHGlobal(ptr);

            ip = new IPAddress(BitConverter.GetBytes(addrInfo.dwAddress));
            mask = new IPAddress(BitConverter.GetBytes(addrInfo.dwMask));

            AddLogCmt(string.Format("IP Address  : {0}", ip.ToString()));
            AddLogCmt(string.Format("Subnet Mask : {0}", mask.ToString()));

            return ResultCode.OK;
        }

        /// <summary>
        /// アップグレードライセンスキーの情報を取得
        /// </summary>
        public ResultCode GetUpgradeLicensekey(out LicenseInfo license)
        {
            license = new LicenseInfo();
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_UPGRADE_LICENSEKEY, (uint)WBMSG.WM_WB_RSP_UPGRADE_LICENSEKEY, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // Only a short payload is rejected; bytes beyond the first 32 are ignored.
            if(reslParamArray.Length < LICENSE_SIZE_INFO)
            {
                AddLogErr("GetUpgradeLicensekey : lParam Array is short!");
                return ResultCode.E_InvalidResData;
            }

            // license key
            byte[] tmpba = new byte[LICENSE_SIZE_KEY];
            // The first 16 bytes are converted to text as the key.
            Array.Copy(reslParamArray, tmpba, LICENSE_SIZE_KEY);
            license.key = CommonFunc.lParamArrayToString(tmpba);

            // expairy
            int year = reslParamArray[LICENSE_POS_EXPERY] + (reslParamArray[LICENSE_POS_EXPERY + 1] * 256);
            // The year is stored in two bytes with the low byte first, so bytes L and H give L +
            // 256 × H; the month and day follow as single bytes.
            int month = reslParamArray[LICENSE_POS_EXPERY + 2];
            int day = reslParamArray[LICENSE_POS_EXPERY + 3];
            try
            {
                license.expairy = new DateTime(year, month, day);
            }
            catch
            {
                // When the bytes do not form a valid date, for example month 0 or day 32, a fixed
                // fallback date is stored instead of failing the call.
                license.expairy = new DateTime(2024, 01, 01);
            }

            // option bit
            Array.Copy(reslParamArray, LICENSE_POS_OPTION_BIT, license.option, 0, LICENSE_SIZE_OPTION_BIT);


            AddLogCmt(string.Format("Upgrade License Key : {0}", license.key));
            AddLogCmt(string.Format("Upgrade Expairy     : {0}", license.expairy.ToString()));

            return ResultCode.OK;
        }

        #endregion

        #region IPコマンド

        /// <summary>
        /// IPコマンドを実行する
        /// </summary>
        public ResultCode ExecIPCommand(in string cmd, out string[] prints)
        {
            // Starts as an empty array, so callers get no output on any failure path.
            prints = new string[] { };

            AddLogCmt("Execute IP Command \"" + cmd + "\"");

            ResultCode result;
            // Waits for the end-of-command notification rather than a success reply; print
            // notifications that arrive before it are collected into resPrintList by OnReceive.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_EXEC_IP_COMMAND3, (uint)WBMSG.WM_WB_NTF_IP_COMMAND_END, 0, cmd);
            if (result != ResultCode.OK)
                return result;

            // The end notification must carry exactly one ERRHIST structure, and a nonzero errcode
            // in it means the command failed.
            int size = Marshal.SizeOf(typeof(ERRHIST));
            if (reslParamArray.Length != size)
            {
                AddLogErr("ExecIPCommand : Invalid lParam Array!");
                return ResultCode.E_InvalidResData;
            }

            ERRHIST command = new ERRHIST();
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(reslParamArray, 0, ptr, size);
            command = (ERRHIST)Marshal.PtrToStructure(ptr, typeof(ERRHIST));
            Marshal.FreeHGlobal(ptr);

            if (command.errcode != 0)
            {
                string str = string.Format("ExecIPCommand : IP Command Execution Error (code {0})", command.errcode);
                AddLogErr(str);
                return ResultCode.E_ExecIpCmd;
            }

            // The output lines are copied out here, because the next request clears resPrintList.
            prints = resPrintList.ToArray();

            return ResultCode.OK;
        }

        /// <summary>
        /// パスワードが有効かを取得する
        /// </summary>
        public ResultCode GetPasswordEnabled(out bool enabled)
        {
            enabled = false;

            ResultCode result = ExecIPCommand(IP_CMD.GET_PW_ENABLE, out string[] prints);
            if (result != ResultCode.OK)
                return result;

            // The first output line must be exactly "1" or "0"; no output and any other text are
            // both reported as invalid results.
            if (prints.Length == 0)
            {
                var str = "GetPasswordEnabled : IP Command Result Error (no result)";
                AddLogErr(str);
                return ResultCode.E_InvalidIpCmdResult;
            }
            else if (prints[0] == "1")
                enabled = true;
            else if (prints[0] == "0")
                enabled = false;
            else
            {
                var str = string.Format("GetPasswordEnabled : IP Command Result Error (invalid result : {0})", resPrintList[0]);
                AddLogErr(str);
                return ResultCode.E_InvalidIpCmdResult;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// パスワードの有効/無効を設定する
        /// </summary>
        public ResultCode SetPasswordEnabled(in bool enabled)
        {

            // Builds the command text with the flag appended after a space, for example the
            // command constant followed by " 1".
            var ipcmd = string.Format("{0} {1}", IP_CMD.SET_PW_ENABLE, enabled ? "1" : "0");
            ResultCode result = ExecIPCommand(ipcmd, out string[] prints);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        #endregion

        #region パスワード

        /// <summary>
        /// アプリケーション接続用パスワードを取得する
        /// </summary>
        public ResultCode GetAuthPassword(out string password)
        {
            password = "";

            ResultCode result;
            // wParam 2 is sent with the request, as in GetAuthPasswordExist.
            uint wParam = 2;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_PASSWORD, (uint)WBMSG.WM_WB_RSP_PASSWORD, wParam, 0);
            if (result != ResultCode.OK)
                return result;

            if (reslParamArray.Length != 0)
            {
                password = CommonFunc.lParamArrayToString(reslParamArray);
                // The password itself is never written to the log.
                AddLogCmt("PW : ********");
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// アプリケーション接続用パスワード有無を応答するよう要求する
        /// </summary>
        public ResultCode GetAuthPasswordExist(out bool exist)
        {
            exist = false;
            ResultCode result;
            uint wParam = 2;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_PASSWORD_EXIST, (uint)WBMSG.WM_WB_RSP_PASSWORD_EXIST, wParam, 0);
            if (result != ResultCode.OK)
                return result;

            // Only a reply wParam of exactly 1 means a password exists.
            exist = resWBMsg.wParam == 1 ? true : false;

            return ResultCode.OK;
        }

        /// <summary>
        /// 認証パスワードを送信する
        /// </summary>
        private ResultCode SendAuthPassword(in string password, byte code)
        {
            // The password is encoded as Shift_JIS and each byte is XORed with the code from the
            // authentication request. For example, byte 0x41 with code 0x5A becomes 0x1B.
            byte[] pw = Encoding.GetEncoding("Shift_JIS").GetBytes(password);
            for (int i = 0; i < pw.Length; i++)
                pw[i] = (byte)(pw[i] ^ code);

            // The encoded length is carried in wParam together with the payload.
            uint wParam = CommonFunc.MakeUInt32(0, (UInt16)pw.Length);

            // One-way send; this method does not wait for any reply to the authentication.
            if (!CtrlAccess.SendWBMsg((uint)WBMSG.WM_WB_PWD_AUTHENTICATION, wParam, pw))
            {
                AddLogErr("SendAuthPassword : Send Error");
                return ResultCode.E_Send;
            }

            return ResultCode.OK;
        }

        #endregion

        #region 他

        /// <summary>
        /// コントローラをリセットする
        /// </summary>
        public ResultCode ResetController(bool restart=true)
        {
            ResultCode result;
            // wParam selects restart (1) or no restart (0); lParam is a fixed packed value.
            uint wParam = restart ? 1u : 0u;
            uint lParam = CommonFunc.MakeUInt32(40, 0);
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_RESET_CONTROLLER, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, wParam, lParam);
            if (result != ResultCode.OK)
                return result;


            return ResultCode.OK;
        }

        /// <summary>
        /// コントローラと切断する旨を通知する
        /// </summary>
        public ResultCode NotifyDisconnect()
        {
            if (!Connected)
            {
                AddLogErr("SendRecvWBMsg : Not Connected");
                return ResultCode.E_NotConnected;
            }

            // One-way handshake message with wParam 4 and lParam 1; no reply is awaited.
            if (!CtrlAccess.SendWBMsg((uint)WBMSG.WM_WB_PC_HANDSHAKE70, 4, 1))
                return ResultCode.E_Send;

            return ResultCode.OK;
        }

        /// <summary>
        /// コントローラの時刻をPCの時刻に合わせる
        /// </summary>
        public ResultCode SetCurrentTime()
        {
            ResultCode result;

            WBP_DATE_INFO dateInfo = new WBP_DATE_INFO();
            // The PC's local time and time zone are marshalled into a byte payload for the
            // date-setting request.
            dateInfo.time = CommonFunc.ToSpelTime(DateTime.Now);
            CommonFunc.GetTimeZoneInformation(out dateInfo.zone);

            int size = Marshal.SizeOf<WBP_DATE_INFO>(dateInfo);
            byte[] lParamArray = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(dateInfo, ptr, false);
            Marshal.Copy(ptr, lParamArray, 0, size);
            Marshal.FreeHGlobal(ptr);

            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_DATE, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, lParamArray);
            if (result != ResultCode.OK)
                return result;

            AddLogCmt(string.Format($"The controller time was successfully updated."));

            return ResultCode.OK;
        }

        /// <summary>
        /// 実行中のタスクを中止する
        /// </summary>
        public ResultCode AbortAll(uint type)
        {
            ResultCode result;

            // The abort type is passed straight through in wParam.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_ABORT_ALL, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, type, 0);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// タスク実行数を取得する
        /// </summary>
        public ResultCode GetRunningTaskCount(out uint count)
        {
            count = 0;
            ResultCode result;
            // wParam 2 is sent with the request, and the reply's wParam is the running task count.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_ALLTASK_INFO4, (uint)WBMSG.WM_WB_RSP_ALLTASK_INFO4, 2, 0);
            if (result != ResultCode.OK)
                return result;

            count = resWBMsg.wParam;

            return ResultCode.OK;
        }

        /// <summary>
        /// タスクの実行中断＋待ち
        /// </summary>
        public ResultCode AbortAllTaskAndWait(UInt32 timeout)
        {
            // Pause between task-count queries, in milliseconds.
            const UInt32 TIMESPAN = 100; // 終了チェック送信間隔 mSec
            uint taskCnt = 0;

            var result = GetRunningTaskCount(out taskCnt);
            if (result != ResultCode.OK)
                return result;

            // When no task is running, the method returns OK without sending an abort.
            if (taskCnt > 0)
            {
                // Sends the abort with type 2, then polls until the count reaches 0 or the timeout
                // passes.
                result = AbortAll(2);
                if (result != ResultCode.OK)
                    return result;

                int sTime = Environment.TickCount;

                for (;;)
                {
                    result = GetRunningTaskCount(out taskCnt);
                    if (result != ResultCode.OK)
                        return result;

                    if (taskCnt == 0)
                        break;

                    // Each poll is a full round trip plus a 100 ms pause, so the real wait can
                    // exceed the timeout by up to one round trip. With timeout 1000 and fast
                    // replies, about ten polls run before E_ReceiveTimeout.
                    if (Environment.TickCount - sTime > timeout)
                    {
                        AddLogErr("AbortAllTaskAndWait : Receive Timeout");
                        return ResultCode.E_ReceiveTimeout;
                    }

                    Thread.Sleep((int)TIMESPAN);
                }
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// ファイル送信開始リクエスト
        /// </summary>
        public ResultCode StartFileImport()
        {
            ResultCode result;
            // File import and export send the same transport request and differ only in the second
            // packed value, 1 here and 2 in StartFileExport.
            uint wParam = CommonFunc.MakeUInt32(1, 1);
            uint lParam = 0;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_FILE_TRANSPORT, (uint)WBMSG.WM_WB_RSP_FILE_TRANSPORT, wParam, lParam);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// ファイル受信開始リクエスト
        /// </summary>
        public ResultCode StartFileExport()
        {
            ResultCode result;
            uint wParam = CommonFunc.MakeUInt32(1, 2);
            uint lParam = 0;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_FILE_TRANSPORT, (uint)WBMSG.WM_WB_RSP_FILE_TRANSPORT, wParam, lParam);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// ファイル送受信正常完了リクエスト、または異常終了リクエスト
        /// </summary>
        public ResultCode CompleteFileTransport()
        {
            ResultCode result;
            // The packed value 5 is sent with lParam 0.
            uint wParam = CommonFunc.MakeUInt32(5, 0);
            
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_FILE_TRANSPORT, (uint)WBMSG.WM_WB_RSP_FILE_TRANSPORT, wParam, 0);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// ファイル送受信異常終了リクエスト
        /// </summary>
        public ResultCode AbortFileTransportt()
        {
            ResultCode result;
            // The packed value 5 is sent with lParam 0.
            uint wParam = CommonFunc.MakeUInt32(5, 0);
            uint lParam = 0;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_FILE_TRANSPORT, (uint)WBMSG.WM_WB_RSP_FILE_TRANSPORT, wParam, lParam);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// ファイルを送信する
        /// </summary>
        public ResultCode SendFile(in string path, in string dstFolder)
        {
            AddLogCmt("SendFile : " + path);
            ResultCode result;

            // The destination is the folder, a slash, and the local file name, for example "dir"
            // and "C:\a\b.txt" give "dir/b.txt".
            string dstpath = dstFolder + "/" + System.IO.Path.GetFileName(path);
            WBP_FILE_INFO info;
            // The file info for the start request is built from the local file and the destination
            // path.
            result = CommonFunc.CreateFileInfo(path, dstpath, out info);
            if (result != ResultCode.OK)
                return result;

            result = StartPutFile(info);
            if (result != ResultCode.OK)
                return result;

            // If sending the data fails, an end request with the error flag is still sent so the
            // controller leaves the transfer state; its result is ignored and the data error is
            // returned.
            result = SendFileData(path);
            if (result != ResultCode.OK)
            {
                EndPutFile(true);
                return result;
            }

            result = EndPutFile();
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        private ResultCode StartPutFile(in WBP_FILE_INFO info)
        {
            ResultCode result;

            // The file info struct is marshalled into a byte payload through an unmanaged buffer.
            int size = Marshal.SizeOf<WBP_FILE_INFO>(info);
            byte[] lParamArray = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(info, ptr, false);
            Marshal.Copy(ptr, lParamArray, 0, size);
            Marshal.FreeHGlobal(ptr);

            result = SendRecvWBMsg((uint)WBMSG.WM_WB_PUT_FILE_START, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, lParamArray);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        private ResultCode EndPutFile(bool error = false)
        {
            ResultCode result;

            // wParam 1 marks the transfer as failed and 0 as completed.
            uint wParam = error ? 1u : 0u;
            uint lParam = 0;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_PUT_FILE_END, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, wParam, lParam);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        private ResultCode SendFileData(in string path)
        {
            try
            {
                // 分割送信
                {
                    // Each chunk is sized so that the chunk plus one message header fits in 65536
                    // bytes. With chunk size S, a file of 2S + 10 bytes is sent as chunks S, S and
                    // 10 with sequence numbers 1, 2 and 3.
                    int SIZE = 65536 - Marshal.SizeOf(typeof(WBMsg));
                    using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        int fileSize = (int)fs.Length;
                        UInt16 seqNo = 1;

                        int rem = fileSize;
                        while (rem > 0)
                        {
                            int read_size = Math.Min(SIZE, rem);
                            byte[] data = new byte[read_size];
                            // Read may return fewer bytes than asked for; rem is reduced by the
                            // real count, and the buffer is shrunk so that only the bytes read are
                            // sent.
                            read_size = fs.Read(data, 0, read_size);

                            rem -= read_size;
                            if (read_size != data.Length)
                                Array.Resize(ref data, read_size);

                            ResultCode result = PutFileData(seqNo, read_size, data);
                            if (result != ResultCode.OK)
                                return result;

                            // seqNo is a UInt16, so after 65535 chunks it wraps to 0 in unchecked
                            // arithmetic.
                            seqNo++;
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException e)
            {
                AddLogErr("SendFileData : File Open Error : " + path);
                AddLogErr(e.Message);
                return ResultCode.E_FileOpen;
            }
            catch
            {
                AddLogErr("SendFileData : File Read Error : " + path);
                return ResultCode.E_FileRead;
            }


            return ResultCode.OK;
        }

        private ResultCode PutFileData(UInt16 seqNo, int size, in byte[] data)
        {
            ResultCode result;

            // The chunk size and sequence number are packed into wParam.
            uint wParam = CommonFunc.MakeUInt32((UInt16)size, seqNo);

            result = SendRecvWBMsg((uint)WBMSG.WM_WB_PUT_FILEDATA, (uint)WBMSG.WM_WB_RSP_PUT_FILEDATA, wParam, data);
            if (result != ResultCode.OK)
                return result;

            // The reply carries the sequence number in the upper 16 bits of wParam and the
            // accepted size in the lower 16 bits; both must match what was sent.
            UInt16 resSeqNo = (UInt16)(resWBMsg.wParam >> 16);
            UInt16 resSize = (UInt16)(resWBMsg.wParam >> 0);
            if (resSeqNo != seqNo)
            {
                AddLogErr("PutFileData : Sequence number mismatch!");
                return ResultCode.E_InvalidResData;
            }

            if (resSize != size)
            {
                AddLogErr("PutFileData : Data size mismatch!");
                return ResultCode.E_InvalidResData;
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// ファイルを取得する
        /// </summary>
        public ResultCode RecvFile(in string src, in string dst)
        {
            AddLogCmt("RecvFile src : " + src);
            AddLogCmt("RecvFile dst : " + dst);
            ResultCode result;

            WBP_FILE_INFO info;
            // The start reply supplies the file size and the timestamps used below.
            result = StartGetFile(src, out info);
            if (result != ResultCode.OK)
                return result;

            // The size is cast to int before the chunked download.
            result = RecvFileData(dst, (int)info.info.dwFileSize);
            if (result != ResultCode.OK)
            {
                // On a data failure the transfer is still ended, but the end result is ignored and
                // the data error is returned.
                EndGetFile();
                return result;
            }

            result = EndGetFile();
            if (result != ResultCode.OK)
                return result;

            // Timestamps are applied only after a fully successful transfer, converted from the
            // controller's time format.
            System.IO.File.SetCreationTime(dst, CommonFunc.FromSpelTime(info.info.tCreation));
            System.IO.File.SetLastWriteTime(dst, CommonFunc.FromSpelTime(info.info.tLastWrite));
            System.IO.File.SetLastAccessTime(dst, CommonFunc.FromSpelTime(info.info.tLastAccess));

            return ResultCode.OK;
        }

        private ResultCode StartGetFile(in string file, out WBP_FILE_INFO fileInfo)
        {
            fileInfo = new WBP_FILE_INFO();
            ResultCode result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_FILE_START, (uint)WBMSG.WM_WB_RSP_GET_FILE_START, 0, file);
            if (result != ResultCode.OK)
                return result;

            int size = Marshal.SizeOf(typeof(WBP_FILE_INFO));
            // The start reply must carry exactly one WBP_FILE_INFO structure.
            if (reslParamArray.Length != size)
            {
                AddLogErr("StartGetFile : Invalid lParam Array!");
                return ResultCode.E_InvalidResData;
            }

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(reslParamArray, 0, ptr, size);
            fileInfo = (WBP_FILE_INFO)Marshal.PtrToStructure(ptr, typeof(WBP_FILE_INFO));
            Marshal.FreeHGlobal(ptr);


            return ResultCode.OK;
        }

        private ResultCode EndGetFile()
        {
            ResultCode result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_FILE_END, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, 0);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        private ResultCode RecvFileData(in string path, int fileSize)
        {
            try
            {
                // 分割受信
                {
                    // Same chunk size as SendFileData; each chunk is requested with its own
                    // sequence number, starting at 1.
                    int SIZE = 65536 - Marshal.SizeOf(typeof(WBMsg));

                    // FileMode.Create creates the file or truncates an existing one before any
                    // data arrives.
                    using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        UInt16 seqNo = 1;
                        int rem = fileSize;
                        while (rem > 0)
                        {
                            int read_size = Math.Min(SIZE, rem);

                            ResultCode result = GetFileData(seqNo, read_size, out byte[] data);
                            if (result != ResultCode.OK)
                                return result;

                            // Writes exactly read_size bytes; a reply payload shorter than that
                            // makes Write throw, and the general catch below turns it into
                            // E_FileRead.
                            fs.Write(data, 0, read_size);
                            rem -= read_size;

                            seqNo++;
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException e)
            {
                AddLogErr("RecvFileData : File Open Error : " + path);
                AddLogErr(e.Message);
                return ResultCode.E_FileOpen;
            }
            catch
            {
                AddLogErr("RecvFileData : File Write Error : " + path);
                return ResultCode.E_FileRead;
            }


            return ResultCode.OK;
        }

        private ResultCode GetFileData(UInt16 seqNo, int size, out byte[] data)
        {
            data = new byte[0];
            ResultCode result;

            uint wParam = CommonFunc.MakeUInt32((UInt16)size, seqNo);

            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_FILEDATA, (uint)WBMSG.WM_WB_RSP_FILEDATA, wParam, 0);
            if (result != ResultCode.OK)
                return result;

            // Only the sequence number in the upper 16 bits of the reply is checked; the chunk
            // length is not compared here.
            UInt16 resSeqNo = (UInt16)(resWBMsg.wParam >> 16);
            if (resSeqNo != seqNo)
            {
                AddLogErr("PutFileData : Sequence number mismatch!");
                return ResultCode.E_InvalidResData;
            }

            // The reply payload array itself is handed back, not a copy.
            data = reslParamArray;

            return ResultCode.OK;
        }

        /// <summary>
        /// インストールを実行する
        /// </summary>
        public ResultCode Install(in InstallType type)
        {
            ResultCode result;
            uint wParam = (uint)type;

            const string refDir = "/ramdisk/";
            // The current timeout is saved so that it can be restored whatever happens.
            int tmpRespTimeout = resTimeout;
            try
            {
                // Installation gets a 60000 ms reply timeout instead of the default 15000 ms.
                resTimeout = RESPONSE_TIMEOUT_INSTALL;
      
                result = SendRecvWBMsg((uint)WBMSG.WM_WB_INSTALL, (uint)WBMSG.WM_WB_RSP_INSTALL, wParam, refDir);
                if (result != ResultCode.OK)
                    return result;
            }
            finally
            {
                // Restored in finally, so the longer timeout never leaks into later requests, even
                // when an exception is thrown.
                resTimeout = tmpRespTimeout;
            }

            // A success reply still carries an install status in wParam; any nonzero value is
            // reported as an install failure.
            if (resWBMsg.wParam != 0)
                return ResultCode.E_InstallExec;

            return ResultCode.OK;
        }

        /// <summary>
        /// MTRプロジェクトファイルをコントローラに反映する
        /// </summary>
        public ResultCode MtSetup(in string mtrFileName)
        {
            ResultCode result;

            // The file name is sent as a string payload, and the method waits for a success reply.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SET_MT_ROBOT, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, mtrFileName);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// 後始末処理を実行する
        /// </summary>
        public ResultCode Cleanup(bool clearMTR)
        {
            ResultCode result;

            // wParam 1 asks for clearMTR and 0 does not.
            uint wParam = clearMTR ? 1u : 0u;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_CLEANUP, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, wParam, 0);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// 保存先ファイル名を指定してメカニズムモデルファイルの保存
        /// </summary>
        public ResultCode SaveMPD(int mnp, in string filename)
        {
            ResultCode result;

            // The mnp value is passed in wParam and the file name as the payload.
            uint wParam = (uint)mnp;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SAVE_MPD, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, wParam, filename);
            if (result != ResultCode.OK)
                return result;


            return ResultCode.OK;
        }

        /// <summary>
        /// メカニズムの数を取得する
        /// </summary>
        public ResultCode GetMnpNum(out int num)
        {
            num = 0;
            ResultCode result;
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_GET_MNPNUM, (uint)WBMSG.WM_WB_RSP_MNPNUM, 0, 0);
            if (result != ResultCode.OK)
                return result;

            // The count is returned in the reply's wParam.
            num = (int)resWBMsg.wParam;

            return ResultCode.OK;
        }

        /// <summary>
        /// プロジェクト情報を初期化する
        /// </summary>
        public ResultCode ClearProject()
        {
            ResultCode result;

            result = SendRecvWBMsg((uint)WBMSG.WM_WB_CLEAR_PROJ2, (uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS, 0, 0);
            if (result != ResultCode.OK)
                return result;

            return ResultCode.OK;
        }

        /// <summary>
        /// バックアップ開始
        /// </summary>
        public ResultCode BackupStart(out string folder, out string[] files)
        {
            folder = "";
            files = new string[0];

            ResultCode result;
            uint wParam = 1;
            // wParam 1 starts the backup; BackupEnd sends 2 with the same message.
            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SAVE_CURRENT_STATUS, (uint)WBMSG.WM_WB_RSP_SAVE_CURRENT_STATUS, wParam, 0);
            if (result != ResultCode.OK)
                return result;

            // The payload is a list of strings: the first is the folder and the rest are file
            // names. An empty payload gives an empty folder and no files.
            if (reslParamArray.Length != 0)
            {
                string[] strings = CommonFunc.lParamArrayToStringArray(reslParamArray);
                if (strings.Length != 0)
                {
                    folder = strings[0];
                    if (strings.Length > 1)
                    {
                        int num = strings.Length - 1;
                        files = new string[num];
                        Array.Copy(strings, 1, files, 0, num);
                    }
                }
            }

            AddLogCmt("Backup Filder : " + folder);
            foreach (string file in files)
                AddLogCmt("Backup File : " + file);


            return ResultCode.OK;
        }

        /// <summary>
        /// バックアップ終了
        /// </summary>
        public ResultCode BackupEnd()
        {
            ResultCode result;
            // wParam 2 ends the backup that BackupStart began.
            uint wParam = 2;

            result = SendRecvWBMsg((uint)WBMSG.WM_WB_SAVE_CURRENT_STATUS, (uint)WBMSG.WM_WB_RSP_SAVE_CURRENT_STATUS, wParam, 0);
            if (result != ResultCode.OK)
                return result;


            return ResultCode.OK;
        }

        #endregion

        #region ログ

        /// <summary>
        /// Comment lines start with this prefix; error lines get both prefixes, giving "##
        /// &lt;ERR&gt; " followed by the text.
        /// </summary>
        public static readonly string LOG_HEADER_CMT = "## ";
        public static readonly string LOG_HEADER_ERR = "<ERR> ";

        private void AddLogMsg(bool send, in WBMsg msg, in byte[] lParamArray)
        {
            // Only polling messages are hidden; other messages in either direction are always
            // logged.
            if(HidePollingLog == true)
            {
                if (msg.msgNum == (uint)WBMSG.WB_WB_PC_POLLING70)
                    return;
            }

            string io = send == true ? "->": "<-";
            string str;
            // When no payload size is given, the first four bytes of the lParam array are read as
            // the numeric lParam and shown in hex and decimal.
            if (msg.sizeLP == 0)
            {
                uint lp = BitConverter.ToUInt32(lParamArray, 0);
                str = string.Format(
                    "{0} {1}, WP:{2:X8}({2}), LP:{3:X8}({3})"
                    , io
                    , CommonFunc.GetWBMsgName(msg.msgNum)
                    , msg.wParam
                    , lp);
                AddLog(str);

                // For a failure reply, the wParam is shown as the error code and the lParam is
                // shown by message name, on an extra indented line without a timestamp.
                if (msg.msgNum == (uint)WBMSG.WM_WB_RSP_REQUEST_FAILED)
                {
                    str = string.Format("Err {0} : {1}({2})"
                        , msg.wParam
                        , CommonFunc.GetWBMsgName(lp)
                        , lp);
                    AddLog("   " + str, false, true);
                }
            }
            else
            {
                str = string.Format(
                    "{0} {1}, WP:{2:X8}({2}), sizeLP:{3} byte"
                    , io
                    , CommonFunc.GetWBMsgName(msg.msgNum)
                    , msg.wParam, msg.sizeLP);
                AddLog(str);

                // Payloads of file data messages are not dumped, so large transfers do not flood
                // the log; all other payloads get a hex dump.
                if (msg.msgNum != (uint)WBMSG.WM_WB_PUT_FILEDATA && msg.msgNum != (uint)WBMSG.WM_WB_RSP_FILEDATA)
                {
                    string[] strBinAry = MakeBinalyStr(lParamArray);
                    foreach (string s in strBinAry)
                        AddLog("   " + s, false, true);
                }
            }
        }

        private void AddLogCmt(string str, bool force = false)
        {
            AddLog(LOG_HEADER_CMT + str, force);
        }

        private void AddLogErr(string str)
        {
            AddLogCmt(LOG_HEADER_ERR + str, true);
        }

        private string[] MakeBinalyStr(in byte[] bin)
        {
            List<string> strList = new List<string>();
            string strHex = "";
            string strChar = "";

            // Writes 16 bytes per line in four groups of four, separated by '-', with single
            // spaces inside a group. A full line is 32 hex digits plus 15 separators, which is 47
            // characters, and the printable text follows after " : ".
            for (int i=0; i<bin.Length; i++)
            {
                strHex += string.Format("{0:X2}", bin[i]);
                strChar += GetChar(bin[i]);

                int r = i % 16;
                // After the 16th byte of a line no separator is added; the line is emitted and
                // both buffers start again.
                if (r == 15)
                {
                    strList.Add(strHex.PadRight(47) + " : " + strChar);
                    strHex = "";
                    strChar = "";
                }
                else if (r % 4 == 3)
                    strHex += "-";
                else
                    strHex += " ";
                
            }

            // A partial last line keeps its trailing separator and is padded to 47 characters, for
            // example bytes 41 42 give "41 42 " padded, then " : AB".
            if (strHex.Length != 0)
                strList.Add(strHex.PadRight(47) + " : " + strChar);

            return strList.ToArray();
        }

        private char GetChar(byte c)
        {
            // Only printable ASCII from 0x20 to 0x7E is shown as itself; every other byte appears
            // as '.'.
            if (c >= 0x20 && c <= 0x7E)
                return (char)c;
            return '.';
        }

        #endregion

        #endregion
    }
}
