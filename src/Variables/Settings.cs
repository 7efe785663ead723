/*
 * Keeps the program's settings as named groups of default values, writes them to an XML file and
 * reads them back. The constructor subscribes to each group's change event, so any change a group
 * reports sets NeedSave and is passed on through SettingChanged. Load overwrites only groups and
 * settings already declared in memory and skips every other entry in the file. Save writes only
 * while NeedSave is set and clears the flag after a successful write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Tidiness.Windows.Notifications;

namespace Tidiness.Variables
{
    public class Settings
    {
        /// <summary>
        /// Load never adds keys, so a setting must be declared here with a default before it can be
        /// stored. The default's runtime type also decides how Load parses its text. CheckForAlfa
        /// starts true only in an Alfa build, and CheckForBeta in a Beta or Alfa build.
        /// </summary>
        private Dictionary<String, Group> groups = new Dictionary<String, Group>(3)
        {
            {
                "General",
                new Group("General", 5) {
                    { "CheckForAlfa", (Constants.VersionType == VersionType.Alfa) },
                    { "CheckForBeta", (Constants.VersionType == VersionType.Beta || Constants.VersionType == VersionType.Alfa) },
                    { "CheckForRelease", true },
                    { "CheckForUpdates", true },
                    { "OrderDirectories", true }
                }
            },
            {
                "Notification",
                new Group("Notification", 2) {
                    { "AlwaysShowNotifyIcon", true },
                    { "ShowNotifications", true }
                }
            },
            {
                "Window",
                new Group("Window", 5) {
                    { "MinimizeOnClose", true },
                    { "MinimizeOnMinimize", false },
                    { "StartMinimizeOnAutoStart", true },
                    { "StartMinimizeOnNormalStart", false },
                    { "Topmost", false }
                }
            }
        };

        public delegate void SettingChangedHandler(SettingChangedEventArgs e);
        public event SettingChangedHandler SettingChanged;

        /// <summary>
        /// A relative name, so the file is resolved against the process's current working
        /// directory.
        /// </summary>
        public const string DataFile = "settings.xml";
        public const string MainElement = "Settings";
        public const string VersionAttr = "Version";
        public const string GroupElement = "Group";
        public const string GroupNameAttr = "Name";
        public const string SettingElement = "Setting";
        public const string SettingNameAttr = "Name";

        public Settings()
        {
            foreach (String groupName in groups.Keys)
            {
                Group group = this[groupName];
                group.SettingChanged += OnSettingChanged;
                group.Lock();
            }
        }

        public bool ExistsGroup(String group)
        {
            return groups.ContainsKey(group);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an undeclared name; ExistsGroup checks without throwing.
        /// </summary>
        public Group this[String group]
        {
            get { return groups[group]; }
        }

        /// <summary>
        /// NeedSave is set before forwarding, so a SettingChanged handler that calls Save actually
        /// writes.
        /// </summary>
        private void OnSettingChanged(SettingChangedEventArgs e)
        {
            NeedSave = true;
            if (SettingChanged != null)
            {
                SettingChanged.Invoke(e);
            }
        }

        public bool ExistsFile()
        {
            return File.Exists(DataFile);
        }

        /// <summary>
        /// Returns false only when the file is missing or cannot be read as a whole; a setting that
        /// fails to parse raises a notification and the result is still true.
        /// </summary>
        public bool Load()
        {
            if (!ExistsFile())
            {
                return false;
            }

            try
            {
                using (XmlTextReader reader = new XmlTextReader(DataFile))
                {
                    // Stops the reader from resolving external resources the file might reference.
                    reader.XmlResolver = null;
                    // Enters the root element without checking its name or the Version attribute,
                    // which Save writes but nothing here reads.
                    reader.ReadStartElement();

                    while (reader.ReadToNextSibling(GroupElement))
                    {
                        String groupName = reader.GetAttribute(GroupNameAttr);
                        // A Group without a Name attribute gives null, and the dictionary lookup
                        // then throws ArgumentNullException, which the outer catch turns into a
                        // failed load.
                        if (ExistsGroup(groupName))
                        {
                            reader.ReadStartElement();

                            while (reader.ReadToNextSibling(SettingElement))
                            {
                                String settingName = reader.GetAttribute(SettingNameAttr);
                                if (this[groupName].ContainsKey(settingName))
                                {
                                    object value = this[groupName][settingName];
                                    String valueString = reader.ReadElementString();
                                    // Only a bool default is parsed; Boolean.Parse accepts "True"
                                    // or "False" in any letter case, which is what Save writes
                                    // with ToString. Any other type ends in NotSupportedException.
                                    try
                                    {
                                        if (value is bool)
                                        {
                                            value = Boolean.Parse(valueString);
                                        }
                                        else
                                        {
                                            throw new NotSupportedException();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Notifications.AddError("Hodnota nastavení \"" + settingName + "\" ve skupině \"" + groupName + "\" se nepodařila načíst. " + e.Message);
                                        // The setting keeps its current value and the loop moves
                                        // to the next one.
                                        continue;
                                    }
                                    this[groupName][settingName] = value;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Notifications.AddError("Nastavení se nepodařilo načíst. " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns false both when nothing changed and when writing failed, so false alone does not
        /// mean an error.
        /// </summary>
        public bool Save()
        {
            if (!NeedSave)
            {
                return false;
            }

            try
            {
                // Overwrites the whole file; the using block closes the writer before NeedSave is
                // cleared.
                using (XmlTextWriter writer = new XmlTextWriter(DataFile, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.IndentChar = '\t';
                    writer.Indentation = 1;
                    writer.WriteStartDocument();
                    writer.WriteStartElement(MainElement);
                    writer.WriteAttributeString(VersionAttr, Constants.VersionString);
                    foreach (KeyValuePair<String, Group> group in groups)
                    {
                        writer.WriteStartElement(GroupElement);
                        writer.WriteAttributeString(GroupNameAttr, group.Key);
                        foreach (KeyValuePair<String, object> setting in group.Value)
                        {
                                writer.WriteStartElement(SettingElement);
                                writer.WriteAttributeString(SettingNameAttr, setting.Key);
                                writer.WriteString(setting.Value.ToString());
                                writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                NeedSave = false;
                return true;
            }
            catch (Exception e)
            {
                // NeedSave stays true here, so the next Save call tries again.
                Notifications.AddError("Nastavení se nepodařilo uložit. " + e.Message);
            }
            return false;
        }

        public bool NeedSave { get; private set; }
    }

    /// <summary>
    /// Carries one change: the group, the key, and the values before and after.
    /// </summary>
    public class SettingChangedEventArgs : EventArgs
    {
        public Group Group { get; set; }
        public String Setting { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }
    }
}
