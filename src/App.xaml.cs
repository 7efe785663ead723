/*
 * Runs the WPF app as a single instance, guarded by a named mutex. A second launch posts a show
 * message to the running one and shuts down. The first launch hooks crash and session-end
 * handlers, sets the working directory, loads settings and notes an auto-start argument. On a
 * crash or logoff, settings and the main window's directories are saved; a crash also writes a log
 * file.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Threading;
using System.Threading;

using Tidiness.Windows;
using Tidiness.Classes;
using Tidiness.Variables;

namespace Tidiness
{
    public partial class App : Application
    {
        Mutex mutex = new Mutex(true, Constants.Mutex);

        protected override void OnStartup(StartupEventArgs e)
        {
            // The constructor grants ownership only to the process that creates the mutex, so a
            // zero-timeout wait fails at once if another instance holds it.
            if (!mutex.WaitOne(TimeSpan.Zero, true))
            {
                // HWND_BROADCAST posts WM_SHOWME to every top-level window.
                NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                Shutdown();
            }
            else
            {
                // Ownership was taken twice, by the constructor and by WaitOne, so this release
                // still leaves one count held.
                mutex.ReleaseMutex();
                DispatcherUnhandledException += UnhandledException;
                SessionEnding += SaveDirectories;
                // Relative paths used later, such as the crash folder, resolve against this
                // directory.
                Environment.CurrentDirectory = Constants.AbsolutePath;

                Settings = new Variables.Settings();
                Settings.Load();
                AutoStarted = e.Args.Any(s => s == Constants.AutoStartArg);

                base.OnStartup(e);
            }
        }

        public static bool AutoStarted { get; private set; }
        public static Variables.Settings Settings { get; private set; }

        void UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Settings.Save();
            SaveDirectories();

            try
            {
                DirectoryInfo dI = new DirectoryInfo(Constants.CrashesDirectory);
                if (!dI.Exists)
                {
                    dI.Create();
                }
                // The file name is the local time down to the second.
                using (StreamWriter sw = new StreamWriter(Path.Combine(dI.FullName, DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss") + ".txt")))
                {
                    sw.WriteLine(Constants.ProgramName + " " + Constants.VersionString + " x" + (Environment.Is64BitProcess ? "64" : "86"));
                    sw.WriteLine(Environment.OSVersion + " x" + (Environment.Is64BitOperatingSystem ? "64" : "86"));
                    sw.WriteLine("---");
                    sw.WriteLine("Settings status: " + (Settings.NeedSave ? "un" : "") + "saved");
                    // Before a main window exists, the directory status is logged as "unknown".
                    sw.WriteLine("Directories status: " + (MainWindow == null ? "unknown" : (((MainWindow)this.MainWindow).NeedSave ? "un" : "") + "saved"));
                    sw.WriteLine("---");
                    sw.WriteLine(e.Exception.ToString());
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Any exception is swallowed, including a null or differently typed MainWindow.
        /// </summary>
        void SaveDirectories()
        {
            try
            {
                ((MainWindow)this.MainWindow).SaveDirectories();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Adapts the SessionEnding signature; it never cancels the session end.
        /// </summary>
        void SaveDirectories(object sender, SessionEndingCancelEventArgs e)
        {
            SaveDirectories();
        }
    }
}
