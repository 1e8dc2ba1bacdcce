/*
 * Describes one column of the peak table: a fixed Id, a display Name, an IsExport flag and an
 * optional Format string, each kept in a private field. Every setter assigns its field and then
 * raises PropertyChanged with the property's name, even when the new value equals the old one, so
 * bound views refresh on each assignment.
 */
using System;
using System.ComponentModel;

namespace Export2HTML
{
    public class PeakParam : INotifyPropertyChanged
    {
        #region Поля

        private string _id;
        private bool _isExport;
        private string _name;
        private string _format;

        #endregion

        #region Свойства

        /// <summary>
        ///     Уникальный идентификатор параметра.
        /// </summary>
        public String Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        ///     Указывает, нужно ли экспортировать параметр в параметры пика.
        /// </summary>
        public bool IsExport
        {
            get { return _isExport; }
            set
            {
                _isExport = value;
                OnPropertyChanged("IsExport");
            }
        }

        /// <summary>
        ///     Наименование параметра.
        /// </summary>
        public String Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        ///     Формат текстового значения параметра в параметры пика.
        /// </summary>
        public String Format
        {
            get { return _format; }
            set
            {
                _format = value;
                OnPropertyChanged("Format");
            }
        }

        #endregion

        #region IPeakParam

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied into a local first, so a subscriber removing itself between
            // the null check and the call cannot make the invocation use null.
            var temp = PropertyChanged;
            if (temp != null)
                temp(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion
}
