/*
 * A dialog for adding or editing a Directory and its rules. For an existing directory it edits a
 * copy and writes it back with CopyFrom only on confirmation, so cancelling leaves the original
 * unchanged; without an original it runs in add mode with its own title, icon and button text. The
 * edited object lives in the window's resources under "directory" and is also the DataContext.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Tidiness.Classes;
using Tidiness.Classes.Rules;
using Tidiness.Variables;

namespace Tidiness.Windows
{
    public partial class EditDirectory : Window
    {
        private Directory source;

        /// <summary>
        /// With copy, source keeps the original and a new Directory built from it is edited;
        /// otherwise the given object is edited directly and source stays null. Both are set before
        /// InitializeComponent so they exist when the XAML bindings are created.
        /// </summary>
        private void Constructor(Directory directory = null, Boolean copy = true)
        {
            if (copy)
            {
                source = directory;
                Directory = new Directory(directory);
            }
            else
            {
                Directory = directory;
            }
            DataContext = Directory;
            InitializeComponent();
            if (source == null)
            {
                Title = "Přidat složku";
                Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Tidiness;component/Windows/Images/plus.png"));
                edit.Content = "Přidat";
                edit.ToolTip = "Přidá složku.";
            }
            rules.InnerListBox.ItemsSource = Directory.Rules;
        }

        public EditDirectory(Directory directory = null)
        {
            Constructor(directory);
        }

        /// <summary>
        /// A name or path that its setter rejects is left at its default; because the object is
        /// edited directly, the dialog opens in add mode.
        /// </summary>
        public EditDirectory(String name, String path)
        {
            Directory directory = new Directory();
            try { directory.Name = name; }
            catch (Exception) { }
            try { directory.Path = path; }
            catch (Exception) { }
            Constructor(directory, false);
        }

        /// <summary>
        /// The rule is added only when the rule dialog returns true.
        /// </summary>
        private void AddRule()
        {
            EditRule editRule = new EditRule(null);
            editRule.Owner = this;
            var dialogResult = editRule.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                Directory.Rules.Add(editRule.Rule);
                rules.Items.Refresh();
            }
        }

        /// <summary>
        /// Edits the rule object itself and refreshes the list whatever the dialog returns.
        /// </summary>
        private void EditRule(object item)
        {
            Rule rule = (Rule)item;
            EditRule editRule = new EditRule(rule);
            editRule.Owner = this;
            editRule.ShowDialog();
            rules.Items.Refresh();
        }

        public Directory Directory
        {
            get { return Resources["directory"] as Directory; }
            private set { Resources["directory"] = value; }
        }

        /// <summary>
        /// All four bindings are updated even after one fails, so every invalid field shows its
        /// error, and any error keeps the dialog open. Otherwise the copy is written back in edit
        /// mode and the caller of ShowDialog receives true.
        /// </summary>
        public void Edit(object sender, RoutedEventArgs e)
        {
            bool hasError = false;
            Dictionary<FrameworkElement, DependencyProperty> controls = new Dictionary<FrameworkElement, DependencyProperty>(4){
                { name, System.Windows.Controls.TextBox.TextProperty },
                { path, Controls.DirectoryBox.DirectoryProperty },
                { temporary, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty },
                { recursively, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty }
            };
            foreach (var control in controls)
            {
                var bindingExpression = control.Key.GetBindingExpression(control.Value);
                bindingExpression.UpdateSource();
                if (bindingExpression.HasError)
                {
                    hasError = true;
                }
            }
            if (hasError) { return; }
            if (source != null)
            {
                source.CopyFrom(Directory);
            }
            DialogResult = true;
            Close();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
