/*
 * Exposes one report table column as a group of FastReport text objects (header, data cell, total
 * and extra total), so its caption, display formats, visibility flags and width can be edited as
 * one unit with change notifications. The data object is required: the constructor reads its name
 * and its enclosing DataBand, and Width, Format and Id all depend on it. Widths are stored on the
 * objects scaled by that band's indent. Header, total and extra total are optional and are skipped
 * wherever they are null.
 */
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using FastReport;
using FastReport.Format;
using System;
using System.Linq;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("Id = {Id}; Name = {Name}")]
    public class ColumnWrapper : NotifyPropertyChanged
    {
        private readonly TextObject _header;
        private readonly TextObject _data;
        private readonly TextObject _total;
        private readonly TextObject _totalEx;

        /// <summary>
        /// Scale factor between the Width value and the stored object widths. It stays 1 unless the
        /// data object sits inside a DataBand, whose Indent then replaces it in the constructor.
        /// </summary>
        private readonly float _indent = 1.0f;

        private bool _isVisible = true;
        private bool _totalIsVisible = true;

        public string Id { get; private set; }

        /// <summary>
        /// Caption of the column: the header text when there is a header, otherwise the data
        /// object's Tag, otherwise null. The setter writes to the same place the getter reads from.
        /// </summary>
        public string Name
        {
            get 
            {
                if (_header != null)
                    return _header.Text;
                if (_data != null)
                    return _data.Tag;
                return null;
            }
            set
            {
                if (_header == null)
                {
                    if (_data != null)
                        _data.Tag = value;
                }
                else
                    _header.Text = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Text
        {
            get
            {
                if (_data != null)
                    return _data.Text;
                return null;
            }
        }

        /// <summary>
        /// Only a CustomFormat is read back; any other format type on the data object gives null.
        /// The setter always replaces the format with a new CustomFormat and relies on the data
        /// object being present, which the constructor ensures.
        /// </summary>
        public string Format
        {
            get
            {
                if (_data != null)
                {
                    var f = _data.Format as CustomFormat;
                    if (f != null)
                        return f.Format;
                }
                return null;
            }
            set
            {
                _data.Format = new CustomFormat { Format = value };
                RaisePropertyChanged("Format");
            }
        }

        public string TotalFormat
        {
            get
            {
                if (_total != null)
                {
                    var f = _total.Format as CustomFormat;
                    if (f != null)
                        return f.Format;
                }
                return null;
            }
            set
            {
                if (_total != null)
                    _total.Format = new CustomFormat { Format = value };
                RaisePropertyChanged("TotalFormat");
            }
        }

        public string TotalExFormat
        {
            get
            {
                if (_totalEx != null)
                {
                    var f = _totalEx.Format as CustomFormat;
                    if (f != null)
                        return f.Format;
                }
                return null;
            }
            set
            {
                if (_totalEx != null)
                    _totalEx.Format = new CustomFormat { Format = value };
                RaisePropertyChanged("TotalExFormat");
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                SetProperty(ref _isVisible, value, "IsVisible");
            }
        }

        public bool TotalIsVisible
        {
            get
            {
                return _totalIsVisible;
            }
            set
            {
                SetProperty(ref _totalIsVisible, value, "TotalIsVisible");
            }
        }

        /// <summary>
        /// The getter returns NaN when IsValid is false; otherwise it copies the data width onto
        /// header and total and returns it divided by the indent. With indent 2 and a data width of
        /// 100 the result is 50, and setting 30 stores 60 on each present object. A value within
        /// float.Epsilon of zero leaves all widths untouched and raises no notification, while an
        /// invalid column still raises one.
        /// </summary>
        public float Width
        {
            get
            {
                if (!IsValid)
                    return float.NaN;
                var w = _data.Width;
                if (_header != null)
                    _header.Width = w;
                if (_total != null)
                    _total.Width = w;
                return w / _indent;
            }
            set
            {
                if (IsValid)
                {
                    var w = value * _indent;
                    if (Math.Abs(value) < float.Epsilon)
                        return;
                    if (_header != null)
                        _header.Width = w;
                    if (_data != null)
                        _data.Width = w;
                    if (_total != null)
                        _total.Width = w;
                    if (_totalEx != null)
                        _totalEx.Width = w;
                }
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// True when there is a data object but no header, or when both exist with different
        /// parents. A missing data object, or a header and data object under the same parent, makes
        /// it false.
        /// </summary>
        internal bool IsValid
        {
            get
            {
                if (_header == null && _data != null)
                    return true;
                if (_header == null || _data == null)
                    return false;
                if (Equals(_header.Parent, _data.Parent))
                    return false;
                return true;
            }
        }

        public TextObject Header
        {
            get
            {
                return _header;
            }
        }

        public TextObject Data
        {
            get
            {
                return _data;
            }
        }

        public TextObject Total
        {
            get
            {
                return _total;
            }
        }

        public TextObject TotalEx
        {
            get
            {
                return _totalEx;
            }
        }

        /// <summary>
        /// Prefers the data object's Tag; when that is null or empty it falls back to the header's
        /// Tag, or to null if there is no header.
        /// </summary>
        public string Description
        {
            get
            {
                return string.IsNullOrEmpty(Data.Tag) ? (Header == null ? null : Header.Tag) : Data.Tag;
            }
        }

        /// <summary>
        /// Data is dereferenced here, so a null data argument fails construction; header, total and
        /// totalEx may be null.
        /// </summary>
        public ColumnWrapper(TextObject header, TextObject data, TextObject total, TextObject totalEx)
        {
            _header = header;
            var parent = data.FindParent<DataBand>();
            if (parent != null)
                _indent = parent.Indent;
            _data = data;
            _total = total;
            _totalEx = totalEx;

            // Id is the data object name without its first two characters, e.g. "tdArea" gives
            // "Area"; a name shorter than two characters gives an empty string.
            Id = new string(_data.Name.Skip(2).ToArray());
        }
    }
}
