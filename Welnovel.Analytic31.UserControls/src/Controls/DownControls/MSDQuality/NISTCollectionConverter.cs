/*
 * Expands a Triangle into one selectable wrapper per NIST component, so a list can show
 * radio-style choices tied to the triangle's CandidateNumber. Each wrapper holds its zero-based
 * position and the triangle it came from. Its checked state is taken from CandidateNumber once, at
 * construction, and checking a wrapper writes its position back into the triangle.
 */
using System;
using System.Collections.Generic;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Controls.Common;
using System.Globalization;
using Welnovel.Analytic31.CommonClasses;
using BasePropertyChanged = Welnovel.Analytic31.CommonClasses.BasePropertyChanged;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality
{
    public class NISTCollectionConverter : ValueConverter
    {
        public static NISTCollectionConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new NISTCollectionConverter());
            }

        }
        private static NISTCollectionConverter _instance;

        public override object Convert(object value,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
        {
            var triangle = value as Triangle;
            var res = new List<NISTWrapper>();

            // A non-Triangle or null value, or a triangle without components, yields an empty list
            // rather than null, so the bound list simply shows nothing.
            if (triangle == null)
            {
                return res;
            }

            var components = triangle.Components;

            if (components == null)
            {
                return res;
            }

            // Position follows the enumeration order of Components: with three components and
            // CandidateNumber 1, only the second wrapper starts checked.
            var i = 0;

            foreach (var component in components)
            {
                var wrapper = new NISTWrapper(component, i, triangle);
                res.Add(wrapper);
                i++;
            }
            return res;
        }

        public NISTCollectionConverter()
        {
        }
    }

    public class NISTWrapper : BasePropertyChanged
    {
        Triangle _triangle;
        readonly int _number;
        private bool _isChecked;

        public NISTWrapper(NISTComponent component, int number, Triangle triangle)
        {
            _triangle = triangle;
            Component = component;
            _number = number;
            _isChecked = triangle.CandidateNumber == number;
        }

        public NISTComponent Component { get; private set; }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // Unchecking does not clear CandidateNumber; only a wrapper being checked changes
                // the triangle.
                if (_isChecked)
                {
                    _triangle.CandidateNumber = _number;
                }
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
