using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    /// <summary>
    /// Persisted through XmlSerializer inside user settings. Width is XmlIgnore'd, so the layout
    /// width round-trips only through the SWidth string.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DataGridLength))]
    public class ColumnStorage : NotifyPropertyChanged
    {
        #region private fields

        private int _displayIndex;
        private Visibility _visibility;
        private string _name;
        private DataGridLength _width = DataGridLength.Auto;
        private double _dWidth;
        private bool _isAuto = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the column number
        /// </summary>
        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                SetProperty(ref _displayIndex, value, "DisplayIndex");
            }
        }

        /// <summary>
        /// Gets or sets a visibility
        /// </summary>
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                SetProperty(ref _visibility, value, "Visibility");
            }
        }

        /// <summary>
        /// Gets or sets a name of the column
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        /// <summary>
        /// Gets or sets a column width
        /// </summary>
        public string SWidth
        {
            // Uses the invariant culture so a saved value such as "120" or "Auto" reads back the
            // same under any regional format.
            get
            {
                var c = new DataGridLengthConverter();
                return c.ConvertToString(null, CultureInfo.InvariantCulture, Width);
            }
            set
            {
                // An unparsable stored string is swallowed and Width keeps its previous value,
                // Auto for a fresh instance.
                try
                {
                    var c = new DataGridLengthConverter();
                    Width = (DataGridLength)c.ConvertFromString(null, CultureInfo.InvariantCulture, value);
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets or sets a column width
        /// </summary>
        [XmlIgnore]
        public DataGridLength Width
        {
            get
            {
                return _width;
            }
            set
            {
                // 1280 horizontal screen resulution max count
                if (value.Value > 1280d)
                {
                    value = new DataGridLength(1280d);
                }

                SetProperty(ref _width, value, "Width");
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether this is a first time storage
        /// </summary>
        [XmlIgnore]
        public bool IsFirstTimeStorage
        {
            get;
            set;
        }
        #endregion
    }
}
