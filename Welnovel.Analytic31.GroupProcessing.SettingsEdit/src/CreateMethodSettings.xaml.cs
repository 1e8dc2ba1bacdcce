/*
 * Shows a fixed explanation for the create-method processing type: Text joins four localized
 * resource lines, one per line, built on the first read and cached in _text.
 */
using System.ComponentModel;
using System.Text;
using System.Windows.Controls;
using Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    /// <summary>
    /// Interaction logic for CreateMethodSettings.xaml
    /// </summary>
    public partial class CreateMethodSettings : UserControl, INotifyPropertyChanged
    {
        private string _text;

        public CreateMethodSettings()
        {
            InitializeComponent();
        }

        public string Text
        {
            get
            {
                // Text never raises PropertyChanged, so the string built on the first read is the
                // one every later read returns.
                return _text ?? (_text = BuildText());
            }
        }

        private string BuildText()
        {
            var sb = new StringBuilder();
            // AppendLine puts a line break after each resource line, so the finished text ends
            // with a trailing newline.
            sb.AppendLine(Properties.Resources.CreateMethodSettings_BuildText___В_проекте_будет_создан_метод_с_заданным_именем);
            sb.AppendLine(Properties.Resources.CreateMethodSettings_BuildText___ВНИМАЕНИЕ_назначение_всех_хроматограмм_поменяется_на__Градуировка_);
            sb.AppendLine(Properties.Resources.CreateMethodSettings_BuildText___Очередь_процессов_а_также_паспорт_возьмутся_из_хроматограммы_образца);
            sb.AppendLine(Properties.Resources.CreateMethodSettings_BuildText___Список_компонентов_будет_собран_со_всех_хроматограмм);
            return sb.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
