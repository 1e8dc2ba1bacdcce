/*
 * Provides an editor for a list of fixed channels, each with a wavelength, a channel width and a
 * name. The list is stored in a Param's Assigned value as a serialized string rather than as a
 * list of numbers. FixChannelsPlugin supplies the IExtEdit behaviour and leaves only Id to
 * subclasses, and GlobalFixChannelsPlugin is one such subclass. The control edits its collection
 * directly, and the Param is written only when StoreParam runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Common.Primitives.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    ///     Interaction logic for FixChannelsControl.xaml
    /// </summary>
    public partial class FixChannelsControl : UserControl
    {
        public FixChannelsControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty FixChannelsProperty = DependencyProperty.Register(
            "FixChannels", typeof (FixChannels), typeof (FixChannelsControl), new PropertyMetadata(default(FixChannels)));

        internal FixChannels FixChannels
        {
            get { return (FixChannels) GetValue(FixChannelsProperty); }
            set { SetValue(FixChannelsProperty, value); }
        }


        private void AddParam(object sender, EventArgs e)
        {
            // New channels take their defaults: wavelength 0, width 1 and a null name.
            FixChannels.Add(new FixChannel());
        }

        private void DeleteParam(object sender, EventArgs e)
        {
            // At least one channel is kept; deletion always removes the last channel.
            if (FixChannels.Count < 2)
            {
                return;
            }
            FixChannels.RemoveAt(FixChannels.Count - 1);
        }
    }

    public abstract class FixChannelsPlugin : IExtEdit, IPluginMetadata
    {
        #region IExtEdit Members
        public abstract string Id { get; }
        public object GetEditor(Param contextParam, string version)
        {
            // CreateFixChannels catches every exception, so an unreadable stored string opens as
            // an empty list instead of failing.
            return new FixChannelsControl { DataContext = contextParam, FixChannels = contextParam.CreateFixChannels() };
        }

        public void StoreParam(object editor, Param param)
        {
            var cc = editor as FixChannelsControl;
            if (cc == null)
                return;
            cc.FixChannels.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            var fixChs = param.CreateFixChannels();
            // Joins the wavelengths with " / ", so channels 254 and 280 with format "F0" show as
            // "254 / 280"; an empty list gives an empty string, not null.
            return string.Join(" / ", fixChs.Select(ch => ch.WaveLength.ToString(param.Info.Format)));
        }
        #endregion
    }
    public class GlobalFixChannelsPlugin : FixChannelsPlugin
    {
        private const string ID = "FixChannels";
        public override string Id
        {
            get { return ID; }
        }
    }
    static class FixChannelsHelper
    {
        public static void ToParam(this FixChannels fixChannels, Param param)
        {
            // Overwrites Assigned with the serialized string form of the whole collection.
            param.Assigned = Serializer.SerializeToStrig(fixChannels);
        }

        public static FixChannels CreateFixChannels(this Param param)
        {
            try
            {
                var assigned = param.Assigned as string;
                // A null, empty or non-string Assigned, a null deserialization result or any
                // exception all yield a new empty collection.
                if (!string.IsNullOrEmpty(assigned))
                    return Serializer.DeserializeFromString<FixChannels>(assigned) ?? new FixChannels();
                return new FixChannels();
            }
            catch
            {
                return new FixChannels();
            }
        }
    }
    /// <summary>
    /// Plain auto and field-backed properties without change notification, unlike the row classes
    /// in the other editors.
    /// </summary>
    public class FixChannel

    {
        public double WaveLength { get; set; }
        private double _channelWidth = 1d;

        public double ChannelWidth
        {
            get { return _channelWidth; }
            set { _channelWidth = value; }
        }

        public string Name { get; set; }
    }

    public class FixChannels : ObservableCollection<FixChannel>
    {
    }
}
