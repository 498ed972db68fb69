/*
 * Buffers received bytes in a FIFO and splits them into messages. Each message is a fixed-size
 * WBMsg header followed by a parameter block whose length is stored in the header. PopWBMsg
 * removes nothing until the whole message is buffered.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;



namespace CtrlSetupLib
{
    internal class WBMsgQueue
    {
        private Queue<byte> _RecvQueue = new Queue<byte>();
        public int Count => _RecvQueue.Count;
        private readonly int _WBMsgSize = Marshal.SizeOf(typeof(WBMsg));
        private readonly int _lParamSize = Marshal.SizeOf(typeof(uint));

        /// <summary>
        /// Appends the first count bytes of data; an empty array is ignored.
        /// </summary>
        public void PushTail(in byte[] data, int count)
        {
            if (data.Length == 0)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                _RecvQueue.Enqueue(data[i]);
            }
        }

        public bool PopWBMsg(ref WBMsg msg, ref byte[] lParam)
        {
            if (Count < _WBMsgSize)
            {
                return false;
            }

            // Peeks the four length bytes at positions 12 to 15 of the buffered header without
            // dequeuing them.
            byte[] len = new byte[_lParamSize];
            for (int i = 0; i < _lParamSize; i++)
            {
                len[i] = _RecvQueue.ElementAt(12 + i);

            }
            uint lParamSz = System.BitConverter.ToUInt32(len, 0);

            // Lengths under 4 are raised to 4, so a length of 0 still consumes a 4-byte block:
            // with header size H, the message needs H + 4 buffered bytes.
            if (lParamSz < _lParamSize)
            {
                lParamSz = (uint)_lParamSize;
            }

            if (Count < _WBMsgSize + lParamSz)
            {
                return false;
            }

            var data = new byte[_WBMsgSize];
            for (int i = 0; i < _WBMsgSize; i++)
            {
                data[i] = _RecvQueue.Dequeue();
            }

            int size = Marshal.SizeOf<WBMsg>(msg);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(data, 0, ptr, size);
            msg = (WBMsg)Marshal.PtrToStructure(ptr, typeof(WBMsg));
            Marshal.FreeHGlobal(ptr);

            // lParam is resized to the exact block length before it is filled.
            Array.Resize(ref lParam, (int)lParamSz);
            for (int i = 0; i < lParamSz; i++)
            {
                lParam[i] = _RecvQueue.Dequeue();

            }
            return true;
        }

        public void Clear()
        {
            _RecvQueue.Clear();
        }
    }
}
