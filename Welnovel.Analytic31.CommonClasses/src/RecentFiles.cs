/*
 * Keeps file paths in most-recent-first order, capped at MaxValues, and persists them as a storage
 * element whose CurrentValue is the list serialized to a Base64 string. AddValue moves a path to
 * the front and trims the tail. Refresh takes its value from ValueFunc, or null when ValueFunc is
 * unset, and passes it through the CurrentValue setter. That setter clears the list on empty input
 * and starts a new empty list when deserialization fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class RecentFiles : BasePropertyChanged, IUniversalStorageElement
    {
        private int _maxValues;

        private List<string> _files = new List<string>();

        public int MaxValues
        {
            get { return _maxValues; }
            set
            {
                // A negative limit becomes 0, which empties the list at the trim that follows.
                _maxValues = value < 0 ? 0 : value;
                SetupCount();
                OnPropertyChanged("MaxValues");
            }
        }

        public IEnumerable<string> Files
        {
            get { return _files; }
        }

        public RecentFiles(string key)
        {
            Key = key;
        }

        private void SetupCount()
        {
            int maxCount = MaxValues;
            // Trimming removes from the end, so the oldest entries go first; for example, 7 files
            // with MaxValues 5 lose the last two.
            while (_files.Count > maxCount)
                _files.Remove(_files.Last());
        }

        public void AddValue(string value)
        {
            if (string.IsNullOrEmpty(value) || value == "This chromatogram is need to be saved")
                return;
            // Removing the path before inserting it keeps each path once, so re-adding an existing
            // path moves it to index 0 instead of duplicating it.
            _files.Remove(value);
            _files.Insert(0, value);
            // Until MaxValues is raised above its initial 0, this trim removes every added path.
            SetupCount();
        }

        #region IUniversalStorageElement

        public string Key { get; private set; }

        public object DefaultValue
        {
            get { return null; }
        }

        public object CurrentValue
        {
            get
            {
                return _files.SerializeToBase64String();
            }
            set
            {
                var str = value as string;
                if (string.IsNullOrEmpty(str))
                    _files.Clear();

                else
                {
                    try
                    {
                        _files = str.DeserializeFromBase64String<List<string>>();
                        // A stored list longer than the current MaxValues is cut down here.
                        SetupCount();
                    }
                    catch (Exception ex)
                    {
                        StaticLog.Log(ex,false);
                        _files =new List<string>();
                    }
                      
                }
            }
        }

        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        public void Refresh()
        {
            var vf = ValueFunc;
            object value = DefaultValue;
            if (vf != null)
                value = vf(this);
            CurrentValue = value;
        }

        #endregion
    }
}
