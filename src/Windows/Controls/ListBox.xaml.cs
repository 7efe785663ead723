/*
 * Wraps an inner WPF list box with add, edit, delete, move and sort buttons. Adding and editing
 * are handed to the owner through AddClicked and EditClicked, while delete, move and sort change
 * the list here and refresh the view. Every change to the inner item collection is announced
 * through ItemsUpdated.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Tidiness.Extensions;

namespace Tidiness.Windows.Controls
{
    public partial class ListBox : UserControl
    {
        public delegate void AddClickedHandler();
        public delegate void EditClickedHandler(object item);
        public delegate void ItemsUpdatedHandler(ItemCollection items);

        public event AddClickedHandler AddClicked;
        public event EditClickedHandler EditClicked;
        public event ItemsUpdatedHandler ItemsUpdated;

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(String), typeof(ListBox));

        public ListBox()
        {
            InitializeComponent();
            // Makes this control the binding source for its own XAML, such as Header.
            DataContext = this;
            ((INotifyCollectionChanged)items.Items).CollectionChanged += CollectionChanged;
        }

        private void AddItem(object sender, RoutedEventArgs e)
        {
            if (AddClicked != null)
            {
                AddClicked.Invoke();
            }
        }
        
        /// <summary>
        /// Does nothing unless a handler is attached and an item is selected.
        /// </summary>
        private void EditItem(object sender, RoutedEventArgs e)
        {
            if (EditClicked != null)
            {
                if (items.SelectedItem != null)
                {
                    EditClicked.Invoke(items.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Removes from ItemsSource when one is set, because WPF does not allow changing Items of a
        /// bound list; that source must implement IList. The removed item is then disposed if it is
        /// IDisposable, so no other code should keep using it.
        /// </summary>
        private void DeleteItem(object sender, RoutedEventArgs e)
        {
            object item = items.SelectedItem;
            if (item != null)
            {
                if (MessageBox.Show("Opravdu chcete smazat " + item.ToString() + "?", "Potvrzení", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    ((System.Collections.IList)((items.ItemsSource == null) ? Items : items.ItemsSource)).Remove(item);
                    if (item is IDisposable)
                    {
                        (item as IDisposable).Dispose();
                    }
                    Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Any exception from the move is swallowed, and then the refresh is skipped.
        /// </summary>
        private void MoveItemUp(object sender, RoutedEventArgs e)
        {
            try
            {
                items.MoveSelectedItem(-1);
                Items.Refresh();
            }
            catch (System.Exception) { }
        }

        private void MoveItemDown(object sender, RoutedEventArgs e)
        {
            try
            {
                items.MoveSelectedItem(1);
                Items.Refresh();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Refresh redraws the view after the extension has reordered the items.
        /// </summary>
        private void SortItemsAsc(object sender, RoutedEventArgs e)
        {
            items.SortItemsAsc();
            Items.Refresh();
        }

        private void SortItemsDesc(object sender, RoutedEventArgs e)
        {
            items.SortItemsDesc();
            Items.Refresh();
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemsUpdated != null)
            {
                ItemsUpdated.Invoke(items.Items);
            }
        }

        public String Header
        {
            get { return (String)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Lets owners reach the inner list directly, as EditDirectory does to set its ItemsSource.
        /// </summary>
        public System.Windows.Controls.ListBox InnerListBox
        {
            get { return items; }
        }

        public ItemCollection Items
        {
            get { return items.Items; }
        }
    }
}
