namespace Tidiness.Extensions
{
    using System;
    using Variables;

    internal static class VersionExtensions
    {
        /// <summary>
        /// Version text such as "1.2.3 beta"; a Release carries no word, and a two-part version
        /// keeps its two parts.
        /// </summary>
        public static string ToString (this Version version, VersionType type)
        {
            string text = version.ToString(version.Build < 0 ? 2 : 3);

            return type == VersionType.Release ? text : text + " " + type.ToString().ToLower();
        }
    }
}
