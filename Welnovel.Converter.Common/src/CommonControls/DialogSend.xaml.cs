/*
 * Converts into the chosen format inside a fixed folder under common application data. When
 * conversion finishes it mails the folder's files through MapiWrapper to the address in
 * tblckTarget and then deletes them. Execute returns the target project, or null without OK.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.Common.Properties;
using Welnovel.Converter.Common.Utils;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;

namespace Welnovel.Converter.Common.CommonControls
{
    /// <summary>
    /// Interaction logic for DialogSend.xaml
    /// </summary>
    public partial class DialogSend
    {
        /// <summary>
        /// Static; cleared at the start of each Execute so a cancelled dialog returns null.
        /// </summary>
        private static ProjectBase _result;

        public static ProjectBase Execute(IList source = null)
        {
            _result = null;
            var dlg = new DialogSend();
            dlg.ShowDialog();
            return _result;
        }

        /// <summary>
        /// Every file in this folder when conversion finishes is attached and then deleted,
        /// including files that this conversion did not produce.
        /// </summary>
        private readonly string _tempDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                "\\Welnovel\\Converter 2.0\\ChromatogramsToSend\\";
        private DialogSend()
        {
            InitializeComponent();
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            var plugin = (IConverterPlugin)cbFormat.SelectedItem;
            // CreateDirectory does nothing if the folder already exists, so repeated sends reuse
            // it.
            Directory.CreateDirectory(_tempDir);
            var outProject = plugin.GetProjectByPath(_tempDir);

            // Subscribes to the converter that Convert returns; the handler unsubscribes itself,
            // so it runs once per send.
            ConvertionManager.Instance.Convert(outProject).ConvertionFinished += ConvertionFinished;
            _result = outProject;

            this.WindowStyle = WindowStyle.None;
            this.IsEnabled = false;
            this.Close();
        }

        private void ConvertionFinished(object sender, EventArgs e)
        {
            var converter = sender as ChromatogramsConverter;
            if (converter != null) {
                converter.ConvertionFinished -= ConvertionFinished;
            }

            // The list is read once, and the same array drives both attaching and deleting.
            var files = Directory.GetFiles(_tempDir);

            var mapiWrapper = new MapiWrapper();
            // The target text is passed as both recipient name and address.
            mapiWrapper.AddRecip(tblckTarget.Text, tblckTarget.Text, false);
            foreach (var file in files)
            {
                mapiWrapper.Attach(file);
            }

            mapiWrapper.Send(Properties.Resources.DialogSend_ChromatogramForChack, "", true);

            foreach (var file in files)
            {
                File.Delete(file);
            }
            this.Close();
        }
    }
}
