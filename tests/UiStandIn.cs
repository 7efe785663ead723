// Stands in, for the tests, for the two UI points that the linked files reach: App.Settings and
// Notifications.AddError, which here keeps its messages so that a test can see an error reported.
using System.Collections.Generic;

namespace Tidiness
{
    public static class App
    {
        public static Variables.Settings Settings { get; set; } = new Variables.Settings();
    }
}

namespace Tidiness.Windows.Notifications
{
    public static class Notifications
    {
        public static readonly List<string> Errors = new List<string>();

        public static void AddError(string message)
        {
            lock (Errors)
            {
                Errors.Add(message);
            }
        }
    }
}
