using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;

namespace Tidiness.Windows
{
    public partial class AboutProgram : Window
    {
        public AboutProgram()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the link's address, kept in its Tag, in the browser.
        /// </summary>
        private void OpenLink(object sender, RoutedEventArgs e)
        {
            Process.Start((string)((Hyperlink)sender).Tag);
        }
    }
}
