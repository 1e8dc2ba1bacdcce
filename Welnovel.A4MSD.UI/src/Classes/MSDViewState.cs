namespace Welnovel.A4MSD.UI.Classes
{
    /// <summary>
    /// Which part of the MSD settings a view shows; the left panel and the view follow it.
    /// </summary>
    public class MSDViewState : BaseViewModel
    {
        private MSDViewType _viewType;

        public MSDViewType ViewType
        {
            get { return _viewType; }
            set
            {
                if (_viewType == value)
                    return;
                _viewType = value;
                OnPropertyChanged("ViewType");
            }
        }
    }
}
