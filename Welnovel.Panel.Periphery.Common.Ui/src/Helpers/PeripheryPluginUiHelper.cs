/*
 * Holds process-wide, settable WPF data templates that plugin UI code can read for methods,
 * channels, projects, comments and instrument methods. Each property is null until something
 * assigns it, and the class keeps no other state.
 */
using System.Windows;

namespace Welnovel.Panel.Periphery.Common.Ui.Helpers
{
    public static class PeripheryPluginUiHelper
    {
        public static DataTemplate MethodSelectorTemplate { get; set; }

        public static DataTemplate MethodListTemplate { get; set; }

        public static DataTemplate MethodViewTemplate { get; set; }

        public static DataTemplate ChannelTemplate { get; set; }

        public static DataTemplate ChannelsSelectorTemplate { get; set; }

        public static DataTemplate ChannelsViewTemplate { get; set; }

        public static DataTemplate ProjectTemplate { get; set; }

        public static DataTemplate CommentTemplate { get; set; }

        public static DataTemplate InstrumentMethodViewTemplate { get; set; }

        public static DataTemplate InstrumentMethodListTemplate { get; set; }


    }
}
