/*
 * Presents the integrable channels of a chromatogram as a bindable list of name and brush pairs.
 * The list is built lazily on first enumeration and dropped whenever the chromatogram's Channels
 * collection changes. A Reset notification then tells bound controls to enumerate again. Each
 * constructed instance also becomes the static Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.UI.Helpers
{
    public class DetectorsPresenter : IEnumerable<DetectorPresenter>, INotifyCollectionChanged
    {
        private IEnumerable<DetectorPresenter> _detectors;
        private readonly Model.Chromatogram _chromatogram;
        /// <summary>
        /// Holds the most recently constructed presenter; each new instance overwrites it.
        /// </summary>
        private static DetectorsPresenter _current;

        public static DetectorsPresenter Current
        {
            get { return _current; }
        }

        public DetectorsPresenter(Model.Chromatogram chromatogram)
        {
            _chromatogram = chromatogram;
            _chromatogram.Channels.CollectionChanged += (s, e) => Reset();
            _current = this;
        }

        public IEnumerator<DetectorPresenter> GetEnumerator()
        {
            if (_detectors == null)
            {
                // The query is deferred, so each enumeration re-reads the channels and creates new
                // DetectorPresenter objects; a null Color extra gives a black brush.
                _detectors =
                    from ch in _chromatogram.Channels where ch.IsIntegrable
                    select new DetectorPresenter
                    {
                        Name = ch.Name,
                        Foreground = new SolidColorBrush(ch.Extras["Color"] == null ? Colors.Black : ((int)ch.Extras["Color"].Value).ToColor())
                    };
            }
            return _detectors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Reset()
        {
            // Clearing the field makes the next GetEnumerator rebuild the query before listeners
            // re-read it.
            _detectors = null;
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;        
    }

    public class DetectorPresenter : INotifyPropertyChanged
    {
        private string _name;
        private Brush _foreground;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                PropertyChanged.Raise(this, "Name");
            }
        }

        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                PropertyChanged.Raise(this, "Foreground");
            }
        }
    }

    internal static class ColorExtension
    {
        public static Color ToColor(this int integer)
        {
            // Unpacks an ARGB integer one byte at a time, and masking with 255 keeps each byte in
            // range even for negative values. For example, -16776961 (0xFF0000FF) gives A 255, R
            // 0, G 0, B 255.
            return new Color
            {
                A = Convert.ToByte((integer >> 24) & 255),
                R = Convert.ToByte((integer >> 16) & 255),
                G = Convert.ToByte((integer >> 8) & 255),
                B = Convert.ToByte(integer & 255)
            };
        }
    }
}
