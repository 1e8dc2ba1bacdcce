/*
 * Holds the four wash counts that Engine copies into the autosampler analysis program before each
 * injection: washes of the wash port and of the injection port, each before and after injection.
 * Each setter raises a change notification through SetProperty. No range is enforced here, so any
 * integer, including a negative one, reaches the program unchanged. Settings supplies a new Mode
 * when none has been set, so every count then starts at zero.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace EvrelioAutosampler
{
    /// <summary>
    /// Work mode
    /// </summary>
    [Serializable]
    public class Mode : NotifyPropertyChanged
    {
        /// <summary>
        /// All four counts default to 0, meaning no washes until they are configured.
        /// </summary>
        private int _washPortWashesBeforeInjection;
        private int _washPortWashesAfterInjection;
        private int _injectionPortWashesBeforeInjection;
        private int _injectionPortWashesAfterInjection;

        /// <summary>
        /// Gets or sets WashPortWashesBeforeInjection
        /// </summary>
        public int WashPortWashesBeforeInjection
        {
            get { return _washPortWashesBeforeInjection; }
            set { SetProperty(ref _washPortWashesBeforeInjection, value, () => WashPortWashesBeforeInjection); }
        }

        /// <summary>
        /// Gets or sets WashPortWashesAfterInjection
        /// </summary>
        public int WashPortWashesAfterInjection
        {
            get { return _washPortWashesAfterInjection; }
            set { SetProperty(ref _washPortWashesAfterInjection, value, () => WashPortWashesAfterInjection); }
        }

        /// <summary>
        /// Gets or sets InjectionPortWashesBeforeInjection
        /// </summary>
        public int InjectionPortWashesBeforeInjection
        {
            get { return _injectionPortWashesBeforeInjection; }
            set { SetProperty(ref _injectionPortWashesBeforeInjection, value, () => InjectionPortWashesBeforeInjection); }
        }

        /// <summary>
        /// Gets or sets InjectionPortWashesAfterInjection
        /// </summary>
        public int InjectionPortWashesAfterInjection
        {
            get { return _injectionPortWashesAfterInjection; }
            set { SetProperty(ref _injectionPortWashesAfterInjection, value, () => InjectionPortWashesAfterInjection); }
        }

    }
}
