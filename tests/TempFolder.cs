using System;
using System.IO;
using Tidiness.Windows.Notifications;

namespace Tidiness.Tests
{
    /// <summary>
    /// A fresh temporary folder for each test, deleted after it; the reported errors start empty.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "tidiness-" + Path.GetRandomFileName());

        protected TempFolder()
        {
            System.IO.Directory.CreateDirectory(Root);
            lock (Notifications.Errors)
            {
                Notifications.Errors.Clear();
            }
        }

        protected string In(params string[] parts)
        {
            return Path.Combine(Root, Path.Combine(parts));
        }

        /// <summary>
        /// Writes a file, with its folders, and returns its path.
        /// </summary>
        protected string Put(params string[] parts)
        {
            string path = In(parts);
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, path);
            return path;
        }

        public virtual void Dispose()
        {
            System.IO.Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// The temporary folder as the working directory, where the program keeps its files.
    /// </summary>
    public abstract class TempWorkingFolder : TempFolder
    {
        private readonly string oldDirectory = Environment.CurrentDirectory;

        protected TempWorkingFolder()
        {
            Environment.CurrentDirectory = Root;
        }

        public override void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            base.Dispose();
        }
    }
}
