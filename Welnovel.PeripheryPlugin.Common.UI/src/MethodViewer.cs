/*
 * Shows a BasePeripheryMethod as a scrollable form: a title row bound to the method's Name, then a
 * header grid and a value grid for each stage, built with MVHelper. Stage types with a registered
 * control use that control for their values instead. Setting Method or TitleBrush rebuilds the
 * whole form and attaches the event handlers to the current method. When the method reports
 * checked parameters, each generated label and editor is recoloured, shown or hidden, and enabled
 * or disabled according to its state. Pressing Enter in an editor, or left-clicking a label, whose
 * state is Error asks the method to correct that parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.PeripheryPlugin.Common.UI.Properties;
using Microsoft.Win32;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    public class MethodViewer: ContentControl
    {
        /// <summary>
        /// Static registry shared by every viewer: maps an exact stage runtime type to a factory
        /// for its custom UI. Registering the same type again replaces its factory.
        /// </summary>
        private static readonly Dictionary<Type, Func<IStageControl>> _dictionary = new Dictionary<Type, Func<IStageControl>>();
        private readonly ScrollViewer _scrollViewer;
        public static readonly DependencyProperty MethodProperty = DependencyProperty.Register("Method", typeof(BasePeripheryMethod), typeof(MethodViewer), new PropertyMetadata(null, MethodChanged));       
        public static readonly DependencyProperty TitleBrushProperty = DependencyProperty.Register("TitleBrush", typeof(Brush), typeof(MethodViewer), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(208, 232, 248)), TitleBrushChanged));      
        private readonly Grid _grid;
        /// <summary>
        /// Every generated label and editor of all stages, in build order. It is cleared on each
        /// rebuild and searched when parameter states arrive.
        /// </summary>
        private readonly List<ControlInfo> _listControlInfo = new List<ControlInfo>(); 

        public MethodViewer()
        {
            _scrollViewer = new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };     
            _grid = new Grid();
            _scrollViewer.Content = _grid;       
            // Lets the SharedSizeGroup columns of all nested grids share widths, so labels and
            // editors line up across stages.
            Grid.SetIsSharedSizeScope(_grid, true);
            base.Content = _scrollViewer;
        }

        public static void RegisterUIControl(Type type, Func<IStageControl> controlGenerator)
        {
            _dictionary[type] = controlGenerator;
        }
        /// <summary>
        /// Looks up the exact type, with no base-class fallback, and calls the factory on each
        /// call, so every stage gets a new control. Returns null when nothing is registered.
        /// </summary>
        private static IStageControl GetUIControl(Type type)
        {
            Func<IStageControl> func;       
            if (!_dictionary.TryGetValue(type, out func))      
                return null;
            return func();
        }

        /// <summary>
        /// Detaches from the previous method; Rebuild then attaches to the new value.
        /// </summary>
        private static void MethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MethodViewer)d).Subscribe(e.OldValue as BasePeripheryMethod, false);
            ((MethodViewer)d).Rebuild();
        }

        public BasePeripheryMethod Method
        {
            get { return (BasePeripheryMethod)GetValue(MethodProperty); }
            set { SetValue(MethodProperty, value); }
        }

        /// <summary>
        /// A new brush only reaches title rows through a rebuild, because AddRow stores the brush
        /// in each row's Border when the row is made.
        /// </summary>
        private static void TitleBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MethodViewer)d).Subscribe(e.OldValue as BasePeripheryMethod, false);
            ((MethodViewer)d).Rebuild();
        }

        public Brush TitleBrush
        {
            get { return (Brush)GetValue(TitleBrushProperty); }
            set { SetValue(TitleBrushProperty, value); }
        }

        /// <summary>
        /// Old controls are cleared before handlers are attached. CheckParameters runs last, after
        /// every ControlInfo is in the list, so a parameter check raised from it finds all
        /// controls.
        /// </summary>
        private void Rebuild()
        {
            _listControlInfo.Clear();
            _grid.Children.Clear();
            Subscribe(Method, true);
            if (Method == null)
                return;
            AddTitle();
            // Iterates a copy of the stage collection taken at this moment.
            foreach (var stage in Method.Stages.ToArray())
                AddStage(stage);
            Method.CheckParameters(false);
        }

        /// <summary>
        /// flg true attaches and false only detaches. Each handler is removed before it is added,
        /// so repeated rebuilds never leave it attached twice.
        /// </summary>
        private void Subscribe(BasePeripheryMethod method, bool flg)
        {
            if (method == null) return;
            method.ParametersIsChecked -= MethodParametersIsChecked;
            if (flg)
                method.ParametersIsChecked += MethodParametersIsChecked;
            method.OnInit -= Method_OnInit;
            if (flg)
                method.OnInit += Method_OnInit;
        }

        private void Method_OnInit(BasePeripheryMethod obj)
        {
            // Re-initialising the method rebuilds the form through GuiUtils.BeginInvoke rather
            // than inline.
            GuiUtils.BeginInvoke(Rebuild);
        }

        /// <summary>
        /// Uses the same three-column layout as the stages, so the name box lines up with the stage
        /// editors in column 2.
        /// </summary>
        private void AddTitle()
        {
            _grid.AddRow();
            var grid = new Grid();
            _grid.SetupRow(grid);
            grid.InitColumns();
            grid.Children.Add(MVHelper.CreateTextBlock(Properties.Resources.MethodViewer_AddTitle_Название));
            var textBox = new TextBox();
            var style = new Style(typeof(TextBox), Application.Current.TryFindResource("baseTextBoxStyle") as Style);
            textBox.Style = new Style(typeof(TextBox), style);
            // TextBox.Text binds two-way by default, so edits write back to the method's Name when
            // the box loses focus.
            var binding = new Binding("Name") { Source = Method };
            BindingOperations.SetBinding(textBox, TextBox.TextProperty, binding);
            Grid.SetColumn(textBox, 2);
            grid.Children.Add(textBox);
        }

        private void Correct(ParameterInfo parameterInfo)
        {
            // Reads Method once; with no method the request is ignored.
            var method = Method;
            if (method == null)
                return;
            method.Correct(parameterInfo);
        }

        /// <summary>
        /// Runs through GuiUtils.InvokeInGui. Every control is re-marked: a control with no
        /// matching entry in the list falls back to Unknown with no tooltip, so colours from an
        /// earlier check are cleared.
        /// </summary>
        private void MethodParametersIsChecked(object sender, List<StateParameterInfo> parameters)
        {
            GuiUtils.InvokeInGui(() =>
            {
                foreach (var controlInfo in _listControlInfo)
                {
                    // Both sides are cast to ParameterInfo before comparing, so the match uses the
                    // equality defined for ParameterInfo.
                    var parameterInfo = parameters.FirstOrDefault(a => (ParameterInfo)a == (ParameterInfo)controlInfo);
                    var state = ParameterInfoStates.Unknown;
                    string toolTip = null;
                    if (parameterInfo != null)
                    {
                        state = parameterInfo.State;
                        toolTip = parameterInfo.ToolTip;
                    }
                    Mark(controlInfo, state, toolTip);
                }
            });
        }
          
        /// <summary>
        /// Maps a state to colour, visibility and lock. A state not listed here only updates
        /// info.State and leaves the element as it was.
        /// </summary>
        private void Mark(ControlInfo info, ParameterInfoStates state, string toolTip)
        {
            // The state is stored so that TryCorrect only acts on controls marked Error.
            info.State = state;
            switch (state)
            {
                case ParameterInfoStates.Unknown:
                // Visible is drawn like Unknown; only Hidden collapses the control.
                case ParameterInfoStates.Visible:
                    Mark(info, Brushes.Black, toolTip, false, true);
                    break;

                case ParameterInfoStates.Error:
                    Mark(info, Brushes.Red, toolTip, false, true);
                    break;

                case ParameterInfoStates.Normal:
                    Mark(info, Brushes.Green, toolTip, false, true);
                    break;

                case ParameterInfoStates.Maximum:
                case ParameterInfoStates.Minimum:
                    Mark(info, Brushes.Blue, toolTip, false, true);
                    break;

                case ParameterInfoStates.ReadOnly:
                    // ReadOnly disables input controls; labels cannot be disabled and only turn
                    // grey.
                    Mark(info, Brushes.DarkGray, toolTip, true, true);
                    break;

                case ParameterInfoStates.Hidden:
                    Mark(info, Brushes.DarkGray, toolTip, false, false);
                    break;
            }
        }
         
        private void Mark(ControlInfo info, Brush brush, string toolTip, bool locked = false, bool visible = true)
        {
            // TextBlock is checked first because it is not a Control. Labels get colour, tooltip
            // and visibility but are never locked. Elements that are neither keep their look.
            var tb = info.Control as TextBlock;
            if (tb != null)
            {
                tb.Foreground = brush;
                tb.ToolTip = toolTip;
                tb.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                var control = info.Control as Control;
                if (control != null)
                {
                    control.Foreground = brush;
                    control.ToolTip = toolTip;
                    control.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                    // IsEnabled is set on every call, so any state other than ReadOnly re-enables
                    // an editor.
                    if (locked)
                        control.IsEnabled = false;
                    else
                        control.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Each stage takes two rows of the outer grid, header first, then values. A stage with a
        /// registered custom control fills its value grid with that control and returns early, so
        /// it adds no ControlInfo entries, is never marked and gets no correction handlers.
        /// </summary>
        private void AddStage(Stage stage)
        {  
            _grid.AddRow();  
            var grid = new Grid();
            _grid.SetupRow(grid);
            _grid.AddRow();
            var gridValues = new Grid();
            _grid.SetupRow(gridValues);
            grid.InitStage(stage, gridValues, TitleBrush);
            var guiControl = GetUIControl(stage.GetType());
            if (guiControl != null)
            {
                guiControl.SetStage(stage);
                gridValues.Children.Add((UIElement)guiControl);
                return;
            }
            // New controls are appended, then the subscription pass walks the whole list again.
            _listControlInfo.AddRange(gridValues.CreateParameters(stage));
            SubscribeToAllControls();
        }

        /// <summary>
        /// Stores each ControlInfo in its element's Tag for TryCorrect. Labels react to mouse
        /// presses and editors to key releases. Removing each handler before adding it keeps
        /// earlier stages from being subscribed twice as later stages are added.
        /// </summary>
        private void SubscribeToAllControls()
        {
            var listControlInfo = _listControlInfo;
            if (listControlInfo == null) return;
            foreach (var parameterInfoControl in listControlInfo)
            {
                var tb = parameterInfoControl.Control as TextBlock;
                if (tb != null)
                {
                    tb.Tag = parameterInfoControl;
                    tb.PreviewMouseDown -= TbPreviewMouseDown;
                    tb.PreviewMouseDown += TbPreviewMouseDown;
                }
                else
                {
                    var control = parameterInfoControl.Control as Control;
                    if (control != null)
                    {
                        control.Tag = parameterInfoControl;
                        control.PreviewKeyUp -= ControlPreviewKeyUp;
                        control.PreviewKeyUp += ControlPreviewKeyUp;
                    }
                }
            }          
        }

        private void ControlPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Reacts only to the release of the Enter key.
            if (e.Key ==Key.Return)
                TryCorrect(sender);
        }

        private void TbPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Left button only. As a preview event it runs before the label's own MouseDown
            // handler that copies on double click.
            if (e.ChangedButton == MouseButton.Left)
                TryCorrect(sender);
        }

        private void TryCorrect(object sender)
        {
            // Returns without action when the sender is not a FrameworkElement or its Tag holds no
            // ControlInfo.
            var tb = sender as FrameworkElement;
            if (tb == null)
                return;
            var parameterInfo = tb.Tag as ControlInfo;
            if (parameterInfo == null)
                return;
            // Only Error triggers correction; range and read-only states are left as they are.
            if (parameterInfo.State == ParameterInfoStates.Error)
                Correct(parameterInfo);
        }

        /// <summary>
        /// Detaches the handlers from the current method; the built form stays as it is.
        /// </summary>
        public void Dispose()
        {
            Subscribe(Method, false);
        } 
    }
}
