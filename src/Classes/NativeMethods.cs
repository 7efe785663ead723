namespace Tidiness.Classes
{
    using System;
    using System.Runtime.InteropServices;
    using Variables;

    /// <summary>
    /// The user32 calls by which a second start asks the running copy to show its window.
    /// </summary>
    internal static class NativeMethods
    {
        public const int HWND_BROADCAST = 0xffff;

        /// <summary>
        /// Registered under a name of this program's own, so that every copy gets the same number
        /// and no other program shares it.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME|" + Constants.Mutex);

        [DllImport("user32")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage (IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage (string message);
    }
}
