using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    [Serializable]
    public class ColumnStorages : ObservableCollection<ColumnStorage>
    {
        /// <summary>
        /// Gets or sets specified column storage
        /// </summary>
        /// <param name="columnName">Name of the column - serving as a key</param>
        /// <returns>
        /// Column storage
        /// </returns>
        public ColumnStorage this[string columnName]
        {
            get
            {
                // Lookup is by exact, case-sensitive name. A null name matches an entry whose Name
                // is null.
                ColumnStorage value = this.FirstOrDefault(cs => cs.Name == columnName);
                // if there is no any in collection, add it
                if (value == null)
                {
                    // The getter adds a missing entry, so reading an unknown name grows the
                    // collection. The new column gets the next display index, e.g. 3 when three
                    // entries exist.
                    value = new ColumnStorage { Name = columnName, DisplayIndex = this.Count, IsFirstTimeStorage = true };
                    Add(value);
                }

                return value;
            }
        }
    }
}
