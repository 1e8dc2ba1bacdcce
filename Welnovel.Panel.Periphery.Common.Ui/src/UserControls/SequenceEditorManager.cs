/*
 * Keeps one static container for the current sequence editor and a column layout persisted in
 * application settings. The static constructor upgrades settings, then restores the layout from
 * its stored string, and on application exit writes the layout back and saves the settings.
 */
using System.Windows;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common.Properties;

namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    public class SequenceEditorContainer : Welnovel.Panel.UI.Common.Helpers.NotifyPropertyChanged
    {
        SequenceEditor _currentEditor;

        internal SequenceEditorContainer()
        {
        }

        public SequenceEditor CurrentEditor
        {
            get { return _currentEditor; }
            internal set { SetProperty(ref _currentEditor, value, "CurrentEditor"); }
        }
    }
    
    public static class SequenceEditorManager
    {
        readonly static SequenceEditorContainer _sequenceEditorContainer;

        #region ctor

        static SequenceEditorManager()
        {
            // Upgrade runs first so the restored layout is read from settings already carried
            // over.
            UpgradeSettings();
            _sequenceEditorContainer = new SequenceEditorContainer();
            Columns = RestoreColumns();
            // Without a running Application no exit hook is added, so layout changes are not
            // stored.
            if (Application.Current != null)
                Application.Current.Exit += (sender, args) =>
                {
                    StoreColumns();
                    Settings.Default.Save();
                };
        }

        #endregion

        static void UpgradeSettings()
        {
            Settings settings = Settings.Default;
            if (settings.IsUpgradeRequired)
            {
                settings.Upgrade();
                // Clearing and saving the flag keeps the upgrade from repeating on later starts.
                settings.IsUpgradeRequired = false;
                settings.Save();
            }
        }

        #region Static members

        public static ColumnStorages Columns { get; private set; }

        public static ColumnStorages RestoreColumns()
        {
            // A null deserialization result falls back to an empty collection.
            return Serializer.DeserializeFromString<ColumnStorages>(Settings.Default.SequenceEditorStorage) ??
                        new ColumnStorages();
        }

        public static void StoreColumns()
        {
            // Only changes the in-memory setting; the exit handler's Save call persists it.
            Settings.Default.SequenceEditorStorage = Serializer.SerializeToStrig(Columns);
        }

        #endregion

        /// <summary>
        /// Gets a static container for current sequence editor
        /// </summary>
        public static SequenceEditorContainer SequenceEditorContainer
        {
            get
            {
                return _sequenceEditorContainer;
            }
            
        }

    }
}
