/*
 * A user control for entering a directory path by typing, dropping, pasting or choosing it in a
 * folder dialog, with the result held in the Directory dependency property. Dropping and pasting
 * both go through the static PasteDirectory, which other code can also call with its own action.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Tidiness.Windows.Controls
{
    public partial class DirectoryBox : UserControl
    {
        /// <summary>
        /// BrowseVisible defaults to true; Directory and ToolTip have no default and start null.
        /// </summary>
        public static readonly DependencyProperty BrowseVisibleProperty = DependencyProperty.Register("BrowseVisible", typeof(bool), typeof(DirectoryBox), new PropertyMetadata(true));
        public static readonly DependencyProperty DirectoryProperty = DependencyProperty.Register("Directory", typeof(String), typeof(DirectoryBox));
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(String), typeof(DirectoryBox));

        /// <summary>
        /// Only the inner content gets this control as DataContext, so the XAML inside binds to its
        /// own properties while the control keeps the DataContext inherited from its parent.
        /// </summary>
        public DirectoryBox()
        {
            InitializeComponent();
            ((FrameworkElement)Content).DataContext = this;
        }

        /// <summary>
        /// Pushes the typed text to the bound source when Enter is pressed.
        /// </summary>
        private void UpdateSourceDirectory(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                directory.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Uses the file-drop list, or without one the text as a single path, and returns if
        /// neither exists. The action runs only for existing directories. With onlyFirst the loop
        /// stops after the first entry even when it is not a directory, so dropping a file followed
        /// by a folder changes nothing.
        /// </summary>
        public static void PasteDirectory(IDataObject data, Action<DirectoryInfo> action, bool onlyFirst = false)
        {
            String[] files = null;
            if ((files = data.GetData(DataFormats.FileDrop) as String[]) == null)
            {
                files = new String[] { data.GetData(DataFormats.UnicodeText, true) as String };
                if (files[0] == null) { return; }
            }
            foreach (String directory in files)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(directory);
                if (dirInfo.Exists)
                {
                    action(dirInfo);
                }
                if (onlyFirst) { break; }
            }
        }

        private void PasteDirectory(IDataObject data)
        {
            PasteDirectory(data, (DirectoryInfo dirInfo) =>
            {
                Directory = dirInfo.FullName;
            }, onlyFirst: true);
        }

        private void PasteDirectory(object sender, DragEventArgs e)
        {
            PasteDirectory(e.Data);
        }

        private void PasteDirectory(object sender, ExecutedRoutedEventArgs e)
        {
            PasteDirectory(Clipboard.GetDataObject());
        }

        /// <summary>
        /// Offers the copy effect only when files are dragged.
        /// </summary>
        private void SetDragEffect(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sets Directory and returns the chosen path; on cancel returns null and leaves Directory
        /// unchanged.
        /// </summary>
        public String Browse()
        {
            System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog();
            if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return (Directory = fb.SelectedPath);
            }             
            return null;
        }

        private void Browse(object sender, RoutedEventArgs e)
        {
            Browse();
        }

        public bool BrowseVisible
        {
            get { return (Boolean)GetValue(BrowseVisibleProperty); }
            set { SetValue(BrowseVisibleProperty, value); }
        }

        public String Directory
        {
            get { return (String)GetValue(DirectoryProperty); }
            set { SetValue(DirectoryProperty, value); }
        }

        public String ToolTip
        {
            get { return (String)GetValue(ToolTipProperty); }
            set { SetValue(ToolTipProperty, value); }
        }
    }
}
