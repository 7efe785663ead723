namespace Tidiness.Windows.Notifications
{
    using System.Windows.Controls;
    using Variables;

    /// <summary>
    /// The program's icon in the tray: a left click shows or hides the main window, a right click
    /// opens its NotifyIconMenu. Shown all the time while AlwaysShowNotifyIcon is on, else only
    /// while the window is hidden.
    /// </summary>
    public class NotifyIcon
    {
        private readonly System.Windows.Forms.NotifyIcon icon;
        private readonly MainWindow window;
        private bool hidden;

        public NotifyIcon (MainWindow window)
        {
            this.window = window;
            icon = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(Constants.AbsoluteExePath),
                Text = Constants.ProgramName
            };
            icon.MouseClick += Click;
            window.IsVisibleChanged += (sender, e) => Refresh();
            App.Settings["Notification"].SettingChanged += e =>
            {
                if (e.Setting == "AlwaysShowNotifyIcon")
                {
                    Refresh();
                }
            };
            Refresh();
        }

        private void Refresh ()
        {
            icon.Visible = !hidden && (App.Settings["Notification"].Get<bool>("AlwaysShowNotifyIcon") || !window.IsVisible);
        }

        private void Click (object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                window.ToggleWindow();
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                ((ContextMenu)window.FindResource("NotifyIconMenu")).IsOpen = true;
            }
        }

        /// <summary>
        /// Takes the icon out of the tray for good, as the program ends; the window closing after it
        /// does not bring it back.
        /// </summary>
        public void Hide ()
        {
            hidden = true;
            icon.Visible = false;
        }
    }
}
