using Welnovel.LogViewer.Helpers;

namespace Welnovel.LogViewer.Models
{
    /// <summary>
    /// Wraps a value with a bindable selection flag; the value itself is fixed after construction.
    /// </summary>
    public class SelectableObject<T> : NotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for selection flag
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Selection flag
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Selected object
        /// </summary>
        public T Object { get; private set; }

        /// <summary>
        /// Constructs object with selected object
        /// </summary>
        /// <param name="obj">selected object</param>
        public SelectableObject(T obj)
        {
            Object = obj;
        }
    }
}
