/*
 * Shows XPS manuals in the DocumentViewer named Manual, builds a contents tree from the package's
 * outline, lists the other XPS files in the same folder, and keeps a back-history of positions.
 * OpenDocument sends XPS files to LoadXps and every other existing file to the shell. LoadXps
 * subscribes OnGetPageComplete to the paginator; each time a page renders, that handler attaches
 * link handlers and applies any pending jump held in _page, SelectedResult or
 * NavigatorHelper.StartParameter. Link clicks and contents selections go through GoToLink, which
 * opens a web address, opens another document, or jumps to a page number encoded as "#PG_n_LNK".
 * History points store the page being left, and BackwardClick pops the last one and reloads it
 * through LoadXps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;

using Browser.Helpers;

using Welnovel.Analytic31.CommonClasses;

namespace Browser
{
    /// <summary>
    /// Страница вывода данных справочника пользователя
    /// </summary>
    [Localizable(false)]
    public partial class PageManuals : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Backing field for AssociatedDocsList. The whole list is replaced at once, because
        /// List&lt;T&gt; itself raises no change notifications.
        /// </summary>
        private List<AssociatedDoc> _associatedDocaList;
        /// <summary>
        /// Page to return to after a reload, where 0 means no pending jump. BackwardClick sets it,
        /// and OnGetPageComplete applies it and resets it once the viewer reaches it.
        /// </summary>
        private int _page;
        /// <summary>
        /// Path of the XPS document on screen. It is set only after LoadXps has displayed the file,
        /// and it becomes the FileName of every history point.
        /// </summary>
        private string _currentDocument;
        /// <summary>
        /// Set only by the constructor, so it keeps the first file even after links or history open
        /// other documents on this page.
        /// </summary>
        public static string LoadedDocument { get; set; }
        /// <summary>
        /// Список документов с той же директории
        /// </summary>
        public List<AssociatedDoc> AssociatedDocsList
        {
            get
            {
                return _associatedDocaList;
            }

            set
            {
                _associatedDocaList = value;
                // Lets a binding on AssociatedDocsList refresh when CreateAssociatedDocsList
                // assigns a new list.
                OnPropertyChanged("AssociatedDocsList");
            }
        }

        /// <summary>
        /// История перемещений (переход по ссылкам, нажатие кнопки назад/вперед)
        /// </summary>
        public List<HistoryPoint> HistoryPointsList { get; set; }

        /// <summary>
        /// Backing field for the search-grid selection. While it is non-null, OnGetPageComplete
        /// moves the viewer to its Page on every page render.
        /// </summary>
        private SearchResult _selectedResult;

        public SearchResult SelectedResult
        {
            get
            {
                return _selectedResult;
            }

            set
            {
                _selectedResult = value;
                OnPropertyChanged("SelectedResult");
            }
        }

        #endregion

        public PageManuals(string file)
        {
            InitializeComponent();

            LoadedDocument = file;
            // Starts with no pending page jump and an empty history before the first document
            // opens.
            _page = 0;
            HistoryPointsList = new List<HistoryPoint>();
            OpenDocument(file);
        }

        /// <summary>
        /// Загрузка указанного документа 
        /// </summary>
        /// <param name="file">Путь к загружаемому документу</param>
        public void OpenDocument(string file)
        {
            // A missing file leaves the page unchanged, with no log entry or message.
            if (!File.Exists(file))
            {
                return;
            }

            // This is a substring test anywhere in the path, not an extension comparison. Every
            // other existing file goes to LoadPdf.
            if (file.Contains(".xps"))
            {
                LoadXps(file);
                return;
            }

            LoadPdf(file);
        }

        #region XPS
        /// <summary>
        /// Загрузка XPS документа
        /// </summary>
        /// <param name="file">Загружаемый документ</param>
        private void LoadXps(string file)
        {
            // Any exception while loading is logged, and the viewer keeps whatever it showed
            // before.
            try
            {
                if (!File.Exists(file))
                {
                    return;
                }

                // The document is opened read-only. LoadXpsContents runs before doc.Close()
                // because it fetches the same package from PackageStore by the file's absolute
                // URI.
                var doc = new System.Windows.Xps.Packaging.XpsDocument(file, FileAccess.Read);
                var fds = doc.GetFixedDocumentSequence();
                if (fds == null)
                {
                    return;
                }

                // The handler is attached before the sequence is given to the viewer, so it runs
                // for pages rendered right after the assignment. Each newly loaded document's
                // paginator gets its own subscription.
                fds.DocumentPaginator.GetPageCompleted += OnGetPageComplete;
                Manual.Document = fds;
                // Applies the saved layout from BrowserSettings to the new document.
                SetPageView();

                LoadXpsContents(file);

                // _currentDocument changes only after display and contents succeed, so history
                // points never name a file that failed to load.
                _currentDocument = file;
                doc.Close();
                string fileName = Path.GetFileNameWithoutExtension(file);
                CurrentDocName.Text = fileName;
                CurrentDocName.ToolTip = file;
                // PageCount is read from the viewer after Document has been assigned.
                TotalPages.Text = string.Format(Properties.Resources.ManualTotalPages, Manual.PageCount);
                CreateAssociatedDocsList(file);

            }
            catch (Exception exc)
            {
                StaticLog.LogError("PageManuals | LoadXps | Ошибка загрузки " + exc.Message);
            }
        }

        /// <summary>
        /// Загрузка Pdf документа
        /// </summary>
        /// <param name="file">Загружаемый документ</param>
        private static void LoadPdf(string file)
        {
            if (!File.Exists(file))
            {
                return;
            }

            // Process.Start with a file path opens it in the application the shell associates with
            // it. The page's own state, including _currentDocument, stays as it was.
            System.Diagnostics.Process.Start(file);
        }

        /// <summary>
        /// Загружает оглавление из XPS документа
        /// </summary>
        /// <param name="fileName">Документ</param>
        private void LoadXpsContents(string fileName)
        {
            // The tree is cleared first, so a document without a structure part shows an empty
            // contents tree instead of the previous document's tree.
            ContentsTree.Items.Clear();

            // The Uri must be absolute, so fileName has to be a full path for the PackageStore
            // lookup to work.
            var package = PackageStore.GetPackage(new Uri(fileName, UriKind.Absolute));
            // Only the structure part of the first document in the sequence is read. When it is
            // absent, no contents tree is built and no auto-expansion happens.
            if (!package.PartExists(new Uri("/Documents/1/Structure/DocStructure.struct", UriKind.Relative)))
            {
                return;
            }

            using (var stream = package.GetPart(new Uri("/Documents/1/Structure/DocStructure.struct", UriKind.Relative)).GetStream())
            {
                // Setting XmlResolver to null stops the loader from resolving external DTDs or
                // entities referenced by the part.
                var document = new XmlDocument { XmlResolver = null };
                document.Load(stream);

                // Each OutlineEntry becomes one item, in document order. The query is lazy and
                // runs inside FillTree while the stream is still open. A missing attribute or a
                // non-numeric level throws, and the catch in LoadXps logs it.
                var root = from x in document.GetElementsByTagName("OutlineEntry").Cast<XmlElement>()
                           select new OutlineItem
                           {
                               Level = Convert.ToInt32(x.Attributes["OutlineLevel"].Value),
                               Description = x.Attributes["Description"].Value,
                               Target = x.Attributes["OutlineTarget"].Value
                           };

                FillTree(root);
            }

            // When the saved setting asks for it, only the top-level items are expanded.
            if (!BrowserSettings.Instance.IsExpandManualContents) return;

            foreach (TreeViewItem treeItem in ContentsTree.Items)
            {
                treeItem.IsExpanded = true;
            }
        }

        /// <summary>
        /// Заполняет оглавление документа
        /// </summary>
        /// <param name="items">Элементы оглавления</param>
        private void FillTree(IEnumerable<OutlineItem> items)
        {
            // Rebuilds nesting from a flat list of levels, tracking the previous item and its
            // level. Example with levels 1,2,3,2,1 (A to E): A goes to the root; B nests under A;
            // C nests under B. For D (2), the walk starts at C's parent B, climbs once to A while
            // curLevel drops from 3 to 2, and D is added to A. E goes to the root. A jump of more
            // than one level nests directly under the previous item. An entry above level 1 that
            // finds no parent TreeViewItem is not added.
            TreeViewItem lastItem = null;
            int curLevel = 1;

            foreach (OutlineItem item in items)
            {
                var treeItem = new TreeViewItem { Header = item.Description, Tag = item.Target };
                // Each item navigates to its Tag target when it is selected, whether by the user
                // or by FindInTree.
                treeItem.Selected += OnContentsTreeItemSelected;
                if (item.Level == 1)
                {
                    // Level-1 entries always go to the root, whatever came before them.
                    ContentsTree.Items.Add(treeItem);
                }
                else if (lastItem != null)
                {
                    if (item.Level > curLevel)
                    {
                        // Any deeper level becomes a child of the previous item, even when levels
                        // are skipped.
                        lastItem.Items.Add(treeItem);
                    }
                    else
                    {
                        // The search starts at the parent of the previous item, which is the
                        // container for the previous level. It climbs one parent for each level
                        // the outline goes back up.
                        var parent = lastItem.Parent as TreeViewItem;
                        while (item.Level != curLevel)
                        {
                            if (parent != null)
                            {
                                parent = parent.Parent as TreeViewItem;
                            }

                            curLevel--;
                        }

                        if (parent != null)
                        {
                            parent.Items.Add(treeItem);
                        }
                    }
                }

                lastItem = treeItem;
                curLevel = item.Level;
            }
        }

        /// <summary>
        /// Создает список документов, находящихся в одной директории
        /// </summary>
        /// <param name="mainFile">Основной документ</param>
        private void CreateAssociatedDocsList(string mainFile)
        {
            // GetDirectoryName returns null for a root path, so no sibling list is built in that
            // case.
            string dir = Path.GetDirectoryName(mainFile);
            if (dir == null)
            {
                return;
            }

            if (!Directory.Exists(dir))
            {
                return;
            }

            var documents = new List<AssociatedDoc>();

            // Only XPS files in the same folder, not subfolders, are listed, ordered by file name
            // without extension.
            var files =
                Directory.GetFiles(dir, "*.xps", SearchOption.TopDirectoryOnly).OrderBy(Path.GetFileNameWithoutExtension)
                    .ToList();

            foreach (var file in files)
            {
                // An exact, case-sensitive comparison with the path string that GetFiles builds
                // from dir. The current file is skipped only when the two strings match.
                if (file == mainFile)
                {
                    continue;
                }

                var doc = new AssociatedDoc
                {
                    Path = file,
                    Name = Path.GetFileNameWithoutExtension(file)
                };

                documents.Add(doc);
            }

            // Assigning through the property raises PropertyChanged, so bound controls show the
            // new list.
            AssociatedDocsList = documents;
        }

        /// <summary>
        /// Установка вида отображения документа
        /// </summary>
        /// <remarks>Просмотр документа по 1 или по 2 страницы в ряд</remarks>
        private void SetPageView()
        {
            // ManualPageView holds 0 to 3, the same numbers ManualPageViewClick stores. Any other
            // value leaves the viewer's layout as it is.
            switch (BrowserSettings.Instance.ManualPageView)
            {
                case 0: // TwoPages
                    Manual.MaxPagesAcross = 2;
                    Manual.FitToMaxPagesAcross(Manual.MaxPagesAcross);
                    // With PageScroll unchecked, ManualPreviewMouseWheel turns pages instead of
                    // letting the viewer scroll.
                    PageScroll.IsChecked = false;
                    break;
                case 1: // OnePage
                    Manual.MaxPagesAcross = 1;
                    Manual.FitToMaxPagesAcross(Manual.MaxPagesAcross);
                    PageScroll.IsChecked = false;
                    break;
                case 2: // ActualSize
                    // Actual size sets only the zoom; MaxPagesAcross keeps its previous value.
                    Manual.Zoom = 100;
                    PageScroll.IsChecked = true;
                    break;
                case 3: // Page Width
                    Manual.MaxPagesAcross = 1;
                    Manual.FitToMaxPagesAcross(Manual.MaxPagesAcross);
                    // Page width first limits the view to one page across, then scales that page
                    // to the viewer's width.
                    Manual.FitToWidth();
                    PageScroll.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Добавляет обработчик нажатий мышкой для ссылок в документе
        /// </summary>
        /// <param name="collection">Коллекция, содержащая ссылки</param>
        private void FillLinks(System.Collections.IEnumerable collection)
        {
            // Walks a fixed page's children and hooks every element that carries a NavigateUri.
            // Canvases are searched recursively so links nested inside them are found too.
            foreach (UIElement uiElement in collection)
            {
                if (FixedPage.GetNavigateUri(uiElement) != null)
                {
                    uiElement.PreviewMouseUp += OnUrlMouseUp;
                }

                var canvas = uiElement as Canvas;
                if (canvas != null)
                {
                    FillLinks(canvas.Children);
                }
            }
        }

        /// <summary>
        /// Переход по ссылке
        /// </summary>
        /// <param name="url">Ссылка в документе</param>
        private void GoToLink(string url)
        {
            try
            {
                //Если элемент ведет на сайт
                if (url.Contains("http") && NavigationService != null)
                {
                    System.Diagnostics.Process.Start(url);
                    return;
                }

                //Запись перехода по ссылке в историю переходов
                HistoryPointsList.Add(new HistoryPoint
                {
                    FileName = _currentDocument,
                    Page = Manual.MasterPageNumber
                });

                //Проверяет, ведет ли ссылка на другой документ
                if (url.ToLower().Contains("#pg") == false)
                {
                    url = url.Replace("path_", string.Empty);
                    if (url.Contains("file:///"))
                    {
                        var splitter = url.Split('/');
                        url = splitter[splitter.Length - 1]; //Имя документа
                    }

                    var data1 = url.Split('#');
                    if (data1.Length < 1)
                    {
                        return;
                    }

                    // The bare name is resolved to a path by NavigatorHelper, and an unresolved or
                    // missing file ends the jump silently.
                    var docPath = NavigatorHelper.GetDocPath(data1[0]);
                    if (!File.Exists(docPath))
                    {
                        return;
                    }

                    if (data1.Length > 1)
                    {
                        // The fragment is stored for OnGetPageComplete, which looks it up in the
                        // new document's contents tree once its pages render.
                        NavigatorHelper.StartParameter = data1[1];
                    }

                    OpenDocument(docPath);
                    return;
                }

                // Example: "#PG_12_LNK" gives page 12. An address without that pattern gives 0.
                int pageNumber = GetPageNumberByUrl(url);
                if (pageNumber == Manual.MasterPageNumber)
                {
                    return;
                }

                Manual.GoToPage(pageNumber);
                // The layout is reapplied after the jump so the saved view mode still holds.
                SetPageView();
            }
            catch
            {
                // Any exception during link handling, including a null address from a contents
                // item, ends here as a message box.
                MessageBox.Show("Incorrect link");
            }
        }

        /// <summary>
        /// Номер страницы по адресу ссылки
        /// </summary>
        /// <param name="url">Ссылка</param>
        /// <returns>Номер страницы</returns>
        private static int GetPageNumberByUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return 0;
            }

            // The pattern is case-sensitive, and its lazy group stops at the first "_LNK". For
            // example, "Doc#PG_7_LNK_2" gives "7". A non-numeric group makes Convert.ToInt32
            // throw.
            Match pageCode = Regex.Match(url, ".*#PG_(.*?)_LNK.*");
            if (pageCode.Success)
            {
                return Convert.ToInt32(pageCode.Groups[1].Value);
            }
            return 0;
        }

        /// <summary>
        /// Проверка на соответствие текста элемента дерева запросу поиска и открытие найденных пунктов
        /// </summary>
        /// <param name="items">Коллекция элементов</param>
        /// <param name="query">Поисковый запрос</param>
        /// <returns>Ссылка найденного элемента или пустая строка</returns>
        public string FindInTree(ItemCollection items, string query)
        {
            // Depth-first, in tree order; the first matching item wins.
            string result = string.Empty;
            if (string.IsNullOrEmpty(query))
            {
                return result;
            }

            foreach (TreeViewItem treeItem in items)
            {
                // The greedy pattern removes everything up to the last digit followed by a space,
                // so "2.3 Setup" becomes "Setup". The remainder must equal the query exactly,
                // because == is case-sensitive. Setting IsSelected can raise the item's Selected
                // event, which runs OnContentsTreeItemSelected and navigates to the item's target.
                if (Regex.Replace(treeItem.Header.ToString(), @".*\d ", string.Empty, RegexOptions.IgnoreCase) == query)
                {
                    treeItem.IsExpanded = true;
                    treeItem.IsSelected = true;
                    ExpandParentItems(treeItem);
                    // The Tag holds the OutlineTarget string that FillTree stored, which is the
                    // item's link address.
                    return treeItem.Tag.ToString();
                }

                if (treeItem.Items.Count != 0)
                {
                    // A child search's result is kept only if it is non-empty; otherwise the loop
                    // moves on to the next sibling.
                    result = FindInTree(treeItem.Items, query);
                }

                if (string.IsNullOrEmpty(result) == false)
                {
                    return result;
                }
            }

            return result;
        }
        
        /// <summary>
        /// Раскрывает все родительские элементы Tree Item
        /// </summary>
        /// <param name="item">Элемент, родители которого раскрываются</param>
        private static void ExpandParentItems(TreeViewItem item)
        {
            // Climbs the Parent chain and expands each TreeViewItem. It stops at the first parent
            // that is not a TreeViewItem, which is the TreeView itself.
            while (true)
            {
                var treeItem = item.Parent as TreeViewItem;
                if (treeItem == null)
                {
                    break;
                }

                treeItem.IsExpanded = true;

                item = treeItem;
            }
        }
        #endregion

        /// <summary>
        /// Поиск нужного слова в XPS документе
        /// </summary>
        /// <param name="direction">Направление поиска (часть имени кнопки поиска, например Next)</param>
        /// <param name="query">Слово, которое будем искать</param>
        private void GotoSearchResult(string direction, string query)
        {
            try
            {
                // Drives the viewer's built-in find toolbar through its template part
                // PART_FindToolBarHost. Any failed lookup or cast is caught below and logged.
                var findToolBarHost = (ToolBar)((ContentControl)Manual.Template.FindName("PART_FindToolBarHost", Manual)).Content;

                // The private text box is read through reflection and given the query. If the
                // field is not found, the toolbar keeps its current text.
                FieldInfo txtFind = findToolBarHost.GetType().GetField("FindTextBox", BindingFlags.Instance | BindingFlags.NonPublic);
                if (txtFind != null)
                {
                    ((TextBox)txtFind.GetValue(findToolBarHost)).Text = query;
                }

                // The button field name is built from direction, so "Next" gives "FindNextButton".
                // Raising ClickEvent on it runs one search step as if the button were pressed.
                var dirClick = findToolBarHost.GetType().GetField("Find" + direction + "Button", BindingFlags.Instance | BindingFlags.NonPublic);
                if (dirClick == null)
                {
                    return;
                }

                ((Button)dirClick.GetValue(findToolBarHost)).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
            catch (Exception exc)
            {
                StaticLog.LogError(exc.Message);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Отображает страницу 
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Параметры</param>
        private void OnGetPageComplete(object sender, GetPageCompletedEventArgs e)
        {
            // Runs once for each page the paginator finishes rendering. Cancelled or failed pages
            // are ignored.
            if (e.Cancelled || e.Error != null)
            {
                return;
            }

            // Link handlers have to be attached to each rendered page's visual tree, because that
            // is where the link elements are.
            FillLinks(((FixedPage)e.DocumentPage.Visual).Children);

            // The jump is repeated on every render until the viewer reports that page. _page is
            // then reset so later renders leave the position alone.
            if (_page > 0)
            {
                Manual.GoToPage(_page);
            }

            if (_page == Manual.MasterPageNumber)
            {
                _page = 0;
            }

            // While a search result is selected, every render moves the viewer back to that
            // result's page.
            if (SelectedResult != null)
            {
                Manual.GoToPage(SelectedResult.Page);
            }

            if (!string.IsNullOrEmpty(NavigatorHelper.StartParameter))
            {
                // The fragment is matched against contents titles, and the matching entry's target
                // is turned into a page number. No match gives page 0. The parameter is cleared
                // once the viewer stands on that page or the one before it.
                int page = GetPageNumberByUrl(FindInTree(ContentsTree.Items, NavigatorHelper.StartParameter));
                Manual.GoToPage(page);
                SetPageView();
                if (Manual.MasterPageNumber == page || Manual.MasterPageNumber == page - 1) //1 page behind
                {
                    NavigatorHelper.StartParameter = string.Empty;
                }
            }
        }

        /// <summary>
        /// Обработчик события нажатия мыши над ссылкой
        /// </summary>
        /// <param name="sender">Объект, вызвавший событие</param>
        /// <param name="e">Параметры мыши</param>
        private void OnUrlMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a single left click follows a link; double clicks and other buttons are
            // ignored.
            if (e.ChangedButton != MouseButton.Left || e.ClickCount != 1)
            {
                return;
            }

            // The NavigateUri is non-null here because FillLinks attaches this handler only to
            // elements that have one.
            string url = FixedPage.GetNavigateUri((UIElement)sender).ToString();
            GoToLink(url);
        }

        /// <summary>
        /// Обработчик выбора пункта оглавления
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void OnContentsTreeItemSelected(object sender, RoutedEventArgs e)
        {
            ((TreeViewItem)sender).IsExpanded = true;
            // Selected is a bubbling routed event, so the handlers on ancestor items run as well.
            // Reading ContentsTree.SelectedItem keeps the target on the entry actually selected,
            // while sender is what gets expanded.
            GoToLink(((TreeViewItem)ContentsTree.SelectedItem).Tag as string);
        }

        /// <summary>
        /// Обработчик нажатия кнопки открытия связанного документа
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void AssociatedDocsButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag is expected to hold the full path of the document to open.
            string filename = ((Button)sender).Tag.ToString();
            // The history point is added before opening, with the document and page being left.
            HistoryPointsList.Add(new HistoryPoint
            {
                FileName = _currentDocument,
                Page = Manual.MasterPageNumber
            });
            OpenDocument(filename);
        }

        /// <summary>
        /// Обработчик события использования колесика мыши по документу
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void ManualPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // In scroll mode the wheel is left to the viewer's own scrolling.
            if (PageScroll.IsChecked == true)
            {
                return;
            }

            // A negative Delta (wheel turned down) moves forward one page, a positive one moves
            // back, within the document's bounds.
            if (e.Delta < 0 && Manual.CanGoToNextPage)
            {
                Manual.NextPage();
            }

            if (e.Delta > 0 && Manual.CanGoToPreviousPage)
            {
                Manual.PreviousPage();
            }

            Manual.FitToMaxPagesAcross();
            // Updating the text box raises GoToPageTextChanged. There the page equals
            // MasterPageNumber, so no history point is added.
            GoToPage.Text = Manual.MasterPageNumber.ToString();
        }

        /// <summary>
        /// Переход назад
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void BackwardClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // With one point or none, the page goes back in the navigation journal instead,
                // and a single remaining point stays in the list. If the journal has no entry, the
                // call throws and the catch logs it.
                if (HistoryPointsList.Count <= 1)
                {
                    if (NavigationService != null)
                    {
                        NavigationService.GoBack();
                    }

                    return;
                }

                // The last point is popped. Its page is stored in _page so OnGetPageComplete moves
                // there after LoadXps reloads the file, even when that file is already open. No
                // forward list is kept.
                var historyPoint = HistoryPointsList[HistoryPointsList.Count - 1];
                _page = historyPoint.Page;
                LoadXps(historyPoint.FileName);
                HistoryPointsList.Remove(historyPoint);
            }
            catch
            {
                StaticLog.LogError("PageManuals | BackwardClick");
            }
        }

        /// <summary>
        /// Обработчик нажатий на кнопки панели инструментов библиотеки
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void ManualToolbarClick(object sender, RoutedEventArgs e)
        {
            // Dispatches on the button's Name. Unlike ManualPageViewClick, these layout changes
            // are not saved to BrowserSettings.
            switch (((Button)sender).Name)
            {
                case "Library":
                    OpenLibrary();
                    break;
                case "Print":
                    PrintDocument();
                    break;
                case "ActualSize":
                    Manual.Zoom = 100;
                    break;
                case "PageWidth":
                    Manual.FitToWidth();
                    break;
                case "OnePage":
                    Manual.MaxPagesAcross = 1;
                    Manual.FitToHeight();
                    break;
                case "TwoPages":
                    Manual.MaxPagesAcross = 2;
                    Manual.FitToMaxPagesAcross(Manual.MaxPagesAcross);
                    break;
                case "CloseSearchResult":
                    // This clears the search state shared through Search.Instance, not just this
                    // page's grid.
                    Search.Instance.SearchResults.Clear();
                    Search.Instance.Query = string.Empty;
                    SearchResultGrid.Visibility = Visibility.Hidden;
                    CloseSearchResult.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Открывает библиотеку лаборанта
        /// </summary>
        public void OpenLibrary()
        {
            // One PageLessons instance is kept in NavigatorHelper.Lessons, created on first use
            // and reused on later visits.
            if (NavigationService == null)
            {
                return;
            }

            if (NavigatorHelper.Lessons == null)
            {
                NavigatorHelper.Lessons = new PageLessons();
            }

            NavigatorHelper.Lessons.IsLibraryVisible = true;
            NavigationService.Navigate(NavigatorHelper.Lessons);
        }

        /// <summary>
        /// Обработчик установки кнопками вида отображения документа
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void ManualPageViewClick(object sender, RoutedEventArgs e)
        {
            // Each mode stores the same number SetPageView switches on, so documents loaded later
            // open with this layout.
            switch (((Button)sender).Name)
            {
                case "TwoPages":
                    Manual.MaxPagesAcross = 2;
                    Manual.FitToMaxPagesAcross(Manual.MaxPagesAcross);
                    PageScroll.IsChecked = false;
                    BrowserSettings.Instance.ManualPageView = 0;
                    break;
                case "OnePage":
                    Manual.MaxPagesAcross = 1;
                    Manual.FitToHeight();
                    PageScroll.IsChecked = false;
                    BrowserSettings.Instance.ManualPageView = 1;
                    break;
                case "ActualSize":
                    Manual.MaxPagesAcross = 1;
                    Manual.Zoom = 100;
                    PageScroll.IsChecked = true;
                    BrowserSettings.Instance.ManualPageView = 2;
                    break;
                case "PageWidth":
                    Manual.FitToWidth();
                    PageScroll.IsChecked = true;
                    BrowserSettings.Instance.ManualPageView = 3;
                    break;
            }
        }

        /// <summary>
        /// Печать документа
        /// </summary>
        private void PrintDocument()
        {
            // The dialog allows a page range. When the user picks one, the viewer's paginator is
            // wrapped so only that range is sent to the printer.
            var printDialog = new PrintDialog { UserPageRangeEnabled = true };
            if (printDialog.ShowDialog() != true)
            {
                return;
            }

            var documentPaginator = Manual.Document.DocumentPaginator;
            if (printDialog.PageRangeSelection == PageRangeSelection.UserPages)
            {
                documentPaginator = new PageRangeDocumentPaginator(Manual.Document.DocumentPaginator, printDialog.PageRange);
            }

            // The print job is named after the document title shown in the header.
            printDialog.PrintDocument(documentPaginator, CurrentDocName.Text);
        }

        /// <summary>
        /// Обработчик перехода по номеру страницы
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void GoToPageTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Parsing empty or non-numeric text throws, and the catch logs it. Valid pages run
                // from 1 to PageCount. Typing "12" passes through "1" first, so the viewer visits
                // page 1 and records a history point before moving on to 12.
                int newPage = int.Parse(GoToPage.Text);
                if (newPage > Manual.PageCount || newPage <= 0)
                {
                    return;
                }

                int prevPage = Manual.MasterPageNumber;
                if (newPage == prevPage)
                {
                    return;
                }

                // The page recorded here is the page being left, not the target page.
                HistoryPointsList.Add(new HistoryPoint
                {
                    FileName = _currentDocument,
                    Page = prevPage
                });

                Manual.GoToPage(newPage);
            }
            catch
            {
                StaticLog.LogError("PageManuals | GoToPageTextChanged");
            }
        }

        /// <summary>
        /// Обработчик кнопки контента документа
        /// </summary>
        /// <param name="sender">Кнопка</param>
        /// <param name="e">Параметры события</param>
        private void TableContentsClick(object sender, RoutedEventArgs e)
        {
            // Opens the contents menu on a plain click, as long as the button has a context menu.
            if (TableContents.ContextMenu == null)
            {
                return;
            }

            TableContents.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Обработчик события при выборе опции "Раскрывать оглавление"
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void ExpandFirstLevelChecked(object sender, RoutedEventArgs e)
        {
            if (ContentsTree == null)
            {
                return;
            }

            // Only top-level items are expanded. The saved setting also makes LoadXpsContents
            // expand them for documents loaded later.
            BrowserSettings.Instance.IsExpandManualContents = true;

            foreach (TreeViewItem treeItem in ContentsTree.Items)
            {
                treeItem.IsExpanded = true;
            }
        }

        /// <summary>
        /// Обработчик события при отмене выбора опции "Раскрывать оглавление"
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void ExpandFirstLevelUnchecked(object sender, RoutedEventArgs e)
        {
            BrowserSettings.Instance.IsExpandManualContents = false;

            foreach (TreeViewItem treeItem in ContentsTree.Items)
            {
                treeItem.IsExpanded = false;
            }
        }

        /// <summary>
        /// Обработчик загрузки страницы
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметр вызова</param>
        private void PageManualsLoaded(object sender, RoutedEventArgs e)
        {
            // Search results are grouped by their Name property. The grid and its close button
            // appear only when a query is already set.
            var view = new ListCollectionView(Search.Instance.SearchResults);
            if (view.GroupDescriptions != null)
            {
                view.GroupDescriptions.Add(new PropertyGroupDescription("Name"));
            }

            SearchResultGrid.ItemsSource = view;
            if (string.IsNullOrEmpty(Search.Instance.Query))
            {
                return;
            }

            SearchResultGrid.Visibility = Visibility.Visible;
            CloseSearchResult.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Обработчик события выбора записи поиска
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void SearchResultGridPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The result's file is reopened, then Find Next is pressed once for each result in
            // that file whose text contains the selected match, in list order. The loop stops at
            // the first result with a higher Index. For example, with Index values 1, 2 and 3 and
            // 2 selected, Next is pressed twice.
            var selectedResult = SelectedResult;
            if (selectedResult == null)
            {
                return;
            }

            OpenDocument(selectedResult.File);
            foreach (var searchResult in Search.Instance.SearchResults.Where(r => r.Match.IndexOf(selectedResult.Match, StringComparison.OrdinalIgnoreCase) != -1 && r.File == selectedResult.File))
            {
                if (searchResult.Index > selectedResult.Index)
                {
                    break;
                }

                GotoSearchResult("Next", selectedResult.Match);
            }
        }

        /// <summary>
        /// Обработчик ухода с таблицы поиска
        /// </summary>
        /// <param name="sender">Вызвавший объект</param>
        /// <param name="e">Параметры вызова</param>
        private void SearchResultGridMouseLeave(object sender, MouseEventArgs e)
        {
            // Clearing the selection stops OnGetPageComplete from pulling the viewer back to that
            // result's page.
            SelectedResult = null;
        }
        #endregion

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// One OutlineEntry from the structure part. Level 1 is top-level, Description is the title
        /// shown in the tree, and Target becomes the item's Tag, which is passed to GoToLink.
        /// </summary>
        private struct OutlineItem
        {
            public int Level;
            public string Description;
            public string Target;
        }
    }

    /// <summary>
    /// Класс записи в истории перемещений по документам
    /// </summary>
    public class HistoryPoint
    {
        /// <summary>
        /// Файл
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Номер страницы
        /// </summary>
        public int Page { get; set; }
    }

    /// <summary>
    /// Класс ассоциированного документа
    /// </summary>
    public class AssociatedDoc
    {
        /// <summary>
        /// Полный путь к файлу
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Название файла
        /// </summary>
        public string Name { get; set; }
    }
}
