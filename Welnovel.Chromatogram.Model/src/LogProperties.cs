/*
 * The changed properties of one journal entry, keyed by property name.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Свойства записи журнала</summary>
    [Serializable]
    [DataContract]
    public class LogProperties : IdItems<LogProperty>
    {
        /// <summary>Добавляет свойства</summary>
        public LogProperty Add(string name, string oldValue, string newValue)
        {
            // A repeated name keeps its earliest OldValue and moves to the end:
            // Add("Time","1","2") followed by Add("Time","2","3") leaves one item that goes from 1
            // to 3.
            for (var i = Count - 1; i >= 0; i--)
            {
                var property = this[i];
                if (property.Name != name) continue;
                oldValue = property.OldValue;
                RemoveAt(i);
                break;
            }

            var item = new LogProperty() { Name = name, OldValue = oldValue, NewValue = newValue };
            Add(item);
            return item;
        }
    }
}
