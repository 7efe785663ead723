namespace Tidiness.Classes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Xml;
    using Rules;
    using Variables;
    using Windows.Notifications;
    using Action = Rules.Action;

    /// <summary>
    /// A folder kept tidy: its files go through the rules in order, by hand through CheckFiles and,
    /// while the OrderDirectories setting is on, by themselves as they arrive.
    /// </summary>
    public class Directory : IDisposable
    {
        public const string DataFile = "directories.xml";
        public const string MainElement = "Directories";
        public const string VersionAttr = "Version";
        public const string DirectoryElement = "Directory";
        public const string RuleElement = "Rule";
        public const string NameAttr = "Name";
        public const string PathAttr = "Path";
        public const string TemporaryAttr = "Temporary";
        public const string RecursivelyAttr = "Recursively";
        public const string ExpressionTypeAttr = "ExpressionType";
        public const string ExpressionAttr = "Expression";
        public const string ActionAttr = "Action";
        public const string ArgumentAttr = "Argument";
        public const string CaseSensitiveAttr = "CaseSensitive";
        public const string OverwritingAttr = "Overwriting";
        public const string FinalAttr = "Final";

        private string name;
        private string path;
        private FileSystemWatcher watcher;

        /// <summary>
        /// Paths that the rules have just made, so that the watcher does not run the rules again
        /// on a file they moved, copied or renamed inside the folder.
        /// </summary>
        private HashSet<string> made = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// With a source folder, copies it; without one, the name and path stay null until set.
        /// </summary>
        public Directory (Directory directory = null)
        {
            Rules = new List<Rule>();
            if (directory != null)
            {
                CopyFrom(directory);
            }
        }

        /// <summary>
        /// The rules come as a new list of the same Rule objects, so adding to one list leaves the
        /// other alone, while a rule edited in place is edited in both.
        /// </summary>
        public void CopyFrom (Directory directory)
        {
            name = directory.name;
            path = directory.path;
            Temporary = directory.Temporary;
            Recursively = directory.Recursively;
            Rules = new List<Rule>(directory.Rules);
        }

        public override string ToString ()
        {
            return name;
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException();
                }

                name = value.Trim();
            }
        }

        /// <summary>
        /// Stored unexpanded, as Rule.Argument is; a bad variable reference throws here.
        /// </summary>
        public string Path
        {
            get { return path; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException();
                }

                value = NormalizePath(value);
                ExpandVariables(value);
                path = value;
            }
        }

        public bool Temporary { get; set; }

        public bool Recursively { get; set; }

        public List<Rule> Rules { get; private set; }

        /// <summary>
        /// Runs every file of the folder, and of its subfolders when Recursively, through the
        /// rules.
        /// </summary>
        public void CheckFiles ()
        {
            string[] files;
            try
            {
                files = System.IO.Directory.GetFiles(ExpandVariables(path), "*", Recursively ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
            catch (Exception e)
            {
                Notifications.AddError("Složku \"" + name + "\" se nepodařilo uspořádat. " + e.Message);
                return;
            }

            foreach (string file in files)
            {
                CheckFile(file);
            }
        }

        /// <summary>
        /// After a Move or a Rename the next rules get the new path, after a Copy the original one;
        /// a Final rule that applied ends the file's rules. A failure is reported and ends them
        /// too.
        /// </summary>
        private void CheckFile (string file)
        {
            try
            {
                foreach (Rule rule in Rules.ToArray())
                {
                    string result = rule.DoAction(file);
                    if (result == null)
                    {
                        continue;
                    }

                    lock (made)
                    {
                        if (watcher != null && result != file)
                        {
                            made.Add(result);
                        }
                    }
                    if (rule.Action != Action.Copy)
                    {
                        file = result;
                    }
                    if (rule.Final)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Notifications.AddError("Soubor \"" + file + "\" se nepodařilo uspořádat. " + e.Message);
            }
        }

        /// <summary>
        /// A file still being written is open without sharing, so the rules wait, a minute at
        /// most, until it can be opened alone, while the watcher's other events go on. A file gone
        /// by then is skipped, as its new name comes as Renamed, and so is any file once the
        /// folder is no longer watched.
        /// </summary>
        private async void CheckArrived (object sender, FileSystemEventArgs e)
        {
            lock (made)
            {
                if (made.Remove(e.FullPath))
                {
                    return;
                }
            }

            for (int i = 0; i < 600 && File.Exists(e.FullPath); i++)
            {
                try
                {
                    new FileStream(e.FullPath, FileMode.Open, FileAccess.Read, FileShare.None).Dispose();
                    break;
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                    break;
                }
                await Task.Delay(100);
            }

            if (sender == watcher && File.Exists(e.FullPath))
            {
                CheckFile(e.FullPath);
            }
        }

        /// <summary>
        /// Creates the folder if it is missing; while OrderDirectories is on, orders what is there
        /// and watches for files that arrive, else watches nothing.
        /// </summary>
        public void Refresh ()
        {
            Dispose();
            try
            {
                CreateIfNotExists(path, true);
                if (!App.Settings["General"].Get<bool>("OrderDirectories"))
                {
                    return;
                }

                CheckFiles();
                // Only file names are watched, so a new subfolder raises nothing.
                watcher = new FileSystemWatcher(ExpandVariables(path))
                {
                    IncludeSubdirectories = Recursively,
                    NotifyFilter = NotifyFilters.FileName
                };
                watcher.Created += CheckArrived;
                watcher.Renamed += CheckArrived;
                watcher.EnableRaisingEvents = true;
            }
            catch (Exception e)
            {
                Notifications.AddError("Složku \"" + name + "\" se nepodařilo sledovat. " + e.Message);
            }
        }

        /// <summary>
        /// Deletes every file and subfolder inside the folder, but not the folder; a failure is
        /// reported and the rest go on.
        /// </summary>
        public void DeleteContent ()
        {
            DirectoryInfo directory;
            FileSystemInfo[] content;
            try
            {
                directory = new DirectoryInfo(ExpandVariables(path));
                if (!directory.Exists)
                {
                    return;
                }
                content = directory.GetFileSystemInfos();
            }
            catch (Exception e)
            {
                Notifications.AddError("Obsah složky \"" + name + "\" se nepodařilo smazat. " + e.Message);
                return;
            }

            foreach (FileSystemInfo info in content)
            {
                try
                {
                    if (info is DirectoryInfo)
                    {
                        ((DirectoryInfo)info).Delete(true);
                    }
                    else
                    {
                        info.Delete();
                    }
                }
                catch (Exception e)
                {
                    Notifications.AddError("\"" + info.FullName + "\" se nepodařilo smazat. " + e.Message);
                }
            }
        }

        /// <summary>
        /// Stops watching the folder.
        /// </summary>
        public void Dispose ()
        {
            lock (made)
            {
                if (watcher != null)
                {
                    watcher.Dispose();
                    watcher = null;
                }
                made.Clear();
            }
        }

        /// <summary>
        /// Adds the saved folders, each with its rules in order, to items. A missing file is not
        /// an error; an unreadable one is reported, and the folders read before the fault stay.
        /// </summary>
        public static bool Load (IList items)
        {
            if (!File.Exists(DataFile))
            {
                return false;
            }

            try
            {
                using (XmlTextReader reader = new XmlTextReader(DataFile))
                {
                    // Disables external entity and DTD resolution while reading the file.
                    reader.XmlResolver = null;
                    reader.ReadStartElement();

                    while (reader.ReadToNextSibling(DirectoryElement))
                    {
                        Directory directory = new Directory();
                        directory.Name = reader.GetAttribute(NameAttr);
                        directory.Path = reader.GetAttribute(PathAttr);
                        directory.Temporary = Boolean.Parse(reader.GetAttribute(TemporaryAttr));
                        directory.Recursively = Boolean.Parse(reader.GetAttribute(RecursivelyAttr));

                        // An empty element has no children to read; stepping into it would search
                        // the next folders for rules.
                        if (!reader.IsEmptyElement)
                        {
                            reader.ReadStartElement();
                            while (reader.ReadToNextSibling(RuleElement))
                            {
                                // Through the setters in the order they need: ExpressionType
                                // before Expression, Action before Argument.
                                Rule rule = new Rule();
                                rule.Name = reader.GetAttribute(NameAttr);
                                rule.ExpressionType = (ExpressionType)Enum.Parse(typeof(ExpressionType), reader.GetAttribute(ExpressionTypeAttr));
                                rule.Expression = reader.GetAttribute(ExpressionAttr);
                                rule.Action = (Action)Enum.Parse(typeof(Action), reader.GetAttribute(ActionAttr));
                                rule.Argument = reader.GetAttribute(ArgumentAttr);
                                rule.CaseSensitive = Boolean.Parse(reader.GetAttribute(CaseSensitiveAttr));
                                rule.Overwriting = Boolean.Parse(reader.GetAttribute(OverwritingAttr));
                                rule.Final = Boolean.Parse(reader.GetAttribute(FinalAttr));
                                directory.Rules.Add(rule);
                            }
                        }

                        items.Add(directory);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Notifications.AddError("Seznam složek se nepodařilo načíst. " + e.Message);
            }
            return false;
        }

        public static bool Save (Directory[] directories)
        {
            try
            {
                using (XmlTextWriter writer = new XmlTextWriter(DataFile, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.IndentChar = '\t';
                    writer.Indentation = 1;
                    writer.WriteStartDocument();
                    writer.WriteStartElement(MainElement);
                    writer.WriteAttributeString(VersionAttr, Constants.VersionString);
                    foreach (Directory directory in directories)
                    {
                        writer.WriteStartElement(DirectoryElement);
                        writer.WriteAttributeString(NameAttr, directory.Name);
                        writer.WriteAttributeString(PathAttr, directory.Path);
                        writer.WriteAttributeString(TemporaryAttr, directory.Temporary.ToString());
                        writer.WriteAttributeString(RecursivelyAttr, directory.Recursively.ToString());
                        foreach (Rule rule in directory.Rules)
                        {
                            writer.WriteStartElement(RuleElement);
                            writer.WriteAttributeString(NameAttr, rule.Name);
                            writer.WriteAttributeString(ExpressionTypeAttr, rule.ExpressionType.ToString());
                            writer.WriteAttributeString(ExpressionAttr, rule.Expression);
                            writer.WriteAttributeString(ActionAttr, rule.Action.ToString());
                            writer.WriteAttributeString(ArgumentAttr, rule.Argument);
                            writer.WriteAttributeString(CaseSensitiveAttr, rule.CaseSensitive.ToString());
                            writer.WriteAttributeString(OverwritingAttr, rule.Overwriting.ToString());
                            writer.WriteAttributeString(FinalAttr, rule.Final.ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return true;
            }
            catch (Exception e)
            {
                Notifications.AddError("Seznam složek se nepodařilo uložit. " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Replaces each %NAME% by that environment variable; an undefined one throws.
        /// </summary>
        public static string ExpandVariables (string text)
        {
            return Regex.Replace(text, "%([^%]+)%", match =>
            {
                string value = Environment.GetEnvironmentVariable(match.Groups[1].Value);
                if (value == null)
                {
                    throw new ArgumentException("Proměnná prostředí \"" + match.Groups[1].Value + "\" není definována.");
                }

                return value;
            });
        }

        /// <summary>
        /// Trims the path, keeps one kind of separator and drops a trailing one but a root's;
        /// variables stay unexpanded.
        /// </summary>
        public static string NormalizePath (string path)
        {
            path = path.Trim().Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
            string root = System.IO.Path.GetPathRoot(path);

            return path.Length > root.Length ? path.TrimEnd(System.IO.Path.DirectorySeparatorChar) : path;
        }

        /// <summary>
        /// Creates the folder with its parents when it is missing.
        /// </summary>
        public static void CreateIfNotExists (string path, bool expandVariables)
        {
            if (expandVariables)
            {
                path = ExpandVariables(path);
            }

            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }
    }
}
