using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Tidiness.Windows.Notifications
{
    /// <summary>
    /// A small topmost window at the bottom right of the screen; a click raises Clicked and closes
    /// it.
    /// </summary>
    public partial class Notification : Window
    {
        public delegate void ClickedHandler(Notification notification);

        public event ClickedHandler Clicked;

        public Notification(string message, NotificationType type)
        {
            InitializeComponent();
            // The first window made becomes Application.MainWindow, which App casts to MainWindow;
            // a notification shown while the settings load must leave that place to it.
            if (Application.Current.MainWindow == this)
            {
                Application.Current.MainWindow = null;
            }
            this.message.Text = message;
            Title = header.Text = (type == NotificationType.Error) ? "Chyba" : "Informace";
            frame.BorderBrush = header.Foreground = (type == NotificationType.Error) ? Brushes.Firebrick : Brushes.SteelBlue;
        }

        private void PlaceWindow(object sender, RoutedEventArgs e)
        {
            Rect area = SystemParameters.WorkArea;
            Left = area.Right - ActualWidth - 6;
            Top = area.Bottom - ActualHeight - 6;
        }

        private void Click(object sender, MouseButtonEventArgs e)
        {
            if (Clicked != null)
            {
                Clicked.Invoke(this);
            }
            Close();
        }
    }
}
