/*
 * Starts the setup wizard with visual styles, allowing a single running instance through a named
 * mutex and passing the command-line arguments to FormCtrlSetup.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace CtrlSetup
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Mutex mutex = new Mutex(false, "CtrlSetup_Running");
            bool hasHandle = false;

            try
            {
                // Prevent a second instance with the Mutex
                try
                {
                    // WaitOne(0) tests without blocking; false means another process holds the
                    // mutex, so this one exits.
                    hasHandle = mutex.WaitOne(0, false);
                }
                catch (AbandonedMutexException)
                {
                    // Thrown when a previous holder exited without releasing; ownership still
                    // passes to this thread, so it counts as acquired.
                    hasHandle = true;
                }

                if (!hasHandle)
                {
                    MessageBox.Show("Already Running!",
                    System.Diagnostics.Process.GetCurrentProcess().ProcessName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FormCtrlSetup(args));
            }
            finally
            {
                // ReleaseMutex runs only when this thread owns the mutex, since releasing an
                // unowned mutex throws; Close runs either way.
                if (hasHandle)
                {
                    mutex.ReleaseMutex();
                }
                mutex.Close();
            }
        }
    }
}
