/*
 * Carries a license's name and id for the license page. Only IsActive raises PropertyChanged, so
 * Name and Id changes made after creation are not announced.
 */
using System.ComponentModel;
using Welnovel.GLPLibrary;

namespace Browser
{
    public class LicenseInfo : INotifyPropertyChanged
    {
        public string Name
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                _isActive = value;
                OnPropertyChanged(@"IsActive");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
