/*
 * Keeps per-column DataGrid layout settings in a form that XmlSerializer can store: display index,
 * width, visibility and a column id. The settings live in a collection keyed by that id. Width is
 * written through the string SWidth, because the DataGridLength property itself is excluded from
 * XML. Visibility can be bound to delegates so the same object reads and writes a column's live
 * state. Looking up an unknown id creates and appends a new entry, so reading the collection can
 * also grow it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.InterCom;
using Welnovel.Panel.InterCom.UI;


namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(DataGridLength))]
    public class ColumnStorage : NotifyPropertyChanged
    {
        private int _displayIndex;
        private DataGridLength _width = DataGridLength.SizeToHeader;
        private Visibility _visibility;
        private string _name;
        private Action<Visibility> _visibilitySetter;
        private Func<Visibility> _visibilityGetter;
        private bool _isInitialized;
        private string _columnId;

        public int DisplayIndex
        {
            get
            {
                return _displayIndex;
            }
            set
            {
                // Negative indices are clamped to zero, for example -3 is stored as 0.
                SetProperty(ref _displayIndex, Math.Max(0, value));
            }
        }
        public Visibility Visibility
        {
            get
            {
                // When a getter delegate is present, the stored field is bypassed and the
                // delegate's result is returned.
                if (VisibilityGetter != null)
                {
                    return VisibilityGetter();
                }

                return _visibility;
            }
            set
            {
                // A setter delegate takes the value instead of the field. Change notification is
                // raised on every set, even when the value is unchanged.
                if (VisibilitySetter != null)
                {
                    VisibilitySetter(value);
                }
                else
                {
                    _visibility = value;
                }

                RaisePropertyChanged("Visibility");
            }
        }

        public string VisibilitySetterPropertyName = "VisibilitySetter";
        public string VisibilityGetterPropertyName = "VisibilityGetter";

        [System.Xml.Serialization.XmlIgnore]
        public Action<Visibility> VisibilitySetter
        {
            get { return _visibilitySetter; }
            set { SetProperty(ref _visibilitySetter, value, () => VisibilitySetter); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Func<Visibility> VisibilityGetter
        {
            get { return _visibilityGetter; }
            set { SetProperty(ref _visibilityGetter, value, () => VisibilityGetter); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsInitialized
        {
            get { return _isInitialized; }
            set { SetProperty(ref _isInitialized, value); }
        }

        public string ColumnId
        {
            get { return _columnId; }
            set { SetProperty(ref _columnId, value); }
        }

        public string SWidth
        {
            get
            {
                // Formats with the invariant culture, so a saved width string reads back the same
                // on any locale.
                var converter = new DataGridLengthConverter();
                return converter.ConvertToString(null, CultureInfo.InvariantCulture, this.Width);
            }
            set
            {
                // A string the converter rejects is logged and Width keeps its previous value.
                try
                {
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(DataGridLength));
                    Width = (DataGridLength)converter.ConvertFromString(null, CultureInfo.InvariantCulture, value);
                }
                catch(Exception ex)
                {
                    EventsLogger.Error(this, ex, "{73d29128-7cbf-4344-95a9-3e9e5287b7b0}");
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public DataGridLength Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Only Value is checked, not UnitType, so a star width of 2000 becomes a pixel
                // width of 1280.
                if (value.Value > 1280)
                {
                    value = new DataGridLength(1280);
                }
                SetProperty(ref _width, value);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsFirstTimeStorage { get; set; }
    }

    [Serializable]
    public class ColumnStorages : ObservableCollection<ColumnStorage>
    {
        [System.ComponentModel.Browsable(false)]
        public ColumnStorage this[string columnId]
        {
            get
            {
                // Returns the first entry whose id matches. On a miss it appends a new entry with
                // DisplayIndex equal to the old Count and marks it as first-time storage. For
                // example, with three entries an unknown id gets index 3 and Count becomes 4. A
                // read of this indexer can therefore raise CollectionChanged.
                var rv = this.FirstOrDefault(cs => cs.ColumnId == columnId);
                if (rv != null)
                {
                    return rv;
                }
                rv = new ColumnStorage()
                {
                    ColumnId = columnId,
                    DisplayIndex = this.Count,
                    IsFirstTimeStorage = true
                };
                this.Add(rv);
                return rv;
            }
        }
    }
}
