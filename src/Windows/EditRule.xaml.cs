using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Tidiness.Classes.Rules;

namespace Tidiness.Windows
{
    public partial class EditRule : Window
    {
        private Rule source;

        /// <summary>
        /// An existing rule is edited through a clone and written back only on confirm; without one
        /// the dialog adds a new rule.
        /// </summary>
        public EditRule(Rule rule)
        {
            source = rule;
            Rule = (rule == null) ? new Rule() : rule.Clone();
            // Must precede InitializeComponent so bindings resolve against this object.
            DataContext = Rule;
            InitializeComponent();
            if (source == null)
            {
                Title = "Přidat pravidlo";
                Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Tidiness;component/Windows/Images/plus.png"));
                edit.Content = "Přidat";
                edit.ToolTip = "Přidá pravidlo.";
            }
            rename.Checked += ActionChanged;
            rename.Unchecked += ActionChanged;
            ActionChanged(null, null);
        }

        public Rule Rule { get; private set; }

        /// <summary>
        /// A rename takes new text for the name, not a folder, so there is nothing to browse for.
        /// </summary>
        private void ActionChanged(object sender, RoutedEventArgs e)
        {
            argument.BrowseVisible = rename.IsChecked != true;
        }

        private static bool UpdateSource(FrameworkElement control, DependencyProperty property)
        {
            BindingExpression bindingExpression = control.GetBindingExpression(property);
            bindingExpression.UpdateSource();
            return bindingExpression.HasError;
        }

        public void Edit(object sender, RoutedEventArgs e)
        {
            // Every field is pushed, so that each invalid one shows its error at once, in the order
            // Rule's setters need: ExpressionType before Expression, Action before Argument.
            bool hasError = UpdateSource(name, TextBox.TextProperty)
                | UpdateSource(fileMask, ToggleButton.IsCheckedProperty)
                | UpdateSource(regExp, ToggleButton.IsCheckedProperty)
                | UpdateSource(expression, ComboBox.TextProperty)
                | UpdateSource(move, ToggleButton.IsCheckedProperty)
                | UpdateSource(copy, ToggleButton.IsCheckedProperty)
                | UpdateSource(rename, ToggleButton.IsCheckedProperty)
                | UpdateSource(argument, Controls.DirectoryBox.DirectoryProperty)
                | UpdateSource(caseSensitive, ToggleButton.IsCheckedProperty)
                | UpdateSource(overwriting, ToggleButton.IsCheckedProperty)
                | UpdateSource(final, ToggleButton.IsCheckedProperty);
            if (hasError) { return; }
            if (source != null)
            {
                // Copied back only after all fields validate.
                source.CopyFrom(Rule);
            }
            DialogResult = true;
            Close();
        }
    }
}
