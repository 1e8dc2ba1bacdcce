using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Uses Win32 file dialogs and XmlSerializer to write a method's parameters, or a list of
    /// modules, to XML files and to read parameters back. Results go back through caller-supplied
    /// callbacks, not return values, and problems are shown in message boxes.
    /// </summary>
    class PalFileHelper
    {
        /// <summary>
        /// If the method name already has a file and that file still exists, the method is saved
        /// there without a dialog. Otherwise, including when the saved file has been deleted, the
        /// user is asked for a path. The callback receives the mode and the path that was written.
        /// </summary>
        public void SavePalMethodParamsToCurMethodFile(InjectionMode mode, Action<InjectionMode, string> onMethodInit)
        {
            if (string.IsNullOrEmpty(mode.SelectedMethod.MethodName))
            {
                MessageBox.Show("Method name should not be empty");
                return;
            }
            if (mode.IsMethodSaved(mode.SelectedMethod.MethodName))
            {
                var path = mode.GetMethodFilePathByMethodName(mode.SelectedMethod.MethodName);
                // A saved method whose file was removed is treated as unsaved, so the user picks a
                // path rather than the old file being recreated.
                if (!File.Exists(path))
                {
                    SavePalMethodParams(mode, onMethodInit);
                    return;
                }
                SaveMethodToFile(mode, path);
                onMethodInit(mode, path);
                MessageBox.Show($"Method was saved in file '{path}'");
            }
            else
            {
                SavePalMethodParams(mode, onMethodInit);
            }
        }

        public void SavePalMethodParams(InjectionMode mode, Action<InjectionMode, string> onMethodInit)
        {
            var sfd = new SaveFileDialog
            {
                Filter = "Xml files|*.xml",
                DefaultExt = ".xml",
                Title = "Select output file path",
            };
            // The dialog's return value is ignored; a cancelled dialog leaves FileName empty, so
            // nothing is written and the callback is not called.
            sfd.ShowDialog();
            if (!string.IsNullOrEmpty(sfd.FileName))
            {
                // The name is checked only after a path is chosen, so an empty name still shows
                // the dialog first.
                if (string.IsNullOrEmpty(mode.SelectedMethod.MethodName))
                {
                    MessageBox.Show("Method name should not be empty");
                    return;
                }
                SaveMethodToFile(mode, sfd.FileName);
                onMethodInit(mode, sfd.FileName);
            }
        }

        private void SaveMethodToFile(InjectionMode mode, string path)
        {
            var selectedMethod = mode.SelectedMethod;
            SerializeMethod(mode, path);
        }

        /// <summary>
        /// The serializer is built from the runtime type of SelectedMethod, so fields of a derived
        /// type are written too. File.Create truncates an existing file, replacing its contents.
        /// </summary>
        private void SerializeMethod(InjectionMode mode, string path)
        {
            var palProperties = mode.SelectedMethod;
            var serializer = new XmlSerializer(palProperties.GetType());
            using (var fileStream = File.Create(path))
            {
                serializer.Serialize(fileStream, palProperties);
            }
        }

        /// <summary>
        /// The type argument decides what the XML is deserialized into, so it must match the type
        /// the file was saved as. This path passes showMessage as true, so errors appear in a
        /// message box.
        /// </summary>
        public void LoadPalMethodParams<TInjectionMode>(Action<TInjectionMode, string> onMethodParamsLoading)
        {
            Console.WriteLine("Opening file selector");
            var ofd = new OpenFileDialog
            {
                Filter = "Xml files|*.xml",
                DefaultExt = ".xml",
                Title = "Select method xml file",
            };
            ofd.ShowDialog();
            if (!string.IsNullOrEmpty(ofd.FileName))
            {
                LoadMethodParamsFromFile<TInjectionMode>(ofd.FileName, onMethodParamsLoading, true);
            }
        }

        private void LoadMethodParamsFromFile<TInjectionMode>(string path, Action<TInjectionMode, string> onMethodParamsLoading, bool showMessage = false)
        {
            try
            {
                var xmlDocument = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the file
                // refers to.
                xmlDocument.XmlResolver = null;
                // This first load only checks that the file is well-formed XML with a root
                // element. The serializer then reads the file a second time, and malformed XML
                // throws into the catch below.
                xmlDocument.Load(path);
                if (xmlDocument.DocumentElement == null)
                {
                    return;
                }
                var injectionMode = GetMethodParams<TInjectionMode>(path);
                onMethodParamsLoading(injectionMode, path);
            }
            catch (Exception e)
            {
                // Any exception, from parsing, deserializing or the callback itself, stops here:
                // it is shown when showMessage is true and otherwise only logged.
                if (showMessage)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    EventsLogger.Info(this, e.Message);
                }
            }
        }

        private TInjectionMode GetMethodParams<TInjectionMode>(string path)
        {
            var serializer = new XmlSerializer(typeof(TInjectionMode));
            // FileMode.Open throws if the file is missing instead of creating it.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (TInjectionMode)serializer.Deserialize(fileStream);
            }
        }

        public void SaveConfiguration(List<PalModule> modules)
        {
            var sfd = new SaveFileDialog
            {
                Filter = "Xml files|*.xml",
                DefaultExt = ".xml",
                Title = "Select output file path",
            };
            sfd.ShowDialog();
            if (!string.IsNullOrEmpty(sfd.FileName))
            {
                // All modules are wrapped in one PalConfiguration object, which becomes the file's
                // root. Cancelling writes nothing, and an existing file is overwritten.
                SerializeConfiguration(new PalConfiguration(modules), sfd.FileName);
            }
        }

        private void SerializeConfiguration(PalConfiguration configuration, string path)
        {
            var serializer = new XmlSerializer(configuration.GetType());
            using (var fileStream = File.Create(path))
            {
                serializer.Serialize(fileStream, configuration);
            }
        }
    }
}
