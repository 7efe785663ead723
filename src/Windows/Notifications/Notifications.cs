namespace Tidiness.Windows.Notifications
{
    using System.Windows;

    /// <summary>
    /// Shows notifications; callable from any thread and before the main window exists.
    /// </summary>
    public static class Notifications
    {
        public static Notification AddInformation (string message)
        {
            return Add(message, NotificationType.Information);
        }

        public static Notification AddError (string message)
        {
            return Add(message, NotificationType.Error);
        }

        /// <summary>
        /// The window is made and shown on the application's dispatcher, whatever thread calls.
        /// </summary>
        private static Notification Add (string message, NotificationType type)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                Notification notification = new Notification(message, type);
                notification.Show();
                return notification;
            });
        }
    }
}
