/*
 * Abstract base for queue view models, giving them a Result string that raises change notification
 * through SetProperty.
 */
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Tuner.Pages
{
    internal abstract class QueueViewModel : NotifyPropertyChanged
    {
        public string Result
        {
            get { return _result; }
            set { this.SetProperty<string>(ref this._result, value); }
        }

        private string _result;
    }
}
