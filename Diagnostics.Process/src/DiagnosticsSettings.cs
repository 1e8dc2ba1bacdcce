/*
 * Exposes the diagnostics settings that are stored in an Extras collection. The constructor
 * decodes the parameter list from a Base64 string under the Params key. The Params setter attaches
 * a change tracker, so any change to the collection re-serializes it back into Extras. Channel
 * reads and writes Extras directly and defaults to 0.
 */
using System.Collections.ObjectModel;
using Diagnostics.Process.Model;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Diagnostics.Process
{
    public class DiagnosticsSettings : NotifyPropertyChanged
    {
        #region Constructors

        public DiagnosticsSettings(Extras extras)
        {
            _extras = extras;

            string paramsBase64 = _extras.GetValue<string>(ParamsPropertyName);
            // An empty or missing string yields an empty list; assigning through the setter rather
            // than the field is what attaches the tracker, so edits made after construction are
            // written back.
            Params = string.IsNullOrEmpty(paramsBase64)
                         ? new ObservableCollection<DiagnosticParam>()
                         : Serializer.DeserializeFromBase64String<ObservableCollection<DiagnosticParam>>(paramsBase64);
        }

        #endregion

        #region Properties

        private readonly Extras _extras;

        public const string ParamsPropertyName = "Params";
        private ObservableCollection<DiagnosticParam> _params;

        private ChangeTracker _tracker;

        public ObservableCollection<DiagnosticParam> Params
        {
            get { return _params; }
            set
            {
                // Unsubscribe from the old tracker so edits to the replaced collection stop
                // triggering ParamsChanged.
                if (_tracker != null)
                    _tracker.Changed -= ParamsChanged;

                SetProperty(ref _params, value, ParamsPropertyName);
                _tracker = new ChangeTracker(_params);
                _tracker.Changed += ParamsChanged;
            }
        }

        private void ParamsChanged(object sender, System.EventArgs e)
        {
            _extras.SetValue(ParamsPropertyName, _params.SerializeToBase64String());
        }

        public const string ChannelPropertyName = "Channel";
        public int Channel
        {
            get
            {
                return _extras.GetValue(ChannelPropertyName, "", "", 0);
            }

            set
            {
                _extras.SetValue(ChannelPropertyName, value);
                RaisePropertyChanged(ChannelPropertyName);
            }
        }
        #endregion
    }
}
