/*
 * Exchanges post-run extension settings in a packet with fixed M, P and C header bytes. It turns
 * the scaled integers on the wire into doubles for binding. Serialize handles both directions:
 * with a ReaderWrapper the setter lambdas divide raw values down and assign the properties,
 * otherwise the getter lambdas multiply them up for output. The layout is PostRunTime followed by
 * three channel flows, channel 3 first. Updated fires once after a complete read.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class PostRunExtendPacket : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x33;

        #region Field
        private uint _postRunTime;
        private double _postRunTemperature;
        private double _channel3Flow, _channel1Flow, _channel2Flow;

        public string PostRunTimePropertyName = "PostRunTime";
        public string PostRunTemperaturePropertyName = "PostRunTemperature";
        public string Channel3FlowPropertyName = "Channel3Flow";
        public string Channel1FlowPropertyName = "Channel1Flow";
        public string Channel2FlowPropertyName = "Channel2Flow";
        #endregion //Field

        #region Event
        public event EventHandler Updated;
        #endregion //Event


        #region IPacket
        byte IPacket.M { get { return M;} }
        byte IPacket.P { get { return P;} }
        byte IPacket.C { get { return C;} }
        public byte MaxLength
        {
            get { return this.Length(); }
        }
        #endregion


        #region IBinarySerializable
        void IBinarySerializable.Serialize(Wrapper wrapper)
        {
            #region PostRunTime
            // The time travels unscaled as a 32-bit value and comes first in the body.
            wrapper.AsUInt32(() => { return PostRunTime; }, (u) => { PostRunTime = u; });
            #endregion //PostRunTime
            #region Channel3Flow
            // Flows travel as hundredths in a 16-bit field. For example, 1.25 goes out as 125, and
            // a received 125 comes back as 1.25, so the field spans 0 to 655.35 in steps of 0.01.
            wrapper.AsUInt16(() => { return Channel3Flow * 100d; }, d => Channel3Flow = d / 100d);
            #endregion //Channel3Flow
            #region Channel1Flow
            // Channel 1 follows channel 3 here. Keep this order, because it is the byte order.
            wrapper.AsUInt16(() => { return Channel1Flow * 100d; }, d => Channel1Flow = d / 100d);
            #endregion //Channel1Flow
            #region Channel2Flow
            wrapper.AsUInt16(() => { return Channel2Flow * 100d; }, d => Channel2Flow = d / 100d);
            #endregion //Channel2Flow

            // Updated is raised only for reads, after all four values are set.
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }
        #endregion //IBinarySerializable

        public uint PostRunTime
        {
            get { return _postRunTime; }
            set { SetProperty(ref _postRunTime, value, PostRunTimePropertyName); }
        }

        public double PostRunTemperature
        {
            get { return _postRunTemperature; }
            set { SetProperty(ref _postRunTemperature, value, PostRunTemperaturePropertyName); }
        }

        public double Channel3Flow
        {
            get { return _channel3Flow; }
            set { SetProperty(ref _channel3Flow, value, Channel3FlowPropertyName); }
        }

        public double Channel1Flow
        {
            get { return _channel1Flow; }
            set { SetProperty(ref _channel1Flow, value, Channel1FlowPropertyName); }
        }

        public double Channel2Flow
        {
            get { return _channel2Flow; }
            set { SetProperty(ref _channel2Flow, value, Channel2FlowPropertyName); }
        }

        protected virtual void RaiseUpdated()
        {
            // The local copy of the delegate guards the null check against a concurrent
            // unsubscribe.
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
