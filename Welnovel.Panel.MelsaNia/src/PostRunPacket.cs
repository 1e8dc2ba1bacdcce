/*
 * Exchanges post-run settings in a packet with fixed M, P and C header bytes. It converts scaled
 * integers on the wire to doubles for binding. The same Serialize body reads into the properties
 * through its setter lambdas or writes from them through its getter lambdas, depending on the
 * wrapper. Fields run in this order: time, temperature, channel 1 flow, channel 2 flow. Updated
 * fires once after a read completes.
 */
using System;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    class PostRunPacket : NotifyPropertyChanged, IPacket, IBinarySerializable
    {
        private const byte M = 0x72;
        private const byte P = 0x00;
        private const byte C = 0x31;

        #region Field
        private uint _postRunTime;
        private double _postRunTemperature;
        private double _channel1Flow, _channel2Flow;

        public string PostRunTimePropertyName = "PostRunTime";
        public string PostRunTemperaturePropertyName = "PostRunTemperature";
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
            // The time goes out unscaled as a 32-bit value.
            wrapper.AsUInt32(() => { return PostRunTime; }, (u) => { PostRunTime = u; });
            #endregion //PostRunTime
            #region PostRunTemperature
            // Temperature travels as thousandths in a 32-bit field. For example, 35.5 is sent as
            // 35500, and a received 35500 reads back as 35.5.
            wrapper.AsUInt32(() => { return PostRunTemperature * 1000d; }, d => PostRunTemperature = d / 1000d);
            #endregion //PostRunTemperature
            #region Channel1Flow
            // Flows use hundredths in 16 bits. For example, 0.8 is sent as 80 and read back as
            // 0.8, and the largest raw value, 65535, becomes 655.35.
            wrapper.AsUInt16(() => { return Channel1Flow * 100d; }, d => Channel1Flow = d / 100d);
            #endregion //Channel1Flow
            #region Channel2Flow
            wrapper.AsUInt16(() => { return Channel2Flow * 100d; }, d => Channel2Flow = d / 100d);
            #endregion //Channel2Flow

            // Only a ReaderWrapper raises Updated, after every field has been assigned.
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
            // Copying the handler first keeps an unsubscribe between check and call from causing a
            // null invocation.
            var handler = this.Updated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

    }
}
