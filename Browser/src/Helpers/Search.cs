using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Browser.Helpers
{
    /// <summary>
    /// Поиск по руководствам: строка запроса (поле поиска главного окна) и найденные совпадения
    /// (таблица страницы руководств).
    /// </summary>
    public class Search : INotifyPropertyChanged
    {
        public static Search Instance { get; } = new Search();

        private string _query;

        public string Query
        {
            get { return _query; }
            set
            {
                _query = value;
                OnPropertyChanged("Query");
            }
        }

        public ObservableCollection<SearchResult> SearchResults { get; } = new ObservableCollection<SearchResult>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Совпадение запроса на странице руководства (XPS)
    /// </summary>
    public class SearchResult
    {
        public int Index { get; set; }
        public string File { get; set; }
        public string Name { get; set; }
        public string Match { get; set; }
        public int Page { get; set; }
    }
}
