/*
 * Stores named settings as a dictionary and raises SettingChanged when a value is replaced through
 * the indexer. Lock freezes the key set, so Add, Clear and Remove then throw, while values can
 * still change. These members hide the Dictionary ones, so calls through a Dictionary or
 * IDictionary reference skip both the lock and the event.
 */
namespace Tidiness.Variables
{
    using System;
    using System.Collections.Generic;

    public class Group : Dictionary<string, object>
    {
        public delegate void SettingChangedHandler (SettingChangedEventArgs e);

        public event SettingChangedHandler SettingChanged;
        private bool locked;

        public Group (string name, int capacity)
            : base(capacity)
        {
            Name = name;
        }

        public void Lock ()
        {
            locked = true;
        }

        public T Get<T> (string key)
        {
            return (T)this[key];
        }

        public new object this[string key]
        {
            get { return base[key]; }
            set
            {
                // Reading this[key] first makes an unknown key throw KeyNotFoundException, so new
                // keys must come through Add. The == test compares references, so setting a boxed
                // int 5 over another boxed 5 still raises the event.
                if (this[key] == value)
                {
                    return;
                }

                SettingChangedEventArgs args = new SettingChangedEventArgs
                {
                    Group = this,
                    Setting = key,
                    OldValue = this[key],
                    NewValue = value
                };

                base[key] = value;

                // The event fires after the store, so handlers already see NewValue in the group.
                OnSettingChanged(args);
            }
        }

        private void OnSettingChanged (SettingChangedEventArgs e)
        {
            if (SettingChanged != null)
            {
                SettingChanged(e);
            }
        }

        public new void Add (string key, object value)
        {
            if (locked)
            {
                throw new NotSupportedException("Group was locked.");
            }

            base.Add(key, value);
        }

        public new void Clear ()
        {
            if (locked)
            {
                throw new NotSupportedException("Group was locked.");
            }

            base.Clear();
        }

        public new bool Remove (string key)
        {
            if (locked)
            {
                throw new NotSupportedException("Group was locked.");
            }

            return base.Remove(key);
        }

        public string Name { get; set; }
    }
}
