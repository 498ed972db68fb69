/*
 * Creates a uniquely named directory under the system temp path and deletes it recursively on
 * Dispose, Reset or finalization, with an empty path meaning no folder is held.
 */
using System;
using System.IO;

namespace CtrlSetupLib
{
    public class TempFolder : IDisposable
    {
        
        public string path { get { return _path; } }

        private string _path = "";
        private string _prifix = "";

        public TempFolder(in string prifix)
        {
            _prifix = prifix;
            Reset();
        }

        ~TempFolder()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Deletion errors are swallowed, and the path is cleared either way.
            try{
                if (_path.Length > 0)
                {
                    System.IO.Directory.Delete(_path, true);
                }
            }catch{
                    
            }

            _path = "";
        }

        public void Reset()
        {
            // Removes any previously held folder before making a new one.
            Dispose();

            try
            {
                // For example, prefix "x" gives a name like x3f2a…-….
                _path = Path.Combine(Path.GetTempPath(), _prifix + System.Guid.NewGuid().ToString());
                System.IO.Directory.CreateDirectory(_path);
            }
            catch
            {
                // An empty path makes a later Dispose skip deletion.
                _path = "";
            }
        }
    }

    
}
