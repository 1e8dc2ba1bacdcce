/*
 * Wraps a ChromatogramPackageBind that is created once in the constructor and exposed for XAML
 * binding. Assigning View stores the view and immediately binds the wrapper to it.
 */
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
    /// <summary>
    /// Interaction logic for CacheEdit.xaml
    /// </summary>
    public partial class CacheEdit : INotifyPropertyChanged
    {
        private ChromatogramPackageBind _packageBind;
        private IAnalytic31View _view;

        public CacheEdit()
        {
            InitializeComponent();
            _packageBind = new ChromatogramPackageBind(false);
        }

        public ChromatogramPackageBind PackageBind
        {
            get
            {
                return _packageBind;
            }
        }

        public IAnalytic31View View
        {
            get
            {
                return this._view;
            }

            set
            {
                this._view = value;
                // Every assignment, including null, is passed to Bind, and no PropertyChanged is
                // raised, so bindings on View itself are not notified of the change.
                this._packageBind.Bind(value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler eventHandler = this.PropertyChanged;

            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
