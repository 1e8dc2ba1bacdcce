/*
 * Signal-level check on one channel. It converts TimeMin and TimeMax into the nearest data indices
 * and sets the error flag as soon as any sample in that inclusive index range lies outside
 * Min..Max.
 */
using System;
using Welnovel.Chromatogram.Model;
using Diagnostics.Process.Properties;
using Welnovel.Chromatogram.Model.Helpers;

namespace Diagnostics.Process.Model
{
    public partial class SignalDiagnosticParam : DiagnosticParam
    {
        public static string ID = "SignalDiagnosticParam";

        public override string Id
        {
            get { return ID; }
        }

        public override string Name
        {
            get { return Resources.SignalDiagnosticParam_Name; }
        }

        public const string ChannelIdPropertyName = "ChannelId";
        private string _channelId;

        
        public override void Process(PluginData pluginData)
        {
            RemoveError();
            var channel = pluginData.GetChannel(ChannelId);
            if (channel == null)
                return;

            // Both ends scale the time by 10 * 7.5 = 75 before applying TimeForward from the
            // channel start, so a change to the factor must be made in both places.
            var timeBeginIndex =
                pluginData.GetChannelDataIndexOrNearest(
                    Convert.ToInt64((TimeMin * 10 * 7.5).TimeForward(channel.TimeBegin)),
                    channel.Id);
            var timeEndIndex =
                pluginData.GetChannelDataIndexOrNearest(
                    Convert.ToInt64((TimeMax * 10 * 7.5).TimeForward(channel.TimeBegin)),
                    channel.Id);
            // If the end index is below the begin index, the loop does not run and no error is
            // set; break stops at the first out-of-range sample.
            for (int i = timeBeginIndex; i <= timeEndIndex; i++)
            {
                var signal = channel.Data[i];
                if (signal > Max || signal < Min)
                {
                    SetError();
                    break;
                }
            }
        }


        public string ChannelId
        {
            get { return _channelId; }
            set { SetProperty(ref _channelId, value, ChannelIdPropertyName); }
        }
        
        
    }
}
