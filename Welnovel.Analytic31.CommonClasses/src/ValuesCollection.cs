/*
 * Keeps a sorted list of strings without duplicates, persisted through UniversalStorage as one
 * string built by Utils.ValuesToString and read back with Utils.StringToValues. Loading clears the
 * list and inserts each value in order. Additions are locked on the instance.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ValuesCollection : BasePropertyChanged, IUniversalStorageElement
    {
        public const string ItemsStr = "Items";

        public ValuesCollection(string key)
        {
            Key = key;
            Items = new ObservableCollection<string>();
        }

        /// <summary>
        /// While true, only forced additions change the list; loading always forces.
        /// </summary>
        public bool IsEdit { get; set; }

        private ObservableCollection<string> _items;

        public ObservableCollection<string> Items
        {
            get
            {
                return _items;
            }
            private set
            {
                _items = value;
                // Items is assigned only in the constructor, so this notification fires once;
                // later changes are reported by the ObservableCollection itself.
                OnPropertyChanged(ItemsStr);
            }
        }

        public string Key { get; private set; }

        public object DefaultValue
        {
            get
            {
                return "";
            }
        }

        public object CurrentValue
        {
            get
            {
                return Utils.ValuesToString(this.Items);
            }
            set
            {
                ValuesFromString(value as string);
            }
        }

        private void ValuesFromString(string value)
        {
            var collection = Utils.StringToValues(value);
            lock (this)
            {
                Items.Clear();
                foreach (var str in collection)
                {
                    this.AddToItems(str, true);
                }
            }
        }

        public void AddToItems(string value, bool force)
        {
            if (IsEdit && !force)
            {
                return;
            }

            lock (this)
            {
                // Finds the first item that sorts after value by ordinal comparison and inserts
                // before it; an equal item ends the call. Example: with a and c, adding b stops at
                // c with i = 1 and gives a, b, c; adding d runs past the end and is appended.
                int i = 0;
                foreach (var item in Items)
                {
                    var res = string.CompareOrdinal(item, value);
                    if (res == 0)
                    {
                        return;
                    }
                    if (res > 0)
                    {
                        break;
                    }
                    i++;
                }
                if (i < Items.Count)
                {
                    Items.Insert(i, value);
                    return;
                }
                Items.Add(value);
            }
        }

        
        public System.Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        /// <summary>
        /// Without ValueFunc, DefaultValue is passed to CurrentValue, which clears Items and
        /// refills them from its conversion.
        /// </summary>
        public void Refresh()
        {
            var func = ValueFunc;
            var val = DefaultValue;
            if (func != null)
            {
                val = func(this);
            }
            CurrentValue = val;
        }
    }
}
