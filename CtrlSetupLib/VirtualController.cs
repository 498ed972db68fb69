/*
 * Starts one external process and stops it again. Start replaces any process already held, and
 * Kill ends the process if it is still running and releases it. Started reports whether the held
 * process is still alive, and Dispose calls Kill.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;

namespace CtrlSetupLib
{
    public class VirtualController : IDisposable
    {
        private Process _proc = null;

        public void Dispose()
        {
            Kill();
        }

        public bool Start(string path)
        {
            if (_proc != null)
            {
                Kill();
            }
            _proc = new Process();
            try
            {
                _proc.StartInfo.FileName = path;
                _proc.StartInfo.WorkingDirectory = Directory.GetParent(path).FullName;
                if (_proc.Start() == false)
                {
                    Kill();
                    return false;
                }
            }
            catch (Exception)
            {
                _proc = null;
                return false;
            }

            return true;
        }

        public void Kill()
        {
            if (_proc != null)
            {
                if (_proc.HasExited == false)
                {
                    _proc.Kill();
                }
                // The handle is released whether or not this call killed the process.
                _proc.Dispose();
                _proc = null;
            }
        }

        public bool Started
        {
            get
            {
                if (_proc == null) return false;
                if (_proc.HasExited) return false;
                // Beyond HasExited, the id is looked up again; GetProcessById throws
                // ArgumentException when no process has that id.
                try
                {
                    //プロセスが生きているかチェック
                    var p = Process.GetProcessById(_proc.Id);
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }

                return true;
            }
        }
    }

}
