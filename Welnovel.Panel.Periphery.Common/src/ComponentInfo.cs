/*
 * Describes one measured component (name, channel name, a standard string, and a concentration
 * given as value and delta), with every setter raising change notifications through SetProperty
 * from the shared base.
 */
using System;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Periphery.Common.Properties;

namespace Welnovel.Panel.Periphery.Common
{
    [Serializable]
    public class ConcentrationInfo : NotifyPropertyChanged
    {
        private double _value;
        private double _delta;

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }
        public double Delta
        {
            get { return _delta; }
            set { SetProperty(ref _delta, value); }
        }
    }

    [Serializable]
    public class ComponentInfo : NotifyPropertyChanged
    {
        private string _name;
        private string _channelName;
        private string _standard;
        private ConcentrationInfo _concentration;

        /// <summary>
        /// Builds a new object on each access with the localized default name and channel, so
        /// callers can edit the result without affecting later defaults.
        /// </summary>
        public static ComponentInfo Default
        {
            get
            {
                return new ComponentInfo()
                {
                    Name = Resources.ComponentInfo_Default_ComponentName,
                    ChannelName = Resources.ComponentInfo_Default_ComponentChannelName,
                };
            }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public ConcentrationInfo Concentration
        {
            // Created on first read, so reads never return null; assigning null is allowed, and
            // the next read then supplies a fresh zero value and delta.
            get { return _concentration ?? (_concentration = new ConcentrationInfo()); }
            set { SetProperty(ref _concentration, value); }
        }
        public string ChannelName
        {
            get { return _channelName; }
            set { SetProperty(ref _channelName, value); }
        }
        public string Standard
        {
            get { return _standard; }
            set { SetProperty(ref _standard, value); }
        }
    }
}
