/*
 * A method picker control. A project name is looked up in the project cache, and that project's
 * methods, together with the favorite methods, are exposed to the list box as a sorted, live list.
 * MethodsWrapper merges these source lists and re-raises their changes as Reset notifications on
 * the control's dispatcher. Clicking an item closes the enclosing popup, raises MethodSelected
 * with a full method path, and then stores the bare name in the two-way Method property.
 * ProjectChanged rebuilds the list and then applies Method to it, so a Method set before the
 * project is selected again later.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Profile.Helpers;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Interaction logic for MethodList.xaml
    /// </summary>
    public partial class MethodList
    {
        /// <summary>
        /// Project resolved from the cache for the current Project name, or null when no name is
        /// set; UpdateMethods and CalcMethodPath both read it.
        /// </summary>
        private Welnovel.Chromatogram.Project.Project _project;

        /// <summary>
        /// Changing IsLastMethod rebuilds the wrapper, so the name decoding in MethodsWrapper is
        /// switched on or off at once.
        /// </summary>
        private static void IsLastDateMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = (MethodList)d;
            tb.UpdateMethods();
        }

        public static readonly DependencyProperty IsLastMethodProperty =
            DependencyProperty.Register("IsLastMethod", typeof(bool), typeof(MethodList), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, IsLastDateMethodChanged));

        public bool IsLastMethod
        {
            get { return (bool)GetValue(IsLastMethodProperty); }
            set { SetValue(IsLastMethodProperty, value); }
        }

        private static void MethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var methodList = d as MethodList;
            if (methodList == null)
            {
                return;
            }

            var method = e.NewValue as string;
            // A null or empty new value leaves the list selection as it is rather than clearing
            // it.
            if (string.IsNullOrEmpty(method))
            {
                return;
            }
            // Selection is by value, so the string must equal one of the names the list holds.
            methodList.LbxMethod.SelectedItem = method;
        }

        /// <summary>
        /// Binds two-way by default, so the name chosen in MethodMouseDown flows back to the bound
        /// source.
        /// </summary>
        public static readonly DependencyProperty MethodProperty =
            DependencyProperty.Register("Method", typeof(string), typeof(MethodList),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, MethodChanged));

        public string Method
        {
            get { return (string)GetValue(MethodProperty); }
            set { SetValue(MethodProperty, value); }
        }

        private static void ProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var methodList = d as MethodList;
            if (methodList == null)
            {
                return;
            }

            var projectName = e.NewValue as string;
            if (string.IsNullOrEmpty(projectName))
            {
                // An empty name clears both the cached project and the list.
                methodList._project = null;
                methodList.Methods = null;
                return;
            }

            // A trailing backslash is trimmed before the cache lookup, so "Proj\" and "Proj"
            // resolve to the same entry.
            methodList._project = ProjectCache.Instance[projectName.TrimEnd('\\')].Project;
            methodList.UpdateMethods();
            // Method is applied again after the rebuild, against the new list.
            methodList.LbxMethod.SelectedItem = methodList.Method;
        }

        public static readonly DependencyProperty ProjectProperty =
            DependencyProperty.Register("Project", typeof(string), typeof(MethodList),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ProjectChanged));

        public string Project
        {
            get { return (string)GetValue(ProjectProperty); }
            set { SetValue(ProjectProperty, value); }
        }

        /// <summary>
        /// Replaces Methods with a new wrapper only when a project is loaded and its folder exists;
        /// otherwise the previous list stays. Both branches build the same kind of wrapper, with
        /// the decode flag equal to IsLastMethod.
        /// </summary>
        private void UpdateMethods()
        {
            if (IsLastMethod)
            {
                if (_project != null)
                {
                    // A missing or empty project folder leaves Methods unchanged rather than
                    // clearing it.
                    if (string.IsNullOrEmpty(_project.Path) || !Directory.Exists(_project.Path))
                    {
                        return;
                    }
                    Methods = new MethodsWrapper(Dispatcher, IsLastMethod, _project.Methods);
                    return;
                }
            }
            else
            {
                if (_project != null)
                {
                    if (string.IsNullOrEmpty(_project.Path) || !Directory.Exists(_project.Path))
                    {
                        return;
                    }
                    Methods = new MethodsWrapper(Dispatcher, false, _project.Methods);
                    return;
                }
            }
        }

        /// <summary>
        /// Holds the MethodsWrapper that the list box reads from; it is null after the project is
        /// cleared.
        /// </summary>
        public static readonly DependencyProperty MethodsProperty =
            DependencyProperty.Register("Methods", typeof(IEnumerable<string>), typeof(MethodList),
            new PropertyMetadata(null));

        public IEnumerable<string> Methods
        {
            get { return (IEnumerable<string>)GetValue(MethodsProperty); }
            set { SetValue(MethodsProperty, value); }
        }

        public MethodList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rooted names are returned as they are. A relative name becomes PathMethods combined with
        /// the name without its extension plus ".mthx", so "Oven.mth" turns into
        /// "&lt;PathMethods&gt;\Oven.mthx". Without a project the result is null.
        /// </summary>
        private string CalcMethodPath(string method)
        {
            if (Path.IsPathRooted(method))
                return method;

            if (_project != null)
            {
                return Path.Combine(_project.PathMethods ?? "", Path.GetFileNameWithoutExtension(method ?? "") + ".mthx");
            }

            return null;
        }

        private void MethodSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Raised with this control and the path from CalcMethodPath, which can be null when no
        /// project is loaded.
        /// </summary>
        public event Action<FrameworkElement, string> MethodSelected;

        protected virtual void RaiseMethodSelected(string obj)
        {
            // The handler is copied into a local first, so an unsubscribe between the check and
            // the call cannot lead to a null invocation.
            Action<FrameworkElement, string> handler = MethodSelected;
            if (handler != null) handler(this, obj);
        }

        private void MethodMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var lbxi = sender as ListBoxItem;
            if (lbxi == null)
            {
                return;
            }

            // The popup closes on any click on an item, even one whose data is not a method name.
            ClosePopup();

            var method = lbxi.DataContext as string;
            if (string.IsNullOrEmpty(method))
            {
                return;
            }

            // Subscribers receive the full path before Method is set to the bare list name.
            // Marking the event handled keeps later handlers on the route from acting on this
            // click.
            RaiseMethodSelected(CalcMethodPath(method));
            Method = method;

            e.Handled = true;
        }

        private void ClosePopup()
        {
            var parent = TryFindParent<Popup>(this);
            if (parent == null)
            {
                return;
            }

            parent.IsOpen = false;
        }

        /// <summary>
        /// Walks up the logical and visual tree and returns the first
        /// ancestor of the requested type.
        /// </summary>
        /// <param name="child"> The item to be processed.</param>
        /// <returns> The first ancestor of type T, if available. Otherwise null.</returns>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = GetParentObject(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return TryFindParent<T>(parentObject);
        }

        /// <summary>
        /// Tries the logical parent first and falls back to the visual parent. This lets the search
        /// cross from popup content to its Popup, which the visual tree alone does not link.
        /// </summary>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null) return null;

            //handle content elements separately
            ContentElement contentElement = child as ContentElement;
            // A content element with no content parent falls back to its logical Parent and never
            // reaches VisualTreeHelper.
            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return parent;

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            //also try searching for parent in framework elements (such as DockPanel, etc)
            FrameworkElement frameworkElement = child as FrameworkElement;
            if (frameworkElement != null)
            {
                DependencyObject parent = frameworkElement.Parent;
                if (parent != null) return parent;
            }

            //if it's not a ContentElement/FrameworkElement, rely on VisualTreeHelper
            return VisualTreeHelper.GetParent(child);
        }

    }

    /// <summary>
    /// Read-only view over several string lists plus the favorite methods. It is sorted afresh on
    /// each enumeration and reports any change only as a Reset.
    /// </summary>
    class MethodsWrapper : IEnumerable<string>, INotifyCollectionChanged
    {
        private readonly Dispatcher _dispatcher;
        private readonly bool _isLastMethod;

        /// <summary>
        /// Favorites are captured once per wrapper and always added after the lists passed in.
        /// </summary>
        private readonly Chromatogram.Project.Methods _favMethods = FavoritesMethods.Methods;

        private CompositeCollection<string> _methods;

        private readonly IEnumerable<string>[] _methodsComposition;

        public MethodsWrapper(Dispatcher dispatcher, bool isLastMethod, params IEnumerable<string>[] methods)
        {
            _dispatcher = dispatcher;
            _isLastMethod = isLastMethod;
            _methodsComposition = methods;
            ComposeParts();
            // Created with no due time, so the timer fires only after MethodsCollectionChanged
            // arms it.
            _methodsCollectionChangedTimer = new System.Threading.Timer(UpdateMethods);
           
        }


        /// <summary>
        /// Timer callback, which runs on a thread-pool thread. It toggles the global method flag
        /// through PanelThreadHelper and sends one more Reset about a second after the latest
        /// change.
        /// </summary>
        private void UpdateMethods(object state)
        {
            PanelThreadHelper.Invoke(() => GlobalFlagsManager.Instance.MethodState = !GlobalFlagsManager.Instance.MethodState);

            var handler = CollectionChanged;
            if (handler == null)
            {
                return;
            }

            // The handler is invoked asynchronously on the stored dispatcher, because WPF bindings
            // expect collection notifications on the UI thread.
            _dispatcher.BeginInvoke((Action) (() => handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))));
        }

        private void ComposeParts()
        {
            if (_methods != null)
            {
                // The previous composite is unhooked first, so running this again cannot double
                // the handler calls.
                _methods.CollectionChanged -= MethodsCollectionChanged;
            }

            var list = _methodsComposition.ToList();
            list.Add(_favMethods.Items);

            // OfType keeps only sources that implement IList<string>; any other enumerable passed
            // in is left out of the composition.
            _methods = new CompositeCollection<string>(list.OfType<IList<string>>());
            _methods.CollectionChanged += MethodsCollectionChanged;
        }

        void MethodsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each change restarts the one-shot timer at 1000 ms with no period. For example,
            // changes at 0 and 400 ms give a single callback near 1400 ms, while the flag toggle
            // and Reset below happen at once for every change.
            _methodsCollectionChangedTimer.Change(1000, 0);
            GlobalFlagsManager.Instance.MethodState = !GlobalFlagsManager.Instance.MethodState;
            var handler = CollectionChanged;
            if (handler == null)
            {
                return;
            }

            _dispatcher.BeginInvoke((Action)(() => handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset))));
        }

        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
        {
            // Each enumeration copies the composite into a list and sorts it through MethodSorter,
            // so each Reset leads to a fresh sorted read.
            IEnumerable<string> res = MethodSorter.Sort(_methods.ToList());

            if (_isLastMethod)
            {
                // With IsLastMethod on, each entry is replaced by its decoded OriginalName plus
                // ".mthx", and Distinct keeps entries that decode to the same name only once.
                res = res.Select((m) => DalreLia.DecodeName(Path.GetFileNameWithoutExtension(m))
                    .OriginalName + ".mthx").Distinct();
            }
            
            return res.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        private readonly System.Threading.Timer _methodsCollectionChangedTimer;
    }
}
