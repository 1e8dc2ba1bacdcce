/*
 * Moves chromatograph column settings between an instrument's parameters and XML files named
 * ColumnConfig-<id>.xml on removable drives. Saving reads one column's parameters into a
 * ChromatographyColumn via ToColumn, lets the user pick drives in GetPaths, and serializes the
 * record to each chosen drive. Loading takes the newest file of each name across all drives, keeps
 * the columns the instrument has, shows them for confirmation, and writes them back through
 * ToInstrument. Both save and load run on a queued worker thread and report their results through
 * popup messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using Welnovel.Panel.Common.Services;
using Welnovel.Panel.ColumnUtils.Properties;

namespace Welnovel.Panel.ColumnUtils
{
    public class ColumnConfigurator
    {
        public const string ConfigFileExtension = ".xml";
        public const string ConfigName = "ColumnConfig-";

        /// <summary>
        /// A single shared instance; the private constructor makes this field the only way to get a
        /// configurator.
        /// </summary>
        public static ColumnConfigurator Instance = new ColumnConfigurator();

        private ColumnConfigurator()
        {
        }

        private string GetConfigFileName(string columnId)
        {
            // With columnId "*" this gives the search pattern ColumnConfig-*.xml; with device
            // number 3 it gives ColumnConfig-3.xml.
            return ConfigName + columnId + ConfigFileExtension;
        }

        public IEnumerable<string> GetConfigFiles()
        {
            List<string> removables = RemovableMediaHelper.GetRemovableMediaPaths();
            List<string> allFiles = new List<string>();
            foreach (string dir in removables)
            {
                // A drive that cannot be listed is logged and skipped, so the other drives are
                // still searched.
                try
                {
                    allFiles.AddRange(Directory.EnumerateFiles(dir, GetConfigFileName("*")));
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{67FCA758-0A32-458A-9470-4ADBC3A48ED2}");
                }
            }

            // Files with the same name on several drives are grouped, and only the most recently
            // written copy of each is kept; for example, ColumnConfig-2.xml on two drives yields
            // the newer one.
            var configGroupings = allFiles.GroupBy(f => Path.GetFileName(f)).ToArray();
            allFiles.Clear();
            foreach (var configGrouping in configGroupings)
            {
                allFiles.Add(configGrouping.OrderBy(g => new FileInfo(g).LastWriteTimeUtc).Last());
            }
            return allFiles;
        }

        public IEnumerable<ChromatographyColumn> GetColumns()
        {
            // The Select is lazy, so files are deserialized only when the caller enumerates the
            // result, and read errors surface there.
            return GetConfigFiles().Select(f => Serializer.DeserializeFromFile<ChromatographyColumn>(f));
        }

        public void SaveColumnConfig(Param param)
        {
            PanelThreadHelper.AdjustCurrentThreadCulture();

            List<string> drives = RemovableMediaHelper.GetRemovableMediaPaths();

            // The drive check runs on the calling thread, so with no drives the user is told at
            // once and nothing is queued.
            if (drives.Count == 0)
            {
                MessageHelper.PopupMessage(Resources.NoUsbDrives, new string[0], 0xFFFF0000);
                return;
            }

            // Drive selection, reading and writing run in a work item, which adjusts the culture
            // again because it runs on a different thread from the one adjusted above.
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                PanelThreadHelper.AdjustCurrentThreadCulture();

                var paths = GetPaths(drives);

                // This is empty when the user cancels the selection or ticks no drive.
                if (paths.Length == 0)
                {
                    MessageHelper.PopupMessage(Resources.UsbNotSelected, new string[0], 0xFFFF0000);
                    return;
                }

                ChromatographyColumn column = ToColumn(param);
                // ToColumn has already shown the missing parameter names, so the work stops here
                // without writing anything.
                if (column == null)
                {
                    return;
                }

                // The same record goes to each chosen drive under the file name for the device
                // number.
                foreach (var path in paths)
                {
                    string fileName = Path.Combine(path, GetConfigFileName(param.Id.DeviceNumber.ToString() ?? ""));
                    Serializer.SerializeToFile(column, fileName);
                }

                MessageHelper.PopupMessage(Resources.ColumnConfiguratorSaved, new string[0], 0xFFFF0000);
            });
        }

        /// <summary>
        /// Returns the drives to write to: none for a null or empty list, the single drive without
        /// asking, or otherwise the drives the user ticks in an edit dialog.
        /// </summary>
        private string[] GetPaths(IList<string> removables)
        {
            if (removables == null || removables.Count == 0)
            {
                return new string[0];
            }
            
            if (removables.Count == 1)
            {
                return new[] { removables[0] };
            }

            // Maps each drive path to its tick state, and every drive starts unticked; the dialog
            // items read and write this map through their lambdas.
            var enabled = new Dictionary<string, bool>();
            foreach (string removable in removables)

            {
                enabled[removable] = false;
            }

            var items = new List<IEditableItem>();
            for (int i = 0; i < removables.Count; i++)
            {
                // Copies the loop counter so each item's getter and setter keep their own index. A
                // for-loop variable captured directly would be shared by every lambda and would
                // equal removables.Count after the loop.
                int index = i;
                items.Add(new EditableItem<bool>(removables[i], () => enabled[removables[index]],
                    b => { enabled[removables[index]] = b; }));
            }

            // A cancelled dialog returns no drives, even if some were ticked.
            if (!MessageHelper.Edit(Resources.SelectUsb, items))
            {
                return new string[0];
            }

            return enabled.Where(e => e.Value).Select(e => e.Key).ToArray();
        }

        /// <summary>
        /// Builds a column record from the instrument's current Assigned values for the parameter's
        /// device number, or returns null after showing which parameters are missing.
        /// </summary>
        private ChromatographyColumn ToColumn(Param param)
        {
            ColumnParams colParam = new ColumnParams(param.Owner, param.Id.DeviceNumber);
            if (!string.IsNullOrEmpty(colParam.BadParams))
            {
                MessageHelper.PopupMessage(Resources.MissingChromatographParams, new[] { colParam.BadParams }, 0xFFFF0000);
                return null;
            }

            // ColumnType is read as an int parameter and cast to the enum, so a value other than 0
            // or 1 passes through as it is.
            var column = new ChromatographyColumn
            {
                Id = param.Id.DeviceNumber,
                Name = ParamValueHelper.GetValue<string>(colParam.Name, p => p.Assigned),
                THRMaxTemp = ParamValueHelper.GetValue<double>(colParam.THRMaxTemp, p => p.Assigned),
                ColumnDiameter = ParamValueHelper.GetValue<double>(colParam.ColumnDiameter, p => p.Assigned),
                ColumnLength = ParamValueHelper.GetValue<double>(colParam.ColumnLength, p => p.Assigned),
                ColumnType = (CfgColumnType) ParamValueHelper.GetValue<int>(colParam.ColumnType, p => p.Assigned)
            };
            return column;
        }

        /// <summary>
        /// Writes a column record into the instrument's Assigned values for column.Id; it returns
        /// false and writes nothing when any of the five parameters is absent.
        /// </summary>
        private bool ToInstrument(IInstrument instrument, ChromatographyColumn column)
        {
            var colParam = new ColumnParams(instrument, column.Id);
            if (!string.IsNullOrEmpty(colParam.BadParams))
            {
                MessageHelper.PopupMessage(Resources.MissingChromatographParams, new[] { colParam.BadParams }, 0xFFFF0000);
                return false;
            }

            // THRMaxTemp is the oven's single parameter, so every column written sets the same
            // value.
            colParam.THRMaxTemp.Assigned = column.THRMaxTemp;
            colParam.Name.Assigned = column.Name;
            colParam.ColumnType.Assigned = (int) column.ColumnType;
            colParam.ColumnLength.Assigned = column.ColumnLength;
            colParam.ColumnDiameter.Assigned = column.ColumnDiameter;

            return true;
        }

        public void LoadColumnConfigs(IInstrument instrument)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                PanelThreadHelper.AdjustCurrentThreadCulture();

                try
                {
                    // A null instrument ends the work silently, without any message.
                    if (instrument == null)
                    {
                        return;
                    }

                    // Drops files that deserialized to null and columns whose Id has no ColumnType
                    // parameter on this instrument; ToArray forces the lazy file reads here,
                    // inside the try.
                    var columns = GetColumns().Where(c => c != null && instrument.Params[ColumnParams.ColumnDeviceId, c.Id, ColumnParams.ColumnTypeParam] != null)
                        .ToArray();

                    if (columns.Length == 0)
                    {
                        MessageHelper.PopupMessage(Resources.NoUsbDrivesWithColumnConfiguration, new string[0], 0xFFFF0000);
                        return;
                    }

                    // The smallest THRMaxTemp among the files is used for all columns; for
                    // example, files with 250 and 300 give 250.
                    var maxTemp = columns.Min(c => c.THRMaxTemp);

                    var interactivity = new Interactivity
                    {
                        Header = Resources.ColumnConfigurationWillBeChanged,
                        Items = new ObservableCollection<InteractivityItem>(GetColumnsMessage(columns, maxTemp)),
                        Id = "ColumnConfiguratorInteractivity",
                        IsReadOnly = true,
                        Commands = new[]
                        {
                            InteractivityCommand.Ok,
                            InteractivityCommand.Cancel
                        }
                    };

                    // Nothing is written unless the user picks OK.
                    var result = MessageHelper.Interaction(interactivity);
                    if (result.SelectedCommand.Id != InteractivityCommand.Ok.Id)
                    {
                        return;
                    }

                    try
                    {
                        // Every record gets the common temperature before writing, so the value
                        // shown in the dialog is the one applied.
                        columns.ProcessAll(c => c.THRMaxTemp = maxTemp);
                        foreach (var column in columns)
                        {
                            // A column with missing parameters shows its own popup and is skipped,
                            // and the loop goes on to the next column.
                            ToInstrument(instrument, column);
                        }
                        MessageHelper.PopupMessage(Resources.ColumnConfigurationLoaded, new string[0], 0xFFFF0000);
                    }
                    catch (Exception e)
                    {
                        // Errors while writing are logged and reported here; the outer handler
                        // catches errors from reading files or from the dialog.
                        EventsLogger.Error(this, e, "{C48B5654-0512-4597-9313-D42F9E8177D3}");
                        MessageHelper.PopupMessage(Resources.ErrorLoadingColunmsConfiguration, new string[0], 0xFFFF0000);
                    }
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{398DFF76-7886-462F-BFE7-E3CA408357A1}");
                    MessageHelper.PopupMessage(Resources.ErrorLoadingColunmsConfiguration, new string[0], 0xFFFF0000);
                }
            });
        }

        /// <summary>
        /// Lists the shared temperature first, then for each column a blank separator item followed
        /// by its number, name, localized type, length and diameter, all typed as String.
        /// </summary>
        private IEnumerable<InteractivityItem> GetColumnsMessage(IEnumerable<ChromatographyColumn> columns, double maxTemp)
        {
            const string type = "String";

            var result = new List<InteractivityItem>
            {
                new InteractivityItem {Name = Resources.ThermostatMaxTemp, Value = maxTemp, Type = type},
            };

            foreach (var column in columns)
            {
                result.Add(new InteractivityItem { Type = type }); // разделение веток настроек
                result.Add(new InteractivityItem {Name = Resources.Column, Value = column.Id, Type = type});
                result.Add(new InteractivityItem {Name = Resources.Name, Value = column.Name, Type = type });
                // The enum's TypeConverter attribute makes this call resolve to
                // ResourceEnumConverter, which gives the localized type name.
                result.Add(new InteractivityItem { Name = Resources.Type, Value = TypeDescriptor.GetConverter(typeof(CfgColumnType)).ConvertToString(column.ColumnType), Type = type });
                result.Add(new InteractivityItem {Name = Resources.Length, Value = column.ColumnLength.ToString(), Type = type});
                result.Add(new InteractivityItem {Name = Resources.Diameter, Value = column.ColumnDiameter.ToString(), Type = type});
            }
            return result;
        }
    }
}
