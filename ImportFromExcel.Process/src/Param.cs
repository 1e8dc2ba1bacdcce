using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using System.ComponentModel;

namespace ImportFromExcel
{
    /// <summary>
    /// Параметры процесса
    /// Каждый параметр имеет имя Column и значение Value
    /// </summary>
    public class Param : INotifyPropertyChanged
    {
        #region Notifying Properties

        // fields for Notifying Properties
        string _column;
        /// <summary>
        /// This is the property a column's data is written to. The enum name and member names are
        /// also resource keys used by ResourceEnumConverter.
        /// </summary>
        ParamName _value;

        #endregion

        /// <summary>
        /// Id колонки, с которой считываются данные
        /// В данном случае Id это номер колонки, а не строки
        /// </summary>
        public string Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }

        public ParamName Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Raised on every set, even when the value does not change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local first keeps an unsubscribe between the null check and the call
            // from causing a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
