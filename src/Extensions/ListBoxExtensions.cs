/*
 * Adds commands that reorder or sort a list box's items, working on the bound ItemsSource when
 * there is one and on Items otherwise.
 */
namespace Tidiness.Extensions
{
    using System.Collections;
    using System.Windows.Controls;

    internal static class ListBoxExtensions
    {
        public static int MoveSelectedItem (this ListBox listBox, int direction)
        {
            return listBox.SelectedIndex = ((IList)(listBox.ItemsSource ?? listBox.Items)).Move(listBox.SelectedIndex, direction);
        }

        public static void SortItemsAsc (this ListBox listBox)
        {
            // The selected item is saved and restored so the selection follows that item to its
            // new place after sorting.
            object selected = listBox.SelectedItem;
            ((IList)(listBox.ItemsSource ?? listBox.Items)).SortAsc();
            listBox.SelectedItem = selected;
        }

        public static void SortItemsDesc (this ListBox listBox)
        {
            object selected = listBox.SelectedItem;
            ((IList)(listBox.ItemsSource ?? listBox.Items)).SortDesc();
            listBox.SelectedItem = selected;
        }
    }
}
