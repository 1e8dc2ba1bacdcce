/*
 * Value converters and helper types used by the state page's bindings. Simple converters turn
 * progress values into doubles, message text into an animation on/off number, busy and stage
 * values into an enable flag, and a flag into a label. A folder path is turned into a live list of
 * firmware files. FirmwaresSource fills itself with files matching the active instrument's
 * firmware extensions, and follows later creations and deletions through a FileSystemWatcher,
 * sending each change back to the thread that built it. TabContentTemplateSelector picks a
 * template only for additional filter tabs.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.Profile;

    class ProgressConverter : Common.Helpers.ConverterBase<ProgressConverter>
    {
        #region Overrides of ConverterBase

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return System.Windows.Data.Binding.DoNothing;
            return System.Convert.ToDouble(value);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }

        #endregion
    }

    class MessageAnimationConverter : Common.Helpers.ConverterBase<MessageAnimationConverter>
    {
        #region Overrides of ConverterBase

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-string or empty values give 0, and any non-empty string gives 1, both as boxed
            // ints.
            return string.IsNullOrEmpty(value as string) ? 0 : 1;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing ;
        }

        #endregion
    }

    /// <summary>
    /// Observable list of firmware file paths in one folder, kept current by a file system watcher.
    /// </summary>
    class FirmwaresSource : System.Collections.ObjectModel.ObservableCollection<string>
    {
        private readonly FileSystemWatcher _watcher;
        private readonly System.Threading.SynchronizationContext _syncContext;

        public FirmwaresSource(string folder)
        {
            // Captured first, so watcher events, which arrive on other threads, can be sent back
            // to the thread that created the collection.
            _syncContext = System.Threading.SynchronizationContext.Current;

            // Without an existing folder, no watcher is created and the list stays empty.
            if (string.IsNullOrEmpty(folder))
                return;
            if (!Directory.Exists(folder))
                return;

            _watcher = new FileSystemWatcher(folder);
            _watcher.Created += FilesChanged;
            _watcher.Deleted += FilesChanged;
            _watcher.Renamed += FilesChanged;
            _watcher.EnableRaisingEvents = true;

            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
                return;
            // The initial contents are filled only when the active instrument supports firmware
            // upload; the watcher is already running either way.
            if (!(profile.Instrument is IFirmwareUploadSupport))
                return;

            var files = FilterFiles(Directory.EnumerateFiles(folder, "*.*"));

            foreach (var file in files)
                Add(file);
        }

        /// <summary>
        /// The finalizer stops and disposes the watcher, which therefore stays active until the
        /// collection is garbage collected.
        /// </summary>
        ~FirmwaresSource()
        {
            if (_watcher == null)
                return;
            _watcher.EnableRaisingEvents = false;
            _watcher.Created -= FilesChanged;
            _watcher.Deleted -= FilesChanged;
            _watcher.Renamed -= FilesChanged;
            _watcher.Dispose();
        }

        private void FilesChanged(object sender, FileSystemEventArgs e)
        {
            lock (this)
            {
                // Each change is applied synchronously on the captured context, so the collection
                // is changed only on its own thread; the lock serializes concurrent watcher
                // callbacks.
                _syncContext.Send(state =>
                    {
                        switch (e.ChangeType)
                        {
                            case WatcherChangeTypes.Created:
                                // Created paths are added as they come, without going through
                                // FilterFiles.
                                Add(e.FullPath);
                                break;
                            case WatcherChangeTypes.Deleted:
                                Remove(e.FullPath);
                                break;
                            case WatcherChangeTypes.Changed:
                                break;
                            // Renamed, Changed and All notifications leave the list as it is.
                            case WatcherChangeTypes.Renamed:
                                break;
                            case WatcherChangeTypes.All:
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }, null);
            }
        }

        private static System.Collections.Generic.IEnumerable<string> FilterFiles(IEnumerable<string> files)
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return new string[0];
            var instrument = profile.Instrument as IFirmwareUploadSupport;
            if (instrument == null) return new string[0];
            // Keeps paths whose extension matches one of the instrument's FirmwareExtensions,
            // ignoring case. Path.GetExtension includes the dot, so a file fw.BIN matches an entry
            // .bin.
            return files.Where(f => instrument.FirmwareExtensions.Any(ext => string.Equals(ext, Path.GetExtension(f), StringComparison.InvariantCultureIgnoreCase)));
        }
    }

    class FirmwaresSourceConverter : Common.Helpers.ConverterBase<FirmwaresSourceConverter>
    {
        #region Overrides of ConverterBase

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each conversion builds a new FirmwaresSource with its own watcher; a non-string
            // value gives a null folder and an empty list.
            return new FirmwaresSource(value as string);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }

        #endregion
    }

    class MethodSelectorEnablingConverter : Common.Helpers.MultiConverterBase<MethodSelectorEnablingConverter>
    {
        #region Overrides of MultiConverterBase

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(values.Length<1) return false;
            // values[0] is the busy flag, values[1] the instrument stages, and values[2] a flag
            // that disables selection when true.
            var busy = true.Equals(values[0]);
            var stages = values[1] as InstrumentStage[];

            if (stages == null)
                return false;
            // Enabled needs not busy, a third value that is not true, and no stage equal to Done.
            // For example, busy false, a false flag and stages without Done give true; an empty
            // stage array also counts as having no Done.
            return !true.Equals(values[2]) && !busy && stages.All( s=> s!=InstrumentStage.Done );
        }

        #endregion
    }

    class EmptyLabelConverter : Common.Helpers.ConverterBase<EmptyLabelConverter>
    {
        #region Overrides of ConverterBase

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything except a boxed true gives the select-method text; true gives the
            // method-empty text.
            return !(value is bool)||!(bool)value ? Properties.Resources.ModeMethodSelectro_SelectMethod : Properties.Resources.EmptyLabelConverter_MethodEmpty;
        }

        #endregion
    }

    class TabContentTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public System.Windows.DataTemplate AdditionalTabTemplate
        {
            get;
            set;
        }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Only additional filter tabs get AdditionalTabTemplate; other items get null, which
            // leaves the choice to the default template lookup.
            if (!(item is AdditionalStateTab))
                return null;
            return AdditionalTabTemplate;
        }
    }
}
