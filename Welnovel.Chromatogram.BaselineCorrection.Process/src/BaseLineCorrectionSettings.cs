/*
 * Exposes the correction actions kept as XML text inside an Extras collection. The constructor
 * reads and deserializes that text once, then watches the resulting collection with a
 * ChangeTracker and writes the whole list back as XML whenever the tracker raises Changed. The
 * private setter runs only in the constructor, so the tracker always watches the collection
 * Actions returns.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Welnovel.Chromatogram.BaselineCorrection.Process.Classes;
using Welnovel.Chromatogram.BaselineCorrection.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.BaselineCorrection.Process
{
    public class BaseLineCorrectionSettings : INotifyPropertyChanged
    {
        private readonly Extras _extras;
        private CorrectionActions _actions;
        private readonly ChangeTracker _changeTracker;

        public BaseLineCorrectionSettings(Extras extras)
        {
            _extras = extras;
            Actions = GetActions();
            _changeTracker = new ChangeTracker(_actions);
            _changeTracker.Changed += CorrectionActionsChanged;
        }

        private void CorrectionActionsChanged(object sender, System.EventArgs e)
        {
            var xmlSerializer = new XmlSerializer(typeof(CorrectionActions));
            var sb = new StringBuilder();
            using (var tw = new StringWriter(sb))
            {
                xmlSerializer.Serialize(tw, Actions);
            }
            ActionsXml = sb.ToString();
        }

        [Localizable(false)]
        public CorrectionActions Actions
        {
            get { return _actions; }
            private set
            {
                _actions = value;
                PropertyChanged.Raise(this, "Actions");
            }
        }

        protected string ActionsXml
        {
            get
            {
                // GetCurrentMethod gives get_ActionsXml here and set_ActionsXml in the setter;
                // PropertyHelper drops the four-character prefix, so both use the key
                // BaseLineCorrectionActionsXml. A missing extra is added with a null value and the
                // settings name from resources.
                return _extras.GetValue<string>(MethodBase.GetCurrentMethod(), Properties.Resources.BaseLineCorrectionSettings);
            }
            set
            {
                _extras.SetValue(MethodBase.GetCurrentMethod(), value);
            }
        }

        private CorrectionActions GetActions()
        {
            if (string.IsNullOrEmpty(ActionsXml))
            {
                return new CorrectionActions();
            }

            var xmlSerializer = new XmlSerializer(typeof(CorrectionActions));
            // Malformed XML yields an empty list instead of an exception.
            try
            {
                using (var reader = new StringReader(ActionsXml))
                {
                    return (CorrectionActions)xmlSerializer.Deserialize(reader);
                }
            }
            catch
            {
                return new CorrectionActions();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
