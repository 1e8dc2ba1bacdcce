using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Linq;
using Welnovel.Logger;
using Welnovel.LogViewer.Helpers;

namespace Welnovel.LogViewer.Models
{
    public class Settings : NotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Backing store to provide "shared" on-change functionality for
        /// 'ToDate' and 'PrevDays' properties
        /// </summary>
        private DateTime _toDate = DateTime.Now;
        /// <summary>
        /// ToDate and PrevDays together define the load interval used by OnRefreshInterval.
        /// </summary>
        private int _prevDays = 1;

        /// <summary>
        /// End date of the display interval
        /// </summary>
        public DateTime ToDate
        {
            // The time part is dropped, so callers always get midnight of the stored day even
            // though the full time is stored.
            get { return _toDate.Date; }
            set { SetProperty(ref _toDate, value); }
        }

        /// <summary>
        /// Number of days in the display interval
        /// </summary>
        public int PrevDays
        {
            get { return _prevDays; }
            // Zero or negative values become 1, so the interval always spans at least one day.
            set { SetProperty(ref _prevDays, value > 0 ? value : 1); }
        }

        /// <summary>
        /// Match case flag for search
        /// </summary>
        private bool _matchCase;

        /// <summary>
        /// Match case flag for search
        /// </summary>
        public bool MatchCase
        {
            get { return _matchCase; }
            set { SetProperty(ref _matchCase, value); }
        }

        /// <summary>
        /// Use Regex flag for search
        /// </summary>
        private bool _useRegex;

        /// <summary>
        /// Use Regex flag for search
        /// </summary>
        public bool UseRegex
        {
            get { return _useRegex; }
            set { SetProperty(ref _useRegex, value); }
        }

        /// <summary>
        /// Backing store for search query
        /// </summary>
        private string _searchQuery;

        /// <summary>
        /// Search query
        /// </summary>
        public string SearchQuery
        {
            get { return _searchQuery; }
            set { SetProperty(ref _searchQuery, value); }
        }

        /// <summary>
        /// Backing store for filter show query
        /// </summary>
        private string _filterShowQuery;

        /// <summary>
        /// Filter show query
        /// </summary>
        public string FilterShowQuery
        {
            get { return _filterShowQuery; }
            set { SetProperty(ref _filterShowQuery, value); }
        }

        /// <summary>
        /// Backing store for filter hide query
        /// </summary>
        private string _filterHideQuery;

        /// <summary>
        /// Filter hide query
        /// </summary>
        public string FilterHideQuery
        {
            get { return _filterHideQuery; }
            set { SetProperty(ref _filterHideQuery, value); }
        }

        /// <summary>
        /// List of all recent queries
        /// </summary>
        private readonly ObservableCollection<string> _recentQueries =
            new ObservableCollection<string>(
                LogLevel.Items.Concat(from item in LogLevel.Items select "^" + item + "$"));

        /// <summary>
        /// List of all recent queries
        /// </summary>
        public IList<string> RecentQueries { get { return _recentQueries; } }
        #endregion

        #region Methods
        /// <summary>
        /// Adds given query to recent queries
        /// </summary>
        /// <param name="query"></param>
        internal void AddToRecentQueries(string query)
        {
            // Empty queries and duplicates are skipped; the list only grows and is never trimmed.
            if (!String.IsNullOrEmpty(query) && !RecentQueries.Contains(query))
                RecentQueries.Add(query);
        }
        #endregion
    }
}
