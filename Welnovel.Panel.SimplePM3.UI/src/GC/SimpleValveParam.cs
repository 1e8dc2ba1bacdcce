/*
 * Holds a single valve time entry: Time is the value stored in the Param and Format is the numeric
 * format string used to display it. Both setters go through SetProperty, so SimpleValveParams can
 * observe edits.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.SimplePM3.UI.Properties;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    public class SimpleValveParam : NotifyPropertyChanged
    {
        private double _time;
        private string _format;

        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        public string Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value); }
        }
    }
}
