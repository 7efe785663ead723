/*
 * Main window that keeps the list of watched directories, lets the user add, edit, order and empty
 * them, and can hide to a tray icon instead of closing. The constructor loads the list, clears
 * temporary directories and subscribes to the General and Window settings groups, whose changes
 * refresh directories or switch Topmost. A change of the list marks NeedSave, and SaveDirectories
 * writes the list when the window is deactivated or the app is closed. ShowWindow and HideWindow
 * share lastState, so a shown window returns to its last state other than minimized. An update
 * check downloads a version list and posts notifications.
 */
namespace Tidiness.Windows {
    using Classes;
    using Extensions;
    using Variables;
    using Windows.Controls;
    using Windows.Notifications;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using Application = System.Windows.Application;
    using MenuItem = System.Windows.Controls.MenuItem;

    /// <summary>
    /// Interakční logika pro MainWindow.xaml
    /// </summary>
    public partial class MainWindow {
        #region NotifyIcon
        /// <summary>
        /// Ikona aplikace v hlavním panelu.
        /// </summary>
        NotifyIcon notifyIcon;
        /// <summary>
        /// Last window state other than Minimized, kept by WindowStateChanged and restored by
        /// ShowWindow; until the first state change it holds the enum default, Normal.
        /// </summary>
        WindowState lastState;
        #endregion NotifyIcon

        public MainWindow() {
            InitializeComponent();
            #region Load
            // načtu seznam aktuálních složek
            Directory.Load(this.directories.Items);
            // Projdu všechny složky
            foreach (Directory dir in this.directories.Items) {
                // je-li složka dočasná, tak smažu její případný obsah
                if (dir.Temporary) dir.DeleteContent();
                // a aktualizuji
                dir.Refresh();
            }
            #endregion Load
            #region Events
            // začnu naslouchat ke změnám nastavení
            App.Settings["General"].SettingChanged += this.RefreshDirectories;
            Variables.Group wSettings = App.Settings["Window"];
            wSettings.SettingChanged += this.ChangeTopmost;
            // The starting Topmost value is read here because ChangeTopmost only reacts to later
            // changes of the setting.
            this.Topmost = wSettings.Get<bool>("Topmost");
            // naslouchám na změny obsahu seznamu složek
            this.directories.ItemsUpdated += this.SetNeedSave;
            #endregion Events
            // vytvořím a zobrazím ikonu
            this.notifyIcon = new NotifyIcon(this);
        }
        /// <summary>
        /// Set by an ItemsUpdated event of the list and cleared only when SaveDirectories succeeds.
        /// </summary>
        public bool NeedSave { get; private set; }

        #region Buttons
        #region AddDirectory
        /// <summary>
        /// Summons Directory editor, to add a directory.
        /// </summary>
        void AddDirectory() { this.AddDirectory(string.Empty, string.Empty); }
        /// <summary>
        /// Opens the directory editor prefilled with name and path; only an explicit true dialog
        /// result adds anything, while false or null (window closed) leaves the list as it was, and
        /// the new directory is refreshed before it is appended.
        /// </summary>
        void AddDirectory(string name, string path)
        {
            EditDirectory editDirectory = new EditDirectory(name, path) { Owner = this };
            bool? result = editDirectory.ShowDialog();
            if (result.HasValue && result.Value)
            {
                Directory directory = editDirectory.Directory;
                directory.Refresh();
                this.directories.Items.Add(directory);
            }
        }
        /// <summary>
        /// Addition handler, that executes when the plus is <see cref="ButtonBase.Click">clicked</see>. It calls the <see cref="AddDirectory()">AddDirectory</see> method.
        /// </summary>
        void AddDirectory(object sender, RoutedEventArgs e) {
            this.AddDirectory();
        }

        /// <summary>
        /// The callback given to DirectoryBox.PasteDirectory opens the editor prefilled with the
        /// directory's name and full path, so the user still confirms before a directory is added.
        /// </summary>
        void AddDirectory(IDataObject data)
        {
            DirectoryBox.PasteDirectory(data, dirInfo => this.AddDirectory(dirInfo.Name, dirInfo.FullName), false);
        }

        /// <summary>
        /// Command handler: Paste takes the clipboard contents, any other command opens an empty
        /// editor.
        /// </summary>
        void AddDirectory(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
                this.AddDirectory(Clipboard.GetDataObject());
            else
                this.AddDirectory();
        }

        /// <summary>
        /// Dropped data takes the same path as pasted data.
        /// </summary>
        void AddDirectory(object sender, DragEventArgs e)
        {
            this.AddDirectory(e.Data);
        }
        #endregion AddDirectory
        #region EditDirectory
        /// <summary>
        /// The directory is edited in place, so after confirmation it is refreshed and the list is
        /// told to redraw, since no item was added or removed.
        /// </summary>
        void EditDirectory(object objDirectory)
        {
            Directory directory = (Directory)objDirectory;
            EditDirectory editDirectory = new EditDirectory(directory) { Owner = this };
            bool? result = editDirectory.ShowDialog();
            if (result.HasValue && result.Value)
            {
                directory.Refresh();
                this.directories.Items.Refresh();
            }
        }
        #endregion EditDirectory
        #region OrderDirectories
        /// <summary>
        /// Runs CheckFiles on every listed directory, then posts a notification only if
        /// ShowNotifications is on.
        /// </summary>
        void OrderDirectories(object sender, RoutedEventArgs e)
        {
            foreach (Directory directory in this.directories.Items) {
                directory.CheckFiles();
            }
            if (App.Settings["Notification"].Get<bool>("ShowNotifications"))
                Notifications.Notifications.AddInformation(
                    "Obsah všech kontrolovaných složek byl uspořádán."
                );
        }

        /// <summary>
        /// Listener on the General settings group; any key other than OrderDirectories is ignored,
        /// and a change of that one refreshes every directory.
        /// </summary>
        void RefreshDirectories(SettingChangedEventArgs e)
        {
            if (e.Setting != "OrderDirectories") return;
            foreach (Directory directory in this.directories.Items)
                directory.Refresh();
        }
        #endregion OrderDirectories
        #region EmptyTemporary
        void EmptyTemporary(object sender, RoutedEventArgs e) {
            // uživatele se zeptám, jestli jsou si jist
            if (MessageBox.Show(
                "Opravdu chcete trvale smazat obsah všech dočasných složek?", "Potvrzení", MessageBoxButton.YesNo, MessageBoxImage.Asterisk
            ) != MessageBoxResult.Yes
            ) return;
            // Only directories marked Temporary are cleared; the others are skipped.
            foreach (Directory directory in this.directories.Items) {
                if (!directory.Temporary) continue;
                directory.DeleteContent();
            }
            if (App.Settings["Notification"].Get<bool>("ShowNotifications")) {
                Notifications.Notifications.AddInformation(
                    "Obsah všech dočasných složek byl vyprázdněn."
                );
            }
        }
        #endregion EmptyTemporary
        #region Dialogs

        #region ShowDialog
        /// <summary>
        /// Creates a window of type T owned by this one and shows it modally, so the caller waits
        /// until it closes.
        /// </summary>
        void OpenDialog<T>() where T : Window, new()
        {
            T window = new T { Owner = this };
            window.ShowDialog();
        }
        #endregion ShowDialog

        #region Settings
        void OpenSettings(object sender, RoutedEventArgs e)
        {
            this.OpenDialog<Settings>();
        }
        #endregion Settings
        #region AboutProgram
        void AboutProgram(object sender, RoutedEventArgs e)
        {
            this.OpenDialog<AboutProgram>();
        }
        #endregion AboutProgram
        #region Help
        void Help(object sender, RoutedEventArgs e)
        {
            // Help opens modeless with Show, so the main window stays usable while it is open.
            new Help { Owner = this }.Show();
        }
        #endregion Help

        #endregion Dialogs
        #endregion Buttons

        #region SaveDirectories
        /// <summary>
        /// Marks the list as changed on any ItemsUpdated notification; the items argument is not
        /// used.
        /// </summary>
        void SetNeedSave(System.Windows.Controls.ItemCollection items) { this.NeedSave = true; }
        public void SaveDirectories() {
            // NeedSave becomes the negation of what Directory.Save returns, so it stays true after
            // a false result and the next call tries again; with nothing changed no save happens.
            if (this.NeedSave) this.NeedSave = !Directory.Save(this.directories.Items.Cast<Directory>().ToArray());
        }
        /// <summary>
        /// Saver handler, that executes when the window is <see cref="Window.Deactivated">deactivated</see>. It calls the <see cref="SaveDirectories()">SaveDirectories</see> method.
        /// </summary>
        void SaveDirectories(object sender, EventArgs e) {
            this.SaveDirectories();
        }
        #endregion SaveDirectories

        #region Window

        #region Before
        /// <summary>
        /// Auto start uses StartMinimizeOnAutoStart and a manual start uses
        /// StartMinimizeOnNormalStart; the update check here passes no argument, so an up-to-date
        /// version shows no message.
        /// </summary>
        void WindowLoaded(object sender, RoutedEventArgs e) {
            // získám nastavení
            Variables.Group wSettings = App.Settings["Window"];
            // je-li aplikace automaticky spuštěna, tak zkontroluji, je-li mám minimalizovat
            if (App.AutoStarted) { if (wSettings.Get<bool>("StartMinimizeOnAutoStart")) this.HideWindow(); }
            // pak při ručním spuštění
            else if (wSettings.Get<bool>("StartMinimizeOnNormalStart")) this.HideWindow();
            // zjistím, mám-li hledat aktualizace verze
            if (App.Settings["General"].Get<bool>("CheckForUpdates"))
                this.CheckForUpdates();
        }
        #endregion Before

        #region Topmost
        void ChangeTopmost(SettingChangedEventArgs e)
        {
            // Only the Topmost key is applied, and its new value is cast to bool.
            if (e.Setting == "Topmost") this.Topmost = (bool)e.NewValue;
        }
        #endregion Topmost

        #region Toggle
        /// <summary>
        /// Visibility, not WindowState, picks the direction, so a minimized but visible window gets
        /// hidden.
        /// </summary>
        public void ToggleWindow() { if (this.IsVisible) this.HideWindow(); else this.ShowWindow(); }
        public void ToggleWindow(object sender, EventArgs e) { this.ToggleWindow(); }
        #endregion Toggle

        #region Show
        public void ShowWindow() {
            this.Show();
            this.Activate();
            // Restored after Show because HideWindow left the state at Minimized.
            this.WindowState = this.lastState;
        }
        #endregion Show

        #region Hide
        /// <summary>
        /// Minimizing before hiding raises WindowStateChanged, which leaves lastState untouched, so
        /// ShowWindow later restores the earlier state.
        /// </summary>
        public void HideWindow() { this.WindowState = WindowState.Minimized; this.Hide(); }
        public void HideWindow(object sender, EventArgs e) { this.HideWindow(); }
        #endregion Hide
        #region MainMenu
        #region WindowStateChanged
        /// <summary>
        /// With MinimizeOnMinimize on, minimizing also hides the window, and the IsVisible check
        /// skips this when it is already hidden; any other state is remembered in lastState.
        /// </summary>
        void WindowStateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                if (App.Settings["Window"].Get<bool>("MinimizeOnMinimize"))
                    if (this.IsVisible)
                        this.HideWindow();
            }
            else
                lastState = WindowState;
        }
        #endregion WindowStateChanged

        #region ClosingWindow
        /// <summary>
        /// True only when the user answers Yes.
        /// </summary>
        bool CloseQuestion()
        {
            return MessageBox.Show(
                "Opravdu chcete aplikaci ukončit?", "Potvrzení",
                MessageBoxButton.YesNo, MessageBoxImage.Question
            ) == MessageBoxResult.Yes;
        }
        /// <summary>
        /// Three outcomes: with MinimizeOnClose the window hides and the close is cancelled;
        /// otherwise a Yes saves the list, hides the tray icon and lets the close go on, and a No
        /// cancels it.
        /// </summary>
        void ClosingWindow(object sender, System.ComponentModel.CancelEventArgs e) {
            // jestliže se má program při zavření minimalizovat
            if (App.Settings["Window"].Get<bool>("MinimizeOnClose")) {
                // minimalizuji ho
                this.HideWindow();
                // a ruším ukončení programu
                e.Cancel = true;
            }
            // v opačném případě se zeptám uživatele, jestli si je jist
            else if (this.CloseQuestion()) {
                // s rozhodnutím zavřít, uložím seznam složek a smažu ikonu aplikace v hlavním panelu
                this.SaveDirectories();
                this.notifyIcon.Hide();
            }
            else e.Cancel = true;
        }
        #endregion ClosingWindow

        #region Execute

        #region Close
        /// <summary>
        /// Menu Close asks even when MinimizeOnClose is on, and ends the whole application rather
        /// than just this window.
        /// </summary>
        void Close(object sender, RoutedEventArgs e) {
            // jestliže je uživatel rozhodnut aplikaci ukončit
            if (this.CloseQuestion()) {
                // uloží mi aktuální seznam složek
                this.SaveDirectories();
                // ikona v notifikační oblasti
                this.notifyIcon.Hide();
                // Shutdown vyvolá Closing, které se už nemá ptát znovu
                this.Closing -= this.ClosingWindow;
                // zavře aplikaci
                Application.Current.Shutdown();
            }
        }
        #endregion Close

        #region Update
        /// <summary>
        /// Proběhne kontrola aktuálnosti verze aplikace.
        /// </summary>
        /// <param name="forceInfo"><c>true</c> pro zobrazení informace o tom, že je verze aktuální; v opačném případě pouze v případě, kdy je dostupná verze aktuálnější.</param>
        void CheckForUpdates(bool forceInfo = false)
        {
            WebClient wc = new WebClient();
            wc.DownloadDataCompleted += (sender, e) =>
            {
                // On a download error the notification carries the exception message and the
                // handler returns, so no up-to-date message follows even with forceInfo.
                if (e.Error != null)
                {
                    Application.Current.Dispatcher.Invoke(
                        () => Notifications.Notifications.AddError("Nelze zjistit aktuálnost verze programu. " + e.Error.Message), // v případě chyby aplikace vrací message, ptž informačí okna nedosahují takové velikosti jako standardní
                        System.Windows.Threading.DispatcherPriority.ApplicationIdle
                    );
                    return;
                }
                Variables.Group settings = App.Settings["General"];
                // Set when any enabled version type offers a newer version; only then is the
                // up-to-date message held back.
                bool newerFound = false;
                // Each line is read as type|version|link; for example a line starting beta|2.1.0
                // parses case-insensitively to Beta, so the CheckForBeta setting decides whether
                // it counts, and 2.1.0 is compared with Constants.Version.
                string[] serverData = System.Text.Encoding.UTF8.GetString(e.Result).Split('\n');
                foreach (string typeData in serverData)
                {
                    // Blank lines, such as one left by a trailing newline, are skipped, and Trim
                    // drops a carriage return left by CRLF line ends.
                    if (!string.IsNullOrWhiteSpace(typeData))
                    {
                        string[] versionData = typeData.Trim().Split('|');
                        VersionType type;
                        // Lines whose first field is not a VersionType name are ignored.
                        if (Enum.TryParse<VersionType>(versionData[0], true, out type))
                            if (settings.Get<bool>("CheckFor" + type))
                            {
                                System.Version serverVersion = new System.Version(versionData[1]);
                                // System.Version compares component by component, so 1.10 counts
                                // as newer than 1.9.
                                if (serverVersion > Constants.Version)
                                {
                                    newerFound = true;
                                    // Each newer version gets its own notification; clicking it
                                    // opens the third field of that line only if it parses as an
                                    // absolute http or https URI.
                                    Application.Current.Dispatcher.Invoke(
                                        () => Notifications.Notifications.AddInformation(
                                            "K dispozici je nová " + type.ToString().ToLower() + " verze " + serverVersion.ToString(type) + "."
                                        ).Clicked += n =>
                                        {
                                            Uri link;
                                            if (Uri.TryCreate(versionData[2], UriKind.Absolute, out link)
                                                && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                                                Process.Start(link.AbsoluteUri);
                                        },
                                        System.Windows.Threading.DispatcherPriority.ApplicationIdle
                                    );
                                }
                            }
                    }
                }
                // The up-to-date message appears only for a check with forceInfo where no newer
                // version was found.
                if (forceInfo && !newerFound)
                    Application.Current.Dispatcher.Invoke(
                        () => Notifications.Notifications.AddInformation(
                            "Vaše verze programu je aktuální."
                        ),
                        System.Windows.Threading.DispatcherPriority.ApplicationIdle
                    );
            };
            // The download runs asynchronously, so this method returns before any notification is
            // posted.
            wc.DownloadDataAsync(new Uri(Constants.UpdatesUrl));
        }
        /// <summary>
        /// Menu handler that passes forceInfo, so a manual check reports even when nothing newer is
        /// available.
        /// </summary>
        void CheckForUpdates(object sender, RoutedEventArgs e)
        {
            this.CheckForUpdates(true);
        }
        #endregion Update
        #endregion Execute
        #endregion MainMenu

        /// <summary>
        /// The window handle exists only after base.OnSourceInitialized, so the message hook is
        /// attached to its HwndSource here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(this.WndProc);
        }

        /// <summary>
        /// Shows the window on WM_SHOWME; handled stays false and zero is returned, so every
        /// message, this one included, goes on to default processing.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            if (msg == NativeMethods.WM_SHOWME) this.ShowWindow();
            return IntPtr.Zero;
        }
        #endregion Window
    }
}
