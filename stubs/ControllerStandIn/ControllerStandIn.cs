// Stand-in for the controller device: not the real firmware. It answers the wizard's and the
// library's requests over the WBMsg framing of ControllerAccess, from state set on its command line,
// so that CtrlSetup can be run and tested on this machine. It holds no upgrade licence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CtrlSetupLib;

namespace ControllerStandIn
{
    public class StandIn
    {
        #region 状態

        public string Version = "1.0.0.0";
        public string Name = "RC1";
        public string Serial = "SN0001";
        public byte[] Mac = { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 };
        public IPAddress Ip = IPAddress.Parse("192.168.0.1");
        public IPAddress Mask = IPAddress.Parse("255.255.255.0");
        public uint Mib = 1;
        public uint Db = 2;
        public byte[] HardwareType = { 1, 0, 0, 0 };
        public uint Tasks = 0;
        public bool PassEnabled = false;
        /// <summary>Set by a test: SET_PW_ENABLE is acknowledged but the setting stays as it is.</summary>
        public bool PassEnabledKept = false;
        public string Password = "";
        public int MnpNum = 1;
        public int Port = ControllerAddress.PortVirtual;
        public string Folder;

        /// <summary>Requests that change nothing but are acknowledged (MtSetup, Cleanup, SaveMPD, ClearProject, ...).</summary>
        public List<string> Records = new List<string>();
        public int Restarts = 0;

        // 再起動で反映する設定
        private string newName, newSerial;
        private byte[] newMac, newHardwareType;

        private List<string> received = new List<string>();
        private TcpListener listener;
        private Socket client;
        private bool authenticated;
        private byte passCode = 0x5A;
        private FileStream putFile, getFile;
        private WBP_FILE_INFO putInfo;

        #endregion

        public StandIn(string[] args)
        {
            Folder = Path.Combine(Path.GetTempPath(), "ControllerStandIn_" + Guid.NewGuid().ToString("N"));
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--port": Port = int.Parse(v); break;
                    case "--version": Version = v; break;
                    case "--name": Name = v; break;
                    case "--serial": Serial = v; break;
                    case "--mac": Mac = CommonFunc.MacAddressFromString(v).GetAddressBytes(); break;
                    case "--ip": Ip = IPAddress.Parse(v); break;
                    case "--mask": Mask = IPAddress.Parse(v); break;
                    case "--mib": Mib = uint.Parse(v); break;
                    case "--db": Db = uint.Parse(v); break;
                    case "--hwtype": HardwareType = v.Split(',').Select(byte.Parse).ToArray(); break;
                    case "--tasks": Tasks = uint.Parse(v); break;
                    case "--passena": PassEnabled = v == "1"; break;
                    case "--password": Password = v; break;
                    case "--mnp": MnpNum = int.Parse(v); break;
                    case "--folder": Folder = v; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            Directory.CreateDirectory(Folder);
        }

        public static void Main(string[] args)
        {
            var standIn = new StandIn(args);
            standIn.Start();
            Console.WriteLine("Controller stand-in on 127.0.0.1:{0}, folder {1}", standIn.Port, standIn.Folder);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>127.0.0.1 で待ち受けを始める（一度に1クライアント）</summary>
        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            client?.Close();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                try
                {
                    client = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Serve();
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                }
                client.Close();
                putFile?.Dispose();
                getFile?.Dispose();
                putFile = getFile = null;
            }
        }

        #region 送受信

        private void Send(uint msgNum, uint wParam = 0, byte[] lParam = null)
        {
            byte[] lp = lParam ?? new byte[4];
            if (lp.Length < 4)
                Array.Resize(ref lp, 4);
            var msg = new WBMsg() { msgNum = msgNum, wParam = wParam, sizeLP = (lParam == null) ? 0u : (uint)lp.Length };
            byte[] frame = ToBytes(msg);
            Array.Resize(ref frame, frame.Length + lp.Length);
            Array.Copy(lp, 0, frame, frame.Length - lp.Length, lp.Length);
            client.Send(frame);
        }

        private void SendString(uint msgNum, string str, uint wParam = 0)
        {
            Send(msgNum, wParam, Encoding.ASCII.GetBytes(str + "\0"));
        }

        private void Ack() => Send((uint)WBMSG.WM_WB_RSP_REQUEST_SUCCESS);

        private void Fail(uint msgNum) => Send((uint)WBMSG.WM_WB_RSP_REQUEST_FAILED, 1, BitConverter.GetBytes(msgNum));

        private static byte[] ReadExactly(NetworkStream stream, int size)
        {
            byte[] buf = new byte[size];
            for (int n = 0; n < size;)
            {
                int r = stream.Read(buf, n, size - n);
                if (r == 0)
                    throw new IOException("closed");
                n += r;
            }
            return buf;
        }

        public static byte[] ToBytes<T>(T value)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] data = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(value, ptr, false);
            Marshal.Copy(ptr, data, 0, size);
            Marshal.FreeHGlobal(ptr);
            return data;
        }

        public static T FromBytes<T>(byte[] data)
        {
            IntPtr ptr = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, ptr, data.Length);
            T value = (T)Marshal.PtrToStructure(ptr, typeof(T));
            Marshal.FreeHGlobal(ptr);
            return value;
        }

        #endregion

        private void Serve()
        {
            var stream = new NetworkStream(client);
            authenticated = !(PassEnabled && Password != "");
            received.Clear();

            // パスワード認証が有効でパスワードがあるときはコード付きの 50 を先に送る
            if (!authenticated)
                Send((uint)WBMSG.WM_WB_PWD_AUTHENTICATION, (uint)passCode << 16);
            Send((uint)WBMSG.WM_WB_PC_HANDSHAKE70, 2);

            int headSize = Marshal.SizeOf(typeof(WBMsg));
            while (true)
            {
                WBMsg msg = FromBytes<WBMsg>(ReadExactly(stream, headSize));
                byte[] lp = ReadExactly(stream, (int)Math.Max(msg.sizeLP, 4u));
                if (!Handle(msg, lp))
                    return;
            }
        }

        /// <summary>要求に応答する。false で接続を切る。</summary>
        private bool Handle(WBMsg msg, byte[] lp)
        {
            uint wp = msg.wParam;
            ushort lo = (ushort)wp, hi = (ushort)(wp >> 16);
            string str = CommonFunc.lParamArrayToString(lp);

            switch (msg.msgNum)
            {
                case (uint)WBMSG.WM_WB_PC_HANDSHAKE70:
                case (uint)WBMSG.WB_WB_PC_POLLING70:
                    return true;
                case (uint)WBMSG.WM_WB_PWD_AUTHENTICATION:
                    byte[] pw = lp.Take(hi).Select(b => (byte)(b ^ passCode)).ToArray();
                    authenticated = Encoding.ASCII.GetString(pw) == Password;
                    Console.WriteLine(authenticated ? "password accepted" : "password refused");
                    return true;
            }

            if (!authenticated)
            {
                Fail(msg.msgNum);
                return true;
            }

            switch (msg.msgNum)
            {
                case (uint)WBMSG.WM_WB_SET_PC_CONSOLE_TYPE:   // コンソール種別
                    if (wp == CommonFunc.MakeUInt32(4, 3))
                    {
                        Send((uint)WBMSG.WM_WB_NTF_CONTROLLER_STATUS);
                    }
                    else if (lo != 0)
                        Ack();
                    break;
                case (uint)WBMSG.WM_WB_SET_OPERATION_MODE:   // プログラムモード
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_SET_DATE:   // 時刻
                    Records.Add("SetDate");
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_GET_ALLTASK_INFO4:   // 実行中タスク数
                    Send((uint)WBMSG.WM_WB_RSP_ALLTASK_INFO4, Tasks);
                    break;
                case (uint)WBMSG.WM_WB_ABORT_ALL:   // アボート
                    Tasks = 0;
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_GET_CONTROLLER_TYPE:
                    Send((uint)WBMSG.WM_WB_RSP_CONTROLLER_TYPE, 0, ToBytes(new HWINFO() { MibID = Mib, DbID = Db }));
                    break;
                case (uint)WBMSG.WM_WB_GET_HARDWARE_TYPE:
                    Send((uint)WBMSG.WM_WB_RSP_HARDWARE_TYPE, 0, HardwareType);
                    break;
                case (uint)WBMSG.WM_WB_SET_HARDWARE_TYPE:
                    newHardwareType = lp;
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_GET_CONTROLLER_VER:
                    SendString(113, Version);
                    break;
                case (uint)WBMSG.WM_WB_GET_CONTROLLER_NAME:
                    SendString(116, Name);
                    break;
                case (uint)WBMSG.WM_WB_SET_CONTROLLER_NAME:
                    newName = str;
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_GET_SERIALNO:
                    SendString(121, Serial);
                    break;
                case (uint)WBMSG.WM_WB_SET_SERIALNO:
                    newSerial = str;
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_GET_MACADDRESS2:
                    Send((uint)WBMSG.WM_WB_RSP_MACADDRESS2, (uint)((Mac[0] << 24) + (Mac[1] << 16) + (Mac[2] << 8) + Mac[3]), BitConverter.GetBytes((uint)((Mac[4] << 24) + (Mac[5] << 16))));
                    break;
                case (uint)WBMSG.WM_WB_SET_MACADDRESS:
                    uint l = BitConverter.ToUInt32(lp, 0);
                    newMac = new byte[] { (byte)(wp >> 24), (byte)(wp >> 16), (byte)(wp >> 8), (byte)wp, (byte)(l >> 24), (byte)(l >> 16) };
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_GET_IPADDRESS:
                    Send((uint)WBMSG.WM_WB_RSP_IPADDRESS, 0, ToBytes(new WBP_ADDR_INFO()
                    {
                        dwAddress = BitConverter.ToUInt32(Ip.GetAddressBytes(), 0),
                        dwMask = BitConverter.ToUInt32(Mask.GetAddressBytes(), 0)
                    }));
                    break;
                case (uint)WBMSG.WM_WB_GET_UPGRADE_LICENSEKEY:  // アップグレードライセンス：持っていない
                    Fail(7060);
                    break;
                case (uint)WBMSG.WM_WB_EXEC_IP_COMMAND3:
                    IpCommand(str);
                    break;
                case (uint)WBMSG.WM_WB_GET_PASSWORD:
                    SendString(132, Password);
                    break;
                case (uint)WBMSG.WM_WB_GET_PASSWORD_EXIST:
                    Send((uint)WBMSG.WM_WB_RSP_PASSWORD_EXIST, Password != "" ? 1u : 0u);
                    break;
                case (uint)WBMSG.WM_WB_RESET_CONTROLLER:   // リセット：設定を反映して切断する
                    Ack();
                    Restart();
                    return false;
                case (uint)WBMSG.WM_WB_FILE_TRANSPORT:   // ファイル転送の開始・終了
                    Send((uint)WBMSG.WM_WB_RSP_FILE_TRANSPORT);
                    break;
                case (uint)WBMSG.WM_WB_PUT_FILE_START:
                    PutFileStart(FromBytes<WBP_FILE_INFO>(lp));
                    break;
                case (uint)WBMSG.WM_WB_PUT_FILEDATA:
                    putFile?.Write(lp, 0, lo);
                    Send((uint)WBMSG.WM_WB_RSP_PUT_FILEDATA, wp);
                    break;
                case (uint)WBMSG.WM_WB_PUT_FILE_END:
                    PutFileEnd(wp != 0);
                    break;
                case (uint)WBMSG.WM_WB_INSTALL:
                    Install();
                    break;
                case (uint)WBMSG.WM_WB_GET_FILE_START:
                    GetFileStart(str);
                    break;
                case (uint)WBMSG.WM_WB_GET_FILEDATA:
                    byte[] data = new byte[lo];
                    int n = getFile.Read(data, 0, lo);
                    Array.Resize(ref data, n);
                    Send((uint)WBMSG.WM_WB_RSP_FILEDATA, wp, data);
                    break;
                case (uint)WBMSG.WM_WB_GET_FILE_END:
                    getFile?.Dispose();
                    getFile = null;
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_SAVE_CURRENT_STATUS:   // バックアップ：フォルダとファイル名
                    if (wp == 1)
                    {
                        var names = new[] { Folder }.Concat(Directory.GetFiles(Folder, "*", SearchOption.AllDirectories)
                            .Select(f => f.Substring(Folder.Length).Replace('\\', '/')));
                        SendString(126, string.Join("\0", names));
                    }
                    else
                        Send((uint)WBMSG.WM_WB_RSP_SAVE_CURRENT_STATUS);
                    break;
                case (uint)WBMSG.WM_WB_SET_MT_ROBOT:
                case (uint)WBMSG.WM_WB_CLEANUP:
                case (uint)WBMSG.WM_WB_SAVE_MPD:
                case (uint)WBMSG.WM_WB_CLEAR_PROJ2:
                    Records.Add(string.Format("{0} {1} {2}", msg.msgNum, wp, str).Trim());
                    Ack();
                    break;
                case (uint)WBMSG.WM_WB_GET_MNPNUM:
                    Send((uint)WBMSG.WM_WB_RSP_MNPNUM, (uint)MnpNum);
                    break;
                default:
                    Fail(msg.msgNum);
                    break;
            }
            return true;
        }

        private string LocalPath(string path)
        {
            return Path.Combine(Folder, path.Replace('\\', '/').TrimStart('/'));
        }

        private void PutFileStart(WBP_FILE_INFO info)
        {
            putInfo = info;
            string path = LocalPath(info.cPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            putFile = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            Ack();
        }

        private void PutFileEnd(bool error)
        {
            FileStream fs = putFile;
            putFile = null;
            if (fs == null)
            {
                Fail(23);
                return;
            }
            ushort sum;
            CommonFunc.CulcCheckSum(in fs, out sum);
            bool ok = !error && fs.Length == putInfo.info.dwFileSize && sum == putInfo.info.wCheckSum;
            fs.Dispose();
            if (!ok)
            {
                Console.WriteLine("file refused: " + putInfo.cPath);
                File.Delete(fs.Name);
                Fail(23);
                return;
            }
            received.Add(putInfo.cPath);
            Ack();
        }

        private void Install()
        {
            string version = received.FirstOrDefault(p => Path.GetFileName(p.Replace('\\', '/')) == "version");
            if (version != null)
            {
                string text = File.ReadAllText(LocalPath(version)).Trim();
                if (CommonFunc.VerifyVersionFormat(text))
                    Version = text;
            }
            Records.Add("Install " + received.Count);
            Send((uint)WBMSG.WM_WB_RSP_INSTALL, received.Count == 0 ? 1u : 0u);
        }

        private void GetFileStart(string path)
        {
            string local = LocalPath(path);
            WBP_FILE_INFO info;
            if (CommonFunc.CreateFileInfo(local, path, out info) != ResultCode.OK)
            {
                Fail(24);
                return;
            }
            getFile = new FileStream(local, FileMode.Open, FileAccess.Read);
            Send((uint)WBMSG.WM_WB_RSP_GET_FILE_START, 0, ToBytes(info));
        }

        private void IpCommand(string cmd)
        {
            string[] items = cmd.Split(' ');
            var prints = new List<string>();
            int err = 0;
            if (cmd == IP_CMD.GET_PW_ENABLE)
                prints.Add(PassEnabled ? "1" : "0");
            else if (items[0] == IP_CMD.SET_PW_ENABLE && items.Length == 2 && (items[1] == "0" || items[1] == "1"))
                PassEnabled = PassEnabledKept ? PassEnabled : items[1] == "1";
            else if (cmd == IP_CMD.SYS_CONFIG)
            {
                prints.Add("Controller Name : " + Name);
                prints.Add("Serial No. : " + Serial);
                prints.Add("Version : " + Version);
                prints.Add("IP Address : " + Ip);
                prints.Add("Mechanisms : " + MnpNum);
            }
            else if (cmd == IP_CMD.CLR_HOUR_ALL)
            {
                Records.Add("ClrHour");
                prints.Add("Operating hours cleared.");
            }
            else
                err = 2;

            foreach (string p in prints)
                SendString(755, p);
            Send((uint)WBMSG.WM_WB_NTF_IP_COMMAND_END, 0, ToBytes(new ERRHIST() { errcode = err }));
        }

        private void Restart()
        {
            Name = newName ?? Name;
            Serial = newSerial ?? Serial;
            Mac = newMac ?? Mac;
            HardwareType = newHardwareType ?? HardwareType;
            newName = newSerial = null;
            newMac = newHardwareType = null;
            Restarts++;
            Console.WriteLine("restart");
        }
    }
}
