/*
 * Adapts a PanelPipeChannelInfo received from the panel to BasePanelChannel and IPanelChannel. Its
 * descriptive properties read through the current info, so UpdatePipeChannel changes them at once.
 * The info's file name and capacity feed base.Initialize and base.Recompose. The sample count is
 * cached: Update asks the supplied Guid-to-count function, which PanelPipeClient.GetCount fits,
 * and GetTotalDataCount returns that value until the next Update.
 */
using System;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses.Connection;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PipeChannel : BasePanelChannel, IPanelChannel
    {
        private PanelPipeChannelInfo _panelChannel;
        private Func<Guid, int> _countDelegate;
        /// <summary>
        /// Stays 0 until Update first runs.
        /// </summary>
        private int _totalDataCount;
        
        internal PipeChannel(PanelPipeChannelInfo panelChannel, Func<Guid, int> countDelegate)
        {
            _panelChannel = panelChannel;            
            _countDelegate = countDelegate;
        }

        protected override int GetTotalDataCount()
        {
            return _totalDataCount;
        }

        protected override void RefreshFrequency()
        {
            //nothing
        }

        public string Name { get { return _panelChannel.Name; } }
        public string Id { get { return _panelChannel.Id; } }
        public string Units { get { return _panelChannel.Units; } }
        public double Frequency { get { return _panelChannel.Frequency; } }
        public int Capacity { get { return _panelChannel.Capacity; } }
        public bool IsIntegrable { get { return _panelChannel.IsIntegrable; } }

        public Channel Channel { get; private set; }
        public FixChannel3D Channel3D
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The reverse of Init: instead of taking the channel's sample data, it gives this object's
        /// RecordData to the new channel.
        /// </summary>
        public void UpdateChannel(Channel channel)
        {
            Channel = channel;
            Channel.Samples.Data = this.RecordData;
        }

        public void UpdatePipeChannel(PanelPipeChannelInfo channelInfo)
        {
            _panelChannel = channelInfo;
        }

        public void Update()
        {
            _totalDataCount = _countDelegate(_panelChannel.Guid);
        }

        public void Init(Channel channel)
        {
            Channel = channel;
            // The cast requires the channel's sample data to be RecordData<double>; any other type
            // throws before the base is initialised.
            this.RecordData = (RecordData<double>)Channel.Samples.Data;
            base.Initialize(_panelChannel.FileName, DataType.DoubleDouble);
        }

        public void Init(FixChannel3D channel3D, DataType dataType)
        {
            throw new NotImplementedException();
        }

        public object Source
        {
            get { return _panelChannel; }
        }

        public void Recompose()
        {
            // Uses the file name and capacity of the current info, so a preceding
            // UpdatePipeChannel takes effect here.
            base.Recompose(_panelChannel.FileName, _panelChannel.Capacity);
        }

        int IPanelChannel.Refresh()
        {
            return base.Refresh();
        }
    }
}
