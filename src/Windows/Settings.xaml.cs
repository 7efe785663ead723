/*
 * Fills one check box per setting and a separate logon check box when opened, and on Save writes
 * back only the settings that changed. Each check box's Tag names its setting as section and key,
 * and the logon state is a value under the current user's Run key. A failure writing that value is
 * reported as a notification and the dialog still closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Tidiness.Variables;

namespace Tidiness.Windows
{
    /// <summary>
    /// A check box for each setting of App.Settings, and one for starting at logon, which is a
    /// value under the current user's Run key.
    /// </summary>
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();
            foreach (CheckBox checkBox in settings.Children.OfType<CheckBox>())
            {
                // The Tag's form is "Section.Key": the part before the dot picks the App.Settings
                // section and the part after it picks the setting.
                string[] setting = ((string)checkBox.Tag).Split('.');
                checkBox.IsChecked = App.Settings[setting[0]].Get<bool>(setting[1]);
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.RegistryKey))
            {
                // OpenSubKey returns null when the key is missing, which counts as not starting at
                // logon.
                autoStart.IsChecked = key != null && key.GetValue(Constants.ProgramName) != null;
            }
        }

        /// <summary>
        /// Only a changed value is written, so SettingChanged is raised for it alone.
        /// </summary>
        private void Save(object sender, RoutedEventArgs e)
        {
            foreach (CheckBox checkBox in settings.Children.OfType<CheckBox>())
            {
                string[] setting = ((string)checkBox.Tag).Split('.');
                bool value = checkBox.IsChecked == true;
                if (App.Settings[setting[0]].Get<bool>(setting[1]) != value)
                {
                    App.Settings[setting[0]][setting[1]] = value;
                }
            }
            App.Settings.Save();
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegistryKey))
                {
                    if (autoStart.IsChecked == true)
                    {
                        // The quotes keep a path with spaces as one program path before the
                        // argument.
                        key.SetValue(Constants.ProgramName, "\"" + Constants.AbsoluteExePath + "\" " + Constants.AutoStartArg);
                    }
                    else
                    {
                        // Passing false means an already absent value does not throw.
                        key.DeleteValue(Constants.ProgramName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Notifications.Notifications.AddError("Spouštění po přihlášení se nepodařilo nastavit. " + ex.Message);
            }
            // Setting DialogResult also closes the dialog.
            DialogResult = true;
        }
    }
}
