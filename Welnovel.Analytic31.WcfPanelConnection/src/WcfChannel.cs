/*
 * Wraps one channel record sent by the panel and exposes its fields to the analysis code. It keeps
 * the record's position in the panel's channel array, so Update can swap in the matching entry
 * from each newer array. One of the Init overloads binds the wrapper to a plain model Channel or
 * to a 3D channel, takes that channel's record buffer, and calls the base Initialize with the
 * record's file name. UpdateChannel later attaches the same buffer to a replacement Channel.
 */
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.WcfPanelConnection.Panel2;

namespace Welnovel.Analytic31.WcfPanelConnection
{
    public class WcfChannel : BasePanelChannel, IPanelChannel
    {
        private readonly int                _index;
        /// <summary>
        /// Replaced on every Update, so each getter below reads the most recent snapshot rather
        /// than the one given to the constructor.
        /// </summary>
        private PanelChannel _panelChannel;

        public string Name
        {
            get { return _panelChannel.Name; }
        }

        public string Id
        {
            get { return _panelChannel.Id; }
        }

        public string Units
        {
            get { return _panelChannel.Units; }
        }

        public double Frequency
        {
            get { return _panelChannel.Frequency; }
        }

        public int Capacity
        {
            get { return _panelChannel.Capacity; }
        }

        /// <summary>
        /// A channel counts as integrable exactly when the panel marks it as a detector.
        /// </summary>
        public bool IsIntegrable
        {
            get { return _panelChannel.IsDetector; }
        }

        public Channel        Channel   { get; private set; }
        public FixChannel3D   Channel3D { get; private set; }
        public object Source
        {
            get { return _panelChannel; }
        }

        public WcfChannel(PanelChannel panelChannel, int index)
        {
            _panelChannel = panelChannel;
            _index = index;
        }


        /// <summary>
        /// Reuses the RecordData taken in Init(Channel), so samples keep going into the same buffer
        /// after the model channel is swapped; Init(Channel) is expected to have run first.
        /// </summary>
        public void UpdateChannel( Channel channel)
        {
            Channel = channel;
            Channel.Samples.Data = RecordData;
        }

        public void Init(Channel channel)
        {
            Channel = channel;
            // The cast throws InvalidCastException unless the channel's sample data is a
            // RecordData<double>.
            RecordData      = (RecordData<double>) Channel.Samples.Data;
            Initialize(_panelChannel.FileName, DataType.DoubleDouble);
        }

        public void Init(FixChannel3D channel3D, DataType dataType)
        {
            Channel3D = channel3D;
            // The 3D channel must be a Channel3D whose Data is a RecordData<float>, or the cast
            // throws.
            RecordDataFloat = (RecordData<float>) ((Channel3D) channel3D).Data;
            Initialize(_panelChannel.FileName, dataType);
        }

        public override object Channel3DParams
        {
            get { return _panelChannel.Channel3DParams; }
        }

        /// <summary>
        /// The stored index must be valid in the new array. The array must list channels in the
        /// same order as when this wrapper was built, or the wrapper silently picks up another
        /// channel's record. A shorter array throws IndexOutOfRangeException.
        /// </summary>
        public void Update( PanelChannel[] channels )
        {
            _panelChannel = channels[_index];
        }

        protected override int GetTotalDataCount()
        {
            return _panelChannel.Count;
        }

        protected override void RefreshFrequency()
        {
            Channel.Samples.Frequency = _panelChannel.Frequency;
        }

        public void Recompose()
        {
            Recompose(_panelChannel.FileName, _panelChannel.Capacity);
        }

        /// <summary>
        /// The explicit interface member forwards to the base Refresh and returns its result
        /// unchanged.
        /// </summary>
        int IPanelChannel.Refresh()
        {
            return base.Refresh();
        }
    }
}
