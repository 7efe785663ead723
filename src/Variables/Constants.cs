namespace Tidiness.Variables
{
    using Extensions;
    using System;
    using System.IO;
    using System.Reflection;

    public static class Constants
    {
        public const string UpdatesUrl = "http://apps.vendor.example/tidiness/";
        public const string Web = "http://vendor.example/";
        public const string IconWeb = "http://icons.example/";

        /// <summary>
        /// The Windows Run key, whose values start programs when the user logs on.
        /// </summary>
        public const string RegistryKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string AutoStartArg = "/autostart";

        public const string Mutex = "{D33594C4-4B95-4873-8554-0F50F61E1E34}";

        public const string CrashesDirectory = "crashes";
        
        public static readonly Version Version;
        public static readonly VersionType VersionType;
        public static readonly string VersionString;
        public static readonly string AbsoluteExePath;
        public static readonly string AbsolutePath;
        public static readonly string Copyright;
        public static readonly string ProgramName;

        static Constants ()
        {
            VersionType = VersionType.Beta;
            Assembly asm = Assembly.GetExecutingAssembly();
            
            Version = asm.GetName().Version;
            // This ToString overload takes a VersionType, which System.Version lacks, so it comes
            // from the imported Extensions namespace.
            VersionString = Version.ToString(VersionType);
            // Location is the full path of the loaded assembly file, and AbsolutePath is the
            // folder that holds it.
            AbsoluteExePath = asm.Location;
            AbsolutePath = Path.GetDirectoryName(AbsoluteExePath);

            object[] attributes = asm.GetCustomAttributes(false);
            foreach (object attribute in attributes)
            {
                if (attribute is AssemblyTitleAttribute)
                {
                    ProgramName = ((AssemblyTitleAttribute)attribute).Title;
                }
                else
                if (attribute is AssemblyCopyrightAttribute)
                {
                    Copyright = ((AssemblyCopyrightAttribute)attribute).Copyright;
                }

                if (!string.IsNullOrEmpty(Copyright) && !string.IsNullOrEmpty(ProgramName))
                {
                    break;
                }
            }
        }
    }
}
