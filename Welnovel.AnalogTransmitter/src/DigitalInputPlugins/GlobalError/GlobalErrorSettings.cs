/*
 * Holds the alarm target, a bit and a bus channel, which the processor reads on every input
 * update. Both setters go through SetProperty with their property name, and the processor watches
 * PropertyChanged to clear a bit it raised earlier.
 */
using System.Windows.Controls;
using System.Xml.Serialization;

using Welnovel.AnalogTransmitter.DataProvider.Helpers;
using Welnovel.Panel.Common.Helpers;
using NotifyPropertyChanged = Welnovel.AnalogTransmitter.DataProvider.Helpers.NotifyPropertyChanged;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins.GlobalError
{
    /// <summary>
    /// Target for the alarm: which bit on which bus channel. The defaults are Bit0 on channel 0.
    /// </summary>
    public class GlobalErrorSettings : NotifyPropertyChanged
    {
        public GlobalErrorSettings()
          
        {
 
        }


        #region Bit

        public const string BitPropertyName = "Bit";
        private Bits _bit = Bits.Bit0;

        public Bits Bit
        {
            get
            {
                return this._bit;
            }

            set
            {
                // The processor copies Bit before Channel, so its change handler runs once with
                // the new bit and the old channel.
                SetProperty(ref this._bit, value, BitPropertyName);
            }
        }

        #endregion

        #region Channel

        public const string ChannelPropertyName = "Channel";
        /// <summary>
        /// Left at 0 by default; a channel with no bus makes every write a no-op.
        /// </summary>
        private int _channel;

        public int Channel
        {
            get
            {
                return this._channel;
            }

            set
            {
                SetProperty(ref this._channel, value, ChannelPropertyName);
            }
        }

        #endregion

    }
}
