/*
 * A WPF user control that lets the user pick a method name from one or two projects. Setting
 * Project or ProjectEx resolves the path through ProjectCache into a Project. Those handlers, and
 * any change to IsLastMethod, call UpdateMethods to rebuild Methods as a MethodsWrapper over the
 * main project's methods, the extra project's methods, or both. Method is kept in step with the
 * CbxMethod combo box. A user's selection is turned into a full .mthx path by CalcMethodPath and
 * reported through MethodSelected, and typed text is stripped of characters that are invalid in
 * file names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Controls
{
    public partial class ModeMethodSelector : UserControl
    {
        /// <summary>
        /// Resolved from the Project path, and null when that path is empty. It supplies both the
        /// method list and the folder that CalcMethodPath combines names with.
        /// </summary>
        private Project _project;

        /// <summary>
        /// Resolved from ProjectEx. Its methods join the list only when its path differs from the
        /// main project's, and an empty ProjectEx leaves it unchanged.
        /// </summary>
        private Project _projectEx;

        /// <summary>
        /// Two-way by default. Any change rebuilds the method list, and the flag is passed into the
        /// MethodsWrapper that is built.
        /// </summary>
        public static readonly DependencyProperty IsLastMethodProperty = DependencyProperty.Register("IsLastMethod",
            typeof(bool), typeof(ModeMethodSelector),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.
                BindsTwoWayByDefault, IsLastMethodChanged));

        public static readonly DependencyProperty ClearButtonVisibilityProperty =
            DependencyProperty.Register("ClearButtonVisibility", typeof(Visibility),
            typeof(ModeMethodSelector), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Two-way by default, so the clear button's null reaches the binding source. A non-empty
        /// new value becomes the combo box's selected item.
        /// </summary>
        public static readonly DependencyProperty MethodProperty = DependencyProperty.Register("Method",
            typeof(string), typeof(ModeMethodSelector),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, MethodChanged));

        public static readonly DependencyProperty EmptyLabelProperty =
            DependencyProperty.Register("EmptyLabel", typeof(string), typeof(ModeMethodSelector),
            new PropertyMetadata(Welnovel.Panel.UI.Properties.Resources.ModeMethodSelectro_SelectMethod));

        public static readonly DependencyProperty ProjectSelectorTypeProperty = DependencyProperty.Register("ProjectSelectorType",
            typeof(ProjectSelectorType), typeof(ModeMethodSelector),
            new PropertyMetadata(ProjectSelectorType.Popup));

        /// <summary>
        /// Two-way by default; ProjectChanged writes null back to it when the path cannot be
        /// resolved.
        /// </summary>
        public static readonly DependencyProperty ProjectProperty = DependencyProperty.Register("Project",
            typeof(string), typeof(ModeMethodSelector),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ProjectChanged));

        /// <summary>
        /// Not two-way by default; this control only reads it.
        /// </summary>
        public static readonly DependencyProperty ProjectExProperty =
            DependencyProperty.Register("ProjectEx", typeof(string), typeof(ModeMethodSelector),
            new FrameworkPropertyMetadata(null, ProjectExChanged));

        /// <summary>
        /// Set only inside this control: to null when Project is cleared, and to a MethodsWrapper
        /// by UpdateMethods.
        /// </summary>
        public static readonly DependencyProperty MethodsProperty =
            DependencyProperty.Register("Methods", typeof(IEnumerable<string>),
            typeof(ModeMethodSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(ModeMethodSelector),
            new PropertyMetadata(false));

        /// <summary>
        /// Defaults to an Auto grid length, which GridLengthConverter parses from the string.
        /// </summary>
        public static readonly DependencyProperty LabelsColumnWidthProperty = DependencyProperty.Register("LabelsColumnWidth",
            typeof(GridLength), typeof(ModeMethodSelector),
            new PropertyMetadata(new GridLengthConverter().ConvertFrom(("Auto"))));

        public static readonly DependencyProperty ProjectVisibilityProperty = DependencyProperty.Register("ProjectVisibility",
            typeof(Visibility), typeof(ModeMethodSelector),
            new PropertyMetadata(Visibility.Visible));

        public bool IsLastMethod
        {
            get
            {
                return (bool)GetValue(IsLastMethodProperty);
            }
            set
            {
                SetValue(IsLastMethodProperty, value);
            }
        }

        public Visibility ClearButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(ClearButtonVisibilityProperty);
            }
            set
            {
                SetValue(ClearButtonVisibilityProperty, value);
            }
        }

        public string Method
        {
            get
            {
                return (string)GetValue(MethodProperty);
            }
            set
            {
                SetValue(MethodProperty, value);
            }
        }

        public string EmptyLabel
        {
            get
            {
                return (string)GetValue(EmptyLabelProperty);
            }
            set
            {
                SetValue(EmptyLabelProperty, value);
            }
        }

        public ProjectSelectorType ProjectSelectorType
        {
            get
            {
                return (ProjectSelectorType)GetValue(ProjectSelectorTypeProperty);
            }
            set
            {
                SetValue(ProjectSelectorTypeProperty, value);
            }
        }

        public string Project
        {
            get
            {
                return (string)GetValue(ProjectProperty);
            }
            set
            {
                SetValue(ProjectProperty, value);
            }
        }

        public string ProjectEx
        {
            get
            {
                return (string)GetValue(ProjectExProperty);
            }
            set
            {
                SetValue(ProjectExProperty, value);
            }
        }

        public IEnumerable<string> Methods
        {
            get
            {
                return (IList<string>)GetValue(MethodsProperty);
            }
            private set
            {
                SetValue(MethodsProperty, value);
            }
        }

        public bool IsEditable
        {
            get
            {
                return (bool)GetValue(IsEditableProperty);
            }
            set
            {
                SetValue(IsEditableProperty, value);
            }
        }

        public GridLength LabelsColumnWidth
        {
            get
            {
                return (GridLength)GetValue(LabelsColumnWidthProperty);
            }
            set
            {
                SetValue(LabelsColumnWidthProperty, value);
            }
        }

        /// <summary>
        /// Recomputed from Method on every read. It is a plain property, so no change notification
        /// accompanies it.
        /// </summary>
        public string MethodPath
        {
            get
            {
                return CalcMethodPath(Method);
            }
        }

        public Visibility ProjectVisibility
        {
            get
            {
                return (Visibility)GetValue(ProjectVisibilityProperty);
            }
            set
            {
                SetValue(ProjectVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Receives this control and the full method path. The path is null when the name is not
        /// rooted and no main project is loaded.
        /// </summary>
        public event Action<FrameworkElement, string> MethodSelected;

        public ModeMethodSelector()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list so the new flag reaches MethodsWrapper.
        /// </summary>
        private static void IsLastMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModeMethodSelector sender = d as ModeMethodSelector;
            if (sender == null)
            {
                return;
            }
            sender.UpdateMethods();
        }

        private static void MethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModeMethodSelector sender = d as ModeMethodSelector;
            if (sender == null)
            {
                return;
            }
            string newValue = e.NewValue as string;
            // Null or empty values leave the combo box's selection untouched, so clearing Method
            // does not clear the visible selection here.
            if (string.IsNullOrEmpty(newValue))
            {
                return;
            }
            sender.CbxMethod.SelectedItem = newValue;
        }

        /// <summary>
        /// A path that cannot be resolved through ProjectCache resets Project to null, which
        /// re-enters this handler with an empty path; the main project is then cleared and the
        /// method list rebuilt without it.
        /// </summary>
        private static void ProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModeMethodSelector sender = d as ModeMethodSelector;
            if (sender == null)
            {
                return;
            }
            try
            {
                string path = e.NewValue as string;
                if (string.IsNullOrEmpty(path))
                {
                    sender._project = null;
                    sender.Methods = null;
                    sender.UpdateMethods();
                    return;
                }
                // Trailing backslashes are trimmed, so C:\P\ and C:\P pass the same key to
                // ProjectCache.
                sender._project = ProjectCache.Instance[path.TrimEnd((new char[]
                {
                    '\\'
                }))].Project;
            }
            catch
            {
                sender.Project = null;
                return;
            }
            sender.UpdateMethods();
            // The list was just replaced, so the current Method is applied again as the selected
            // item.
            sender.CbxMethod.SelectedItem = sender.Method;
        }

        private static void ProjectExChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ModeMethodSelector sender = d as ModeMethodSelector;
            if (sender == null)
            {
                return;
            }
            string path = e.NewValue as string;
            // An empty path keeps the previous extra project and the current list rather than
            // clearing them.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            sender._projectEx = ProjectCache.Instance[path.TrimEnd((new char[]
            {
                '\\'
            }))].Project;
            sender.UpdateMethods();
        }

        /// <summary>
        /// Builds the list from the projects resolved so far. With neither project, or with a main
        /// project whose folder is missing, Methods is left as it was.
        /// </summary>
        private void UpdateMethods()
        {
            if (this.IsLastMethod)
            {
                if (this._project != null)
                {
                    if (string.IsNullOrEmpty(this._project.Path) || !Directory.Exists(this._project.Path))
                    {
                        return;
                    }
                    // The two lists are merged only when the paths differ ignoring case, so
                    // C:\Proj and c:\proj give a single list.
                    if (this._projectEx != null && !string.Equals(this._project.Path,
                        this._projectEx.Path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.Methods = new MethodsWrapper(Dispatcher, this.IsLastMethod,
                            new IEnumerable<string>[]
                            {
                                this._project.Methods,
                                this._projectEx.Methods
                            });
                    }
                    else
                    {
                        this.Methods = new MethodsWrapper(Dispatcher,
                            this.IsLastMethod, new IEnumerable<string>[]
                            {
                                this._project.Methods
                            });
                    }
                    // In editable mode, Method is preset to the file name without extension of
                    // what NewMethod returns; for example a returned X\method2.mthx gives method2.
                    // A null result gives an empty Method, which MethodChanged ignores.
                    if (this.IsEditable)
                    {
                        this.Method = Path.GetFileNameWithoutExtension(this._project.NewMethod("method", 0) ?? string.Empty);
                    }
                }
                else
                {
                    // Without a main project, only the extra project's methods are listed, and no
                    // name is preset even in editable mode.
                    if (this._projectEx != null)
                    {
                        this.Methods = new MethodsWrapper(Dispatcher,
                            this.IsLastMethod, new IEnumerable<string>[]
                            {
                                this._projectEx.Methods
                            });
                    }
                }
            }
            else
            {
                // These are the same steps as the branch above; IsLastMethod only changes the flag
                // passed to MethodsWrapper.
                if (this._project != null)
                {
                    if (string.IsNullOrEmpty(this._project.Path) || !Directory.Exists(this._project.Path))
                    {
                        return;
                    }
                    if (this._projectEx != null && !string.Equals(this._project.Path,
                        this._projectEx.Path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.Methods = new MethodsWrapper(Dispatcher, this.IsLastMethod,
                            new IEnumerable<string>[]
                            {
                                this._project.Methods,
                                this._projectEx.Methods
                            });
                    }
                    else
                    {
                        this.Methods = new MethodsWrapper(Dispatcher,
                            this.IsLastMethod, new IEnumerable<string>[]
                            {
                                this._project.Methods
                            });
                    }
                    if (this.IsEditable)
                    {
                        this.Method = Path.GetFileNameWithoutExtension(this._project.NewMethod("method", 0) ?? string.Empty);
                    }
                }
                else
                {
                    if (this._projectEx != null)
                    {
                        this.Methods = new MethodsWrapper(Dispatcher,
                            this.IsLastMethod, new IEnumerable<string>[]
                            {
                                this._projectEx.Methods
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Rooted names are returned unchanged. Otherwise a .mthx extension is removed and the name
        /// is placed in the main project's PathMethods folder with .mthx appended; for example
        /// run.mthx with PathMethods C:\P\M gives C:\P\M\run.mthx. Without a main project the
        /// result is null.
        /// </summary>
        private string CalcMethodPath(string method)
        {
            if (Path.IsPathRooted(method))
            {
                return method;
            }
            // The comparison is case-sensitive, so run.MTHX keeps its extension and ends up as
            // run.MTHX.mthx.
            if (Path.GetExtension(method ?? "") == ".mthx")
            {
                method = method?.Replace(".mthx", "");
            }
            if (this._project != null)
            {
                // A null PathMethods or method falls back to an empty string, so Path.Combine is
                // never given null.
                return Path.Combine(this._project.PathMethods ?? "", method ?? "") + ".mthx";
            }
            return null;
        }

        /// <summary>
        /// Reports only selections made while the pointer is over the visible, closed combo box.
        /// Selections set from code while the pointer is elsewhere therefore do not raise
        /// MethodSelected.
        /// </summary>
        private void MethodSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null)
            {
                return;
            }
            if (!comboBox.IsVisible)
            {
                return;
            }
            if (!comboBox.IsMouseOver)
            {
                return;
            }
            // Changes made while the drop-down is open are reported by MethodDropDownClosed once
            // it closes.
            if (comboBox.IsDropDownOpen)
            {
                return;
            }
            string selected = e.AddedItems.OfType<string>().FirstOrDefault<string>();
            if (string.IsNullOrEmpty(selected))
            {
                return;
            }
            this.RaiseMethodSelected(this.CalcMethodPath(selected));
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave it null.
        /// </summary>
        protected virtual void RaiseMethodSelected(string obj)
        {
            Action<FrameworkElement, string> methodSelected = this.MethodSelected;
            if (methodSelected != null)
            {
                methodSelected(this, obj);
            }
        }

        /// <summary>
        /// Removes every character listed by Path.GetInvalidFileNameChars; for example typing a/b?
        /// leaves ab. It also restores the caret index that rewriting the text would otherwise
        /// move.
        /// </summary>
        private void MethodTextChanged(object sender, TextChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null || comboBox.Text == null)
            {
                return;
            }
            // The caret belongs to the combo box's inner TextBox, so that box is found first;
            // without it, nothing changes.
            TextBox visualChild = comboBox.GetVisualChild<TextBox>();
            if (visualChild == null)
            {
                return;
            }
            int caretIndex = visualChild.CaretIndex;
            comboBox.Text = Path.GetInvalidFileNameChars().Aggregate<char, string>
                (comboBox.Text, (string current, char c) => current.Replace(c.ToString(), string.Empty));
            visualChild.CaretIndex = caretIndex;
        }

        /// <summary>
        /// Reports whatever item is selected after the drop-down closes, even if it is the same
        /// item as before.
        /// </summary>
        private void MethodDropDownClosed(object sender, EventArgs e)
        {
            string selected = this.CbxMethod.SelectedItem as string;
            if (string.IsNullOrEmpty(selected))
            {
                return;
            }
            this.RaiseMethodSelected(this.CalcMethodPath(selected));
        }

        /// <summary>
        /// Null reaches the bound source through the two-way Method binding. MethodChanged ignores
        /// empty values, so that handler does not reset the combo box selection.
        /// </summary>
        private void ClearButtonClick(object sender, RoutedEventArgs e)
        {
            this.Method = null;
        }
    }
}
