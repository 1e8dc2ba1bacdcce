using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Combine.SettingsEdit.UserControls
{
    /// <summary>
    /// Editor of a convergence settings document (repeatability, uncertainty or accuracy ranges) kept as
    /// &lt;SettingsDir&gt;\&lt;dir&gt;\&lt;Document&gt;.xml, the files Convergence.SaveDefaultSettings writes and
    /// Convergence reads by the path stored in the parameter. SavedFile gives the saved file's path, or
    /// ConvergenceSettingsDefault when the default is chosen.
    /// </summary>
    public partial class ConvergenceRangesEditor : UserControl, INotifyPropertyChanged
    {
        private readonly string _folder;
        private ConvergenceDocument _document;

        public event Action<string> SavedFile;
        public event PropertyChangedEventHandler PropertyChanged;

        public ConvergenceRangesEditor(string settings, string dir)
        {
            _folder = Path.Combine(CombineHelper.SettingsDir, dir);
            // With no settings path, or no file at it, the editor starts empty. The uncertainty
            // folder defaults to the uncertainty range type and every other folder to absolute. An
            // empty name blocks saving until one is entered.
            Document = LoadDocument(settings) ?? new ConvergenceDocument
            {
                Document = "",
                Round = Convergence.RoundNone,
                ConvergenceRangeType = dir == Convergence.FolderUncertainty ? Convergence.ControlParameterUncert : Convergence.ControlParameterAbsolute,
                ConvergenceRanges = new ObservableCollection<ConvergenceRange>()
            };
            // Document is set before InitializeComponent so the first binding pass already finds
            // it.
            InitializeComponent();
        }

        public ConvergenceDocument Document
        {
            get { return _document; }
            set
            {
                _document = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Document"));
            }
        }

        /// <summary>Names of the documents stored in the folder.</summary>
        public IEnumerable<string> StoredDocuments =>
            Directory.Exists(_folder) ? Directory.GetFiles(_folder, "*.xml").Select(Path.GetFileNameWithoutExtension).ToArray() : new string[0];

        public IEnumerable<string> Rounds => new[] { Convergence.RoundNone, Convergence.RoundSign2, Convergence.RoundRule123 };

        public IEnumerable<string> RangeTypes => new[] { Convergence.ControlParameterAbsolute, Convergence.ControlParameterRelative, Convergence.ControlParameterUncert };

        public IEnumerable<ConvergenceConcOutOfRange> ConcOutOfRangeValues => Enum.GetValues(typeof(ConvergenceConcOutOfRange)).Cast<ConvergenceConcOutOfRange>();

        private static ConvergenceDocument LoadDocument(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;
            // Errors from deserialization are not caught here.
            var document = Serializer.DeserializeFromXml<ConvergenceDocument>(file);
            // Guarantees the editor a collection to bind and add rows to.
            if (document.ConvergenceRanges == null)
                document.ConvergenceRanges = new ObservableCollection<ConvergenceRange>();
            return document;
        }

        private void StoredDocumentSelected(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection changes nothing.
            if (e.AddedItems.Count < 1)
                return;
            // A file that disappeared since listing yields null, and the current document stays.
            var document = LoadDocument(Path.Combine(_folder, e.AddedItems[0] + ".xml"));
            if (document != null)
                Document = document;
        }

        private void DefaultClick(object sender, RoutedEventArgs e)
        {
            // Passes the resource value in place of a file path.
            SavedFile?.Invoke(Welnovel.Analytic31.Combine.Properties.Resources.ConvergenceSettingsDefault);
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            // An unnamed document is not saved and no event is raised.
            if (string.IsNullOrEmpty(Document.Document))
                return;
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(_folder);
            // A colon in the document name becomes '-', as in Convergence.SaveDefaultSettings.
            var file = Path.Combine(_folder, Document.Document.Replace(":", "-") + ".xml");
            // Document "A:B" is saved as A-B.xml, overwriting any file of that name.
            Serializer.SerializeToXml(Document, file);
            // Listeners receive the full path of the saved file.
            SavedFile?.Invoke(file);
        }
    }
}
