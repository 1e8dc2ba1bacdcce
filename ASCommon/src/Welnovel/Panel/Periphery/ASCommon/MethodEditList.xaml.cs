/*
 * Builds a vertical list of stage blocks for the current method. Assigning Stages, usually through
 * SetModel, clears grdList and adds one auto-height row per stage that passes Filter. Each row
 * holds a header from GetBorder and a parameter ListBox from GetListBox. Every block's DataContext
 * is its stage, so the shared Source-less bindings resolve against that stage's IsEnabled,
 * IsVisible and Name. HaveError is bound to the method's HaveError and drives TitleForeground. The
 * key handler and the checkbox Loaded and Unloaded handlers forward to OrderDictionary for
 * keyboard navigation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welnovel.Controls.Common;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public partial class MethodEditList : UserControl, IControl, IPluginControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Changes go through HaveErrorChanged, which raises PropertyChanged for TitleForeground so
        /// bindings to the title colour refresh.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty HaveErrorProperty = DependencyProperty.Register("HaveError", typeof(bool), typeof(MethodEditList),
         new PropertyMetadata(false, HaveErrorChanged));

        private IEnumerable<ASStage> _stages;
        /// <summary>
        /// Each assignment rebuilds the whole grid; assigning null keeps the current rows, since
        /// BuildGridEx returns early on null.
        /// </summary>
        public IEnumerable<ASStage> Stages
        {
            get { return _stages; }
            set
            {
                _stages = value;
                BuildGridEx();
            }
        }

        private bool _enableScrollBar;
        public bool EnableScrollBar
        {
            get { return _enableScrollBar; }
            set
            {
                _enableScrollBar = value;
                OnPropertyChanged("EnableScrollBar");
            }
        }

        /// <summary>
        /// Filter and GetBorder read this only while BuildGridEx runs, so a new value shows after
        /// the next Stages assignment. True lists only special-parameter stages and drops their
        /// headers.
        /// </summary>
        private bool _showSpecialsParams;
        public bool ShowSpecialsParams
        {
            get { return _showSpecialsParams; }
            set
            {
                _showSpecialsParams = value;
                OnPropertyChanged("ShowSpecialsParams");
            }
        }

        private DataTemplate _listBoxDoubleArrayTemplate;
        public DataTemplate ListBoxDoubleArrayTemplate
        {
            // The template is looked up once and cached. If the resource isn't found,
            // TryFindResource gives null, which isn't cached, so the lookup repeats on the next
            // read.
            get { return _listBoxDoubleArrayTemplate ?? (_listBoxDoubleArrayTemplate = TryFindResource("ListBoxDoubleArrayTemplate") as DataTemplate); }
        }

        private DataTemplate _listBoxDoubleTemplate;
        [Localizable(false)]
        public DataTemplate ListBoxDoubleTemplate
        {
            get { return _listBoxDoubleTemplate ?? (_listBoxDoubleTemplate = TryFindResource("ListBoxDoubleTemplate") as DataTemplate); }
        }

        private DataTemplate _listBoxBoolTemplate;
        [Localizable(false)]
        public DataTemplate ListBoxBoolTemplate
        {
            get { return _listBoxBoolTemplate ?? (_listBoxBoolTemplate = TryFindResource("ListBoxBoolTemplate") as DataTemplate); }
        }

        private DataTemplate _listBoxIntTemplate;
        [Localizable(false)]
        public DataTemplate ListBoxIntTemplate
        {
            get { return _listBoxIntTemplate ?? (_listBoxIntTemplate = TryFindResource("ListBoxIntTemplate") as DataTemplate); }
        }

        private DataTemplate _listBoxEnumTemplate;
        [Localizable(false)]
        public DataTemplate ListBoxEnumTemplate
        {
            get { return _listBoxEnumTemplate ?? (_listBoxEnumTemplate = TryFindResource("ListBoxEnumTemplate") as DataTemplate); }
        }

        /// <summary>
        /// One instance serves every stage checkbox. It has no Source, so each target reads the
        /// stage in its DataContext. TwoWay with PropertyChanged writes each click back to that
        /// stage's IsEnabled at once.
        /// </summary>
        [Localizable(false)]
        private readonly Binding IsEnabledBinding = new Binding
            {
                Path = new PropertyPath("IsEnabled"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

        /// <summary>
        /// OneWay from the stage's IsVisible, converted by BoolToVisibility, and applied to every
        /// stage header.
        /// </summary>
        [Localizable(false)]
        private readonly Binding IsVisibleBinding = new Binding
            {
                Path = new PropertyPath("IsVisible"),
                Mode = BindingMode.OneWay,
                Converter = new BoolToVisibility()
            };

        /// <summary>
        /// Feeds the stage's IsEnabled and IsVisible to BoolToVisibility to set each parameter list
        /// box's Visibility.
        /// </summary>
        private readonly MultiBinding _visibleBindingEx;

        [Localizable(false)]
        public MethodEditList()
        {
            InitializeComponent();
            // The resources are read after InitializeComponent so the XAML dictionaries are
            // loaded. The selector is shared, so these assignments replace whatever an earlier
            // MethodEditList stored.
            ListTemplateSelector.Instance.DefaultTemplate = ListBoxDoubleTemplate;
            ListTemplateSelector.Instance.BoolTemplate = ListBoxBoolTemplate;
            ListTemplateSelector.Instance.IntTemplate = ListBoxIntTemplate;
            ListTemplateSelector.Instance.EnumTamplate = ListBoxEnumTemplate;
            ListTemplateSelector.Instance.DoubleArrayTemplate = ListBoxDoubleArrayTemplate;

            _visibleBindingEx = new MultiBinding
                {
                    Converter = new BoolToVisibility()
                };
            _visibleBindingEx.Bindings.Add(new Binding("IsEnabled"));
            _visibleBindingEx.Bindings.Add(new Binding("IsVisible"));
        }

        [Localizable(false)]
        private UIElement GetListBox(ASStage stage, int row)
        {
            var parameters = new ListBox
                {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch
                };

            // With both scrollbars disabled, the list box does no scrolling of its own inside the
            // outer layout.
            parameters.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            parameters.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);

            parameters.ItemTemplateSelector = ListTemplateSelector.Instance;
            parameters.ItemsSource = stage.Parameters;
            parameters.BorderThickness = new Thickness(0);
            // A OneWay copy of the stage's IsEnabled from the inherited DataContext, so unchecking
            // the stage checkbox disables its parameter list.
            BindingOperations.SetBinding(parameters, IsEnabledProperty, new Binding
                {
                    Path = new PropertyPath("IsEnabled"),
                    Mode = BindingMode.OneWay
                });
            // Row 1 of the block grid, below the header in row 0.
            parameters.SetValue(Grid.RowProperty, row);

            BindingOperations.SetBinding(parameters, VisibilityProperty, _visibleBindingEx);
            return parameters;
        }

        [Localizable(false)]
        private UIElement GetBorder(ASStage stage)
        {
            // In special-parameter mode no header is shown; an empty ContentControl still takes
            // row 0.
            if (ShowSpecialsParams)
            {
                return new ContentControl();
            }

            var border = new Border
            {
                Background = new SolidColorBrush(Colors.AliceBlue),
                Height = 25,
                BorderBrush = new SolidColorBrush(Colors.Transparent),
                BorderThickness = new Thickness(0)
            };
            border.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);

            var label = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                FontWeight = FontWeights.Normal,
                Margin = new Thickness(3, 0, 0, 0)
            };
            BindingOperations.SetBinding(label, TextBlock.TextProperty, new Binding
                {
                    Path = new PropertyPath("Name"),
                    Mode = BindingMode.OneWay,
                });

            // Permanent stages get only their name. Other stages also get a checkbox in a second
            // column that switches the stage on and off.
            if (stage.IsPermanent)
            {
                border.Child = label;
            }
            else
            {
                var grid = new Grid();

                // The fixed 263-pixel first column keeps the checkboxes lined up across stages
                // whatever the name length.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(263, GridUnitType.Pixel) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                grid.Children.Add(label);

                var checkBox = new CheckBox
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(51, 0, 0, 0)                    
                };

                BindingOperations.SetBinding(checkBox, ToggleButton.IsCheckedProperty, IsEnabledBinding);
                // The Tag carries the stage so OrderDictionary.ControlLoaded keys the checkbox by
                // stage.Order. The Loaded and Unloaded handlers add it to and remove it from the
                // navigation map.
                checkBox.Tag = stage;
                checkBox.Loaded += ControlLoaded;
                checkBox.Unloaded += ControlUnloaded;
                checkBox.SetValue(Grid.ColumnProperty, 1);

                grid.Children.Add(checkBox);
                border.Child = grid;
            }

            // Hides the header when the stage's IsVisible is false; the list box uses
            // _visibleBindingEx separately.
            BindingOperations.SetBinding(border, VisibilityProperty, IsVisibleBinding);
            return border;
        }

        private Grid GetGrid(ASStage stage)
        {
            // The stage set as DataContext is inherited by the header and the list box, which is
            // what all the Source-less bindings rely on.
            var grid = new Grid
            {
                DataContext = stage
            };
            grid.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            grid.Children.Add(GetBorder(stage));
            grid.Children.Add(GetListBox(stage, 1));
            return grid;
        }

        private bool Filter(ASStage stage)
        {
            // Each stage shows in exactly one of the two modes: special stages when
            // ShowSpecialsParams is true, and the rest otherwise.
            return ShowSpecialsParams ? stage.IsSpecialParams : !stage.IsSpecialParams;
        }

        private void BuildGridEx()
        {
            var stages = Stages;
            if (stages == null)
            {
                return;
            }
            // Rows and children are cleared together so stale row definitions don't remain when
            // fewer stages pass.
            grdList.RowDefinitions.Clear();
            grdList.Children.Clear();

            // index counts only kept stages, so rows stay contiguous. For stages A (special), B
            // and C with ShowSpecialsParams false, B goes to row 0 and C to row 1.
            var index = 0;

            foreach (var stage in stages)
            {
                if (Filter(stage))
                {
                    var rowDefinition = new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Auto)
                        };
                    grdList.RowDefinitions.Add(rowDefinition);

                    var grid = GetGrid(stage);
                    grid.SetValue(Grid.RowProperty, index);
                    grdList.Children.Add(grid);
                    index++;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            // Selecting all text on focus makes typed input replace the value instead of inserting
            // into it.
            textBox.SelectAll();
        }

        public IEnumerable<IPluginCommand> Commands
        {
            // No plugin commands are offered.
            get { return null; }
        }

        public FrameworkElement Control
        {
            get { return this; }
        }

        #region \ Реализация IControl

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public Brush TitleForeground
        {
            // Not a dependency property; its change is announced by HaveErrorChanged.
            get { return HaveError ? ASStatic.ErrorForeground : ASStatic.NormalForeground; }
        }

        #endregion

        private bool _isExecuted;
        /// <summary>
        /// IsActive raises no PropertyChanged, unlike IsExecuted.
        /// </summary>
        public bool IsActive { get; set; }
        public bool IsExecuted
        {
            get { return _isExecuted; }
            set
            {
                _isExecuted = value;
                OnPropertyChanged("IsExecuted");
            }
        }

        public void ChromConfigChanged()
        {

        }

        public void Inform(ControlEvent ev)
        {

        }

        private static void HaveErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MethodEditList)d).OnPropertyChanged("TitleForeground");
        }

        public bool HaveError
        {
            get { return (Boolean)GetValue(HaveErrorProperty); }
            set { SetValue(HaveErrorProperty, value); }
        }

        /// <summary>
        /// Binds HaveError to the current method's HaveError, then assigns Stages, which builds the
        /// grid, and only after that sets Method.
        /// </summary>
        public void SetModel<T>(ASBaseModel<T> model) where T: ASStage
        {
            var method = model.GetCurrentMethod();
            var binding = new Binding("HaveError")
            {
                Source = method,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this, HaveErrorProperty, binding);

            Stages = method.Stages;
            Method = method;
        }

        public object Method { get; private set; }

        #region PreviewKeyDown

        /// <summary>
        /// These three handlers pass straight to OrderDictionary, which owns the shared focus-order
        /// map.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            OrderDictionary.PreviewKeyDown(sender, e);
        }

        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            OrderDictionary.ControlLoaded(sender);
        }

        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            OrderDictionary.ControlUnLoaded(sender);
        }

        #endregion
    }
}
