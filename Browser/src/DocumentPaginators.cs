using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Browser
{
    /// <summary>
    /// Страницы документа на листе заданного размера с полями (сохранение в XPS).
    /// </summary>
    public class DocumentPaginatorWrapper : DocumentPaginator
    {
        private readonly DocumentPaginator _paginator;
        private readonly Size _margin;
        private Size _pageSize;

        public DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Size margin)
        {
            _paginator = paginator;
            _pageSize = pageSize;
            _margin = margin;
            // The wrapped paginator lays out on the sheet minus a margin on each side, e.g.
            // 816x1056 with margins 48x48 gives 720x960.
            _paginator.PageSize = new Size(pageSize.Width - margin.Width * 2, pageSize.Height - margin.Height * 2);
        }

        /// <summary>
        /// Shifts the inner boxes by the margin to match the visual's translation. Rect.Empty has
        /// negative infinite size, which the Rect constructor rejects, so it is returned unchanged.
        /// </summary>
        private Rect Move(Rect rect)
        {
            return rect.IsEmpty ? rect : new Rect(rect.Left + _margin.Width, rect.Top + _margin.Height, rect.Width, rect.Height);
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            var page = _paginator.GetPage(pageNumber);
            // The inner page is drawn offset by the margin, while the page itself is reported at
            // the full sheet size.
            var visual = new ContainerVisual { Transform = new TranslateTransform(_margin.Width, _margin.Height) };
            visual.Children.Add(page.Visual);
            return new DocumentPage(visual, _pageSize, Move(page.BleedBox), Move(page.ContentBox));
        }

        public override bool IsPageCountValid => _paginator.IsPageCountValid;

        public override int PageCount => _paginator.PageCount;

        public override Size PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public override IDocumentPaginatorSource Source => _paginator.Source;
    }

    /// <summary>
    /// Печать только страниц из диапазона, заданного в диалоге печати.
    /// </summary>
    public class PageRangeDocumentPaginator : DocumentPaginator
    {
        private readonly DocumentPaginator _paginator;
        private readonly int _startIndex;
        private readonly int _endIndex;

        public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
        {
            _paginator = paginator;
            // PageRange is 1-based and the inner paginator is 0-based.
            _startIndex = pageRange.PageFrom - 1;
            _endIndex = pageRange.PageTo - 1;
            // The count is computed now so the end can be clamped to the last existing page.
            _paginator.ComputePageCount();
            if (_endIndex > _paginator.PageCount - 1)
                _endIndex = _paginator.PageCount - 1;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            // Page 0 here is the first page of the range.
            return _paginator.GetPage(pageNumber + _startIndex);
        }

        public override bool IsPageCountValid => true;

        /// <summary>
        /// Pages 5..7 of a 6-page document give indices 4..5, so 2 pages. A start past the end, or
        /// after the clamped end, gives 0.
        /// </summary>
        public override int PageCount => _startIndex > _paginator.PageCount - 1 || _startIndex > _endIndex ? 0 : _endIndex - _startIndex + 1;

        public override Size PageSize
        {
            get { return _paginator.PageSize; }
            set { _paginator.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source => _paginator.Source;
    }
}
