using System.Windows;

namespace Tidiness.Windows
{
    /// <summary>
    /// A short text on using the program, shown modeless.
    /// </summary>
    public partial class Help : Window
    {
        public Help()
        {
            InitializeComponent();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
