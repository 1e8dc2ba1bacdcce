/*
 * Splits a possibly lazy sequence into fixed-size pages for binding, exposing the current page,
 * the page count and four navigation commands. Changing the source or the page size resets to page
 * 1, starts a background page count and reads the first page. Pages are read through one
 * enumerator that is kept when stepping forward by exactly one page, so sequential paging does not
 * skip again from the start; any other jump rebuilds it with Skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Welnovel.LogViewer.Helpers
{
    public class Pagination<T> : NotifyPropertyChanged
    {
        /// <summary>
        /// -1 means the page count is not known yet.
        /// </summary>
        private int _totalPages = -1;
        private int _pageIndex = 1;
        private int _itemsPerPage;
        private IEnumerable<T> _pageItems;
        private IEnumerable<T> _allItems;
        /// <summary>
        /// Sits just after the current page's last item while paging moves forward one page at a
        /// time.
        /// </summary>
        private IEnumerator<T> _allItemsEnumerator;

        public ICommand GoToFirstPage { get; private set; }
        public ICommand GoToPreviousPage { get; private set; }
        public ICommand GoToNextPage { get; private set; }
        public ICommand GoToLastPage { get; private set; }

        public Pagination(int itemsPerPage)
        {
            // A null source becomes an empty sequence and runs Reset before the page size is set;
            // setting the page size then resets again.
            this.AllItems = null;
            this.ItemsPerPage = itemsPerPage;
            this.GoToFirstPage = new Command(obj => this.PageIndex = 1, obj => this.PageIndex > 1);
            this.GoToPreviousPage = new Command(obj => this.PageIndex -= 1, obj => this.PageIndex > 1);
            // Next stays enabled while the count is unknown, but Last needs a known count.
            this.GoToNextPage = new Command(obj => this.PageIndex += 1, obj => this.PageIndex < this.TotalPages || this.TotalPages < 0);
            this.GoToLastPage = new Command(obj => this.PageIndex = this.TotalPages, obj => this.PageIndex < this.TotalPages);
        }

        private void Reset()
        {
            try
            {
                // Notifications are held during the reset and replaced by one all-properties event
                // from EndInit.
                this.BeginInit();

                this.TotalPages = -1;
                this.PageIndex = 1;
                // PageIndex may already be 1 and then not reload, hence the explicit reload; it
                // comes after PageIndex so the enumerator disposed there is rebuilt from the
                // current source.
                this.PageItems = null;
            }
            finally
            {
                this.EndInit();
            }
        }

        public int ItemsPerPage
        {
            get
            {
                return this._itemsPerPage;
            }
            set
            {
                if (this.SetProperty(ref this._itemsPerPage, value, "ItemsPerPage")) this.Reset();
            }
        }

        public int TotalPages
        {
            get
            {
                return this._totalPages;
            }
            private set
            {
                // A negative value is stored first, then a background count starts.
                // Example: 25 items at 10 per page gives 2 + 1 = 3 pages, 0 items gives 0.
                this.SetProperty(ref this._totalPages, value, property: "TotalPages", properties: new[] { "HasPages" });
                if (value < 0)
                {
                    // Source and page size are captured so a count that finishes after either has
                    // changed is dropped rather than stored.
                    var items = this.AllItems;
                    var perPage = this.ItemsPerPage;
                    Task.Factory.StartNew((Action)(() =>
                    {
                        int count = items.Count();
                        int pages = count > 0 ? count / perPage + (count % perPage > 0 ? 1 : 0) : 0;
                        if (!ReferenceEquals(items, this.AllItems) || perPage != this.ItemsPerPage) return;
                        // The result is stored and announced from the task's thread.
                        this.SetProperty(ref this._totalPages, pages, property: "TotalPages", properties: new[] { "HasPages" });
                    }));
                }
            }
        }

        public bool HasPages
        {
            get
            {
                // True while the count is still pending, so the list reads as paged until the
                // count arrives.
                return this.TotalPages > 1 || this.TotalPages < 0;
            }
        }

        public int PageIndex
        {
            get
            {
                return this._pageIndex;
            }
            set
            {
                // Any move other than one page forward, including to page 1, disposes the
                // enumerator so the next load skips afresh; from page 2 to 3 at 10 per page the
                // kept enumerator simply reads items 21 to 30.
                if (value <= 1 || this.PageIndex + 1 != value)
                {
                    if (this._allItemsEnumerator != null)
                    {
                        this._allItemsEnumerator.Dispose();
                        this._allItemsEnumerator = null;
                    }
                }
                // Setting the same page number changes nothing and does not reload.
                if (this.SetProperty(ref this._pageIndex, value, "PageIndex")) this.PageItems = null;
            }
        }

        public IEnumerable<T> PageItems
        {
            get
            {
                return this._pageItems;
            }
            private set
            {
                if (value == null)
                {
                    if (this._allItemsEnumerator == null)
                    {
                        // Skip counts from the start: page 3 at 10 per page skips 20 items.
                        this._allItemsEnumerator = this.AllItems.Skip((this.PageIndex - 1) * this.ItemsPerPage).GetEnumerator();
                    }
                    // The page is read once into a list, so enumerating it again does not
                    // advance the enumerator further.
                    value = Take(this._allItemsEnumerator, this.ItemsPerPage).ToList();
                }
                this.SetProperty(ref this._pageItems, value, "PageItems");
            }
        }

        public IEnumerable<T> AllItems
        {
            get
            {
                return this._allItems;
            }
            set
            {
                if (this.SetProperty(ref this._allItems, value ?? Enumerable.Empty<T>())) this.Reset();
            }
        }

        private static IEnumerable<T> Take(IEnumerator<T> enumerator, int count)
        {
            if (enumerator == null) yield break;
            while (--count >= 0 && enumerator.MoveNext()) yield return enumerator.Current;
        }
    }
}
