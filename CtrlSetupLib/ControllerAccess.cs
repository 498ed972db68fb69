/*
 * Wraps one TCP connection to a controller. Connect opens the socket with a timeout and starts a
 * chain of asynchronous receives. Each received chunk is appended to a WBMsgQueue, and every
 * complete WBMsg it yields goes to onReceive. SendWBMsg builds a header with a rising sequence
 * number, pads the lParam payload to WBConst.lParamSize, sends header and payload together, then
 * calls onSend. Disconnect closes and drops the socket and clears the queue; a peer close or a
 * network error calls onDiscoccect. The receive callback runs on a pool thread and shares _socket,
 * _recvBuff and _RecvQueue with the caller's thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace CtrlSetupLib
{
    /// <summary>
    /// コントローラアクセスクラス
    /// </summary>
    public class ControllerAccess : IDisposable
    {
        /// <summary>
        /// 非同期受信用のバッファ
        /// </summary>
        private byte[] _recvBuff = new byte[4096];
        /// <summary>
        /// 受信データキュー
        /// </summary>
        private WBMsgQueue _RecvQueue = new WBMsgQueue();
        /// <summary>
        /// 受信データの最小サイズ
        /// </summary>
        private int _RecvDataMin = Marshal.SizeOf(typeof(WBMsg)) + Marshal.SizeOf(typeof(UInt32));
        /// <summary>
        /// ソケット
        /// </summary>
        private Socket _socket = null;
        /// <summary>
        /// WBMSGのシーケンス番号
        /// </summary>
        private UInt16 _SeqNo = 0;

        #region "独自定義"

        /// <summary>
        /// WBMSGを送信したときに呼ばれるコールバック
        /// </summary>
        public delegate void OnSendDelegate(in WBMsg msg, in byte[] lParamArray);
        /// <summary>
        /// WBMSGを受信したときに呼ばれるコールバック
        /// </summary>
        public delegate void OnReceiveDelegate(in WBMsg msg, in byte[] lParamArray);
        /// <summary>
        /// コントローラから切断されたときに呼ばれるコールバック
        /// </summary>
        public delegate void OnDiscoccectDelegate();

        /// <summary>
        /// WBMSGを送信したときに呼ばれるコールバック
        /// </summary>
        public OnSendDelegate onSend;
        /// <summary>
        /// WBMSGを受信したときに呼ばれるコールバック
        /// </summary>
        public OnReceiveDelegate onReceive;
        /// <summary>
        /// コントローラから切断されたときに呼ばれるコールバック
        /// </summary>
        public OnDiscoccectDelegate onDiscoccect;

        #endregion

        /// <summary>
        /// Disposing simply disconnects, so a disposed instance can still be connected again.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// コントローラに接続する
        /// </summary>
        /// <param name="addr">IPアドレス</param>
        /// <param name="port">ポート番号</param>
        /// <param name="timeout">接続のタイムアウト時間</param>
        /// <returns></returns>
        public bool Connect(IPAddress addr, int port, int timeout)
        {
            // Connecting again first tears down the old socket and clears any partial data from
            // it.
            if(_socket != null)
            {
                Disconnect();
            }

            _socket = new Socket(addr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                Task job = _socket.ConnectAsync(addr, port);
                // Wait takes milliseconds; on timeout, closing the socket abandons the pending
                // connect, and a refused connection makes Wait throw, which the catch below
                // handles.
                if (!job.Wait(timeout))
                {
                    Disconnect();
                    return false;
                }

                // 非同期受信
                _socket.BeginReceive(_recvBuff, 0, _recvBuff.Length,
                            SocketFlags.None, new AsyncCallback(Receive_Callback), _socket);

            }
            catch(Exception)
            {
                Disconnect();
                return false;
            }
            return true;
        }
        /// <summary>
        /// コントローラから切断する
        /// </summary>
        public void Disconnect()
        {
            // Shutdown is only called on a connected socket; after Close the field is set to null
            // so any late receive callback sees a different socket and stops.
            if (_socket != null)
            {
                if(_socket.Connected)
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }
                _socket.Close();
                _socket = null;
            }
            // Clearing the queue keeps half a frame from an old connection from joining data from
            // the next one.
            _RecvQueue.Clear();
        }
        /// <summary>
        /// コントローラに接続済みかどうか
        /// </summary>
        public bool Connected
        {
            get
            {
                if (_socket == null)
                {
                    return false;
                }
                return _socket.Connected;
            }
        }

        //=========================================
        // イベントハンドラエミュレーション
        //=========================================
        /// <summary>
        /// WBMsg送信後に呼ばれるコールバックを発火する。
        /// </summary>
        /// <param name="msg">WBMsg</param>
        /// <param name="lParamArray">lParam（バイト配列）</param>
        private void OnSend(in WBMsg msg, in byte[] lParamArray)
        {
            // Handlers run at once on the thread that sent, before Send returns.
            if (onSend != null)
            {
                onSend(in msg, in lParamArray);
            }
        }
        /// <summary>
        /// WBMsg受信時に呼ばれるコールバックを発火する。
        /// </summary>
        /// <param name="msg">WBMsg</param>
        /// <param name="lParamArray">lParam（バイト配列）</param>
        private void OnReceive(in WBMsg msg, in byte[] lParamArray)
        {
            if (onReceive != null)
            {
                onReceive(in msg, in lParamArray);
            }
        }
        /// <summary>
        /// コントローラ切断通知に呼ばれるコールバックを発火する。
        /// </summary>
        private void OnDiscoccect()
        {
            if (onDiscoccect != null)
            {
                onDiscoccect();
            }
        }
        /// <summary>
        /// WBMSGを送信
        /// </summary>
        /// <param name="msgNum">メッセージ番号</param>
        /// <param name="wParam">wParam</param>
        /// <param name="lParam">lParam</param>
        /// <returns></returns>
        public bool SendWBMsg(UInt32 msgNum, UInt32 wParam = 0, UInt32 lParam = 0)
        {
            if (!Connected)
            {
                return false;
            }
            // _SeqNo is a ushort, so the sequence wraps from 65535 back to 0.
            WBMsg msg = new WBMsg()
            {
                cookie = 0,
                sequence = _SeqNo++,
                sizeLP = 0,
                msgNum = msgNum,
                wParam = wParam
            };
            // BitConverter writes the value in the machine's byte order.
            byte[] lp = BitConverter.GetBytes(lParam);
            return Send(in msg, in lp);
        }

        /// <summary>
        /// WBMSGを送信
        /// </summary>
        /// <param name="msgNum">メッセージ番号</param>
        /// <param name="wParam">wParam</param>
        /// <param name="lParamArray">lParamのバイト配列</param>
        /// <returns></returns>
        public bool SendWBMsg(UInt32 msgNum, UInt32 wParam, in byte[] lParamArray)
        {
            if (!Connected)
            {
                return false;
            }

            // lParamが規定サイズより小さいときは、規定サイズにするためにバイト配列のサイズを変更する。
            byte[] lp = lParamArray;
            // Array.Resize copies into a new zero-filled array, so the caller's array is never
            // changed; a payload that is already long enough is sent as it is.
            if(lp.Length < WBConst.lParamSize)
            {
                Array.Resize(ref lp, WBConst.lParamSize);
            }

            // WBMSGを送信
            WBMsg msg = new WBMsg()
            {
                cookie = 0,
                sequence = _SeqNo++,
                sizeLP = (UInt16)lp.Length,
                msgNum = msgNum,
                wParam = wParam
            };
            return Send(in msg, in lp);
        }
        /// <summary>
        /// WBMSGを送信
        /// </summary>
        /// <param name="msgNum">メッセージ番号</param>
        /// <param name="wParam">wParam</param>
        /// <param name="str">文字列</param>
        /// <returns></returns>
        public bool SendWBMsg(UInt32 msgNum, UInt32 wParam, in string str)
        {
            byte[] lp = Encoding.GetEncoding("Shift_JIS").GetBytes(str);
            // One extra zero byte ends the string with a NUL, so "AB" is sent as 41 42 00 and then
            // padded.
            Array.Resize(ref lp, lp.Length + 1);
            return SendWBMsg(msgNum, wParam, in lp);
        }

        /// <summary>
        /// コントローラにWBMSGを送信
        /// </summary>
        /// <param name="msg">WBMessage</param>
        /// <returns>true = 送信成功</returns>
        private bool Send(in WBMsg msg, in byte[] lParamArray)
        {
            if(!Connected)
            {
                return false;
            }
            //lParamArrayは規定サイズにパディング済みを期待する
            if (lParamArray.Length < WBConst.lParamSize)
            {
                return false;
            }
            int headLen = Marshal.SizeOf(msg);
            int dataLen = lParamArray.Length;
            byte[] sendBuff = new byte[headLen + dataLen];
            // The header is marshalled through unmanaged memory to get its byte layout, then
            // copied in front of the payload so both go out in one send.
            IntPtr pBuff = Marshal.AllocHGlobal(headLen + dataLen);
            Marshal.StructureToPtr(msg, pBuff, false);
            Marshal.Copy(pBuff, sendBuff, 0, headLen);
            Marshal.FreeHGlobal(pBuff);
            Array.Copy(lParamArray, 0, sendBuff, headLen, dataLen);
            try
            {
                _socket.Send(sendBuff);
                // onSend only runs after Socket.Send has returned without a SocketException.
                OnSend(in msg, in lParamArray);
            }
            catch(SocketException)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// （非同期受信）受信データが来たときに呼ばれるコールバック
        /// </summary>
        /// <param name="result"></param>
        private void Receive_Callback(IAsyncResult result)
        {
            // Runs on a pool thread; once Disconnect has run, the callback ends without re-arming.
            // A receive of an earlier connection ends here too, so it never acts on the current socket.
            Socket socket = (Socket)result.AsyncState;
            if ((_socket != socket) || (!socket.Connected))
            {
                return;
            }
            try
            {
                int n = socket.EndReceive(result);
                // A read of zero means the peer closed; the disconnect callback fires and
                // receiving stops.
                if(n > 0) 
                { 
                    // A chunk may hold part of a frame or several frames; the queue keeps the
                    // leftover bytes until the rest arrives.
                    _RecvQueue.PushTail(in _recvBuff, n);
                    // 受信キューから受信メッセージ（WBMsg）
                    WBMsg msg = new WBMsg();
                    byte[] lParamArray = new byte[0];
                    // Every complete message is passed on before the next receive is posted, so a
                    // slow handler holds up reading, and the single _recvBuff is reused only after
                    // it has been consumed.
                    while(_RecvQueue.PopWBMsg(ref msg, ref lParamArray))
                    {
                        OnReceive(in msg, in lParamArray);
                    }
                }
                else
                {
                    OnDiscoccect();
                    return;
                }

                // 継続して受信する
                socket.BeginReceive(_recvBuff, 0, _recvBuff.Length, SocketFlags.None,
                    new AsyncCallback(Receive_Callback), socket);
            }
            catch (ObjectDisposedException)
            {
                // 切断されたときは このエラーまたは、NullRefernceが発生するようだ。
            }
            catch (NullReferenceException)
            {
                // 切断されたときは このエラーまたは、ObjectDisposedが発生するようだ。
            }
            catch (SocketException ex)
            {
                // These errors count as a lost link and raise the disconnect callback without
                // re-arming the receive.
                switch (ex.SocketErrorCode)
                {
                    case SocketError.NetworkDown:
                    case SocketError.ConnectionAborted:
                    case SocketError.ConnectionReset:
                    case SocketError.Shutdown:
                    case SocketError.HostDown:
                        // ネットワークが切断されたとき
                        OnDiscoccect();
                        break;
                    case SocketError.Interrupted:
                        // Mono ends the pending receive this way when Disconnect closes the socket.
                        break;
                    default:
                        // Any other socket error is rethrown out of the callback on the pool
                        // thread.
                        throw;
                }
            }
        }
    }
}
