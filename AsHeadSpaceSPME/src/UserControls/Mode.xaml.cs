/*
 * Shows and edits the methods of an SPME model. The Model setter selects the first method, and the
 * Method setter gives that method's stages to the two method editors and then notifies bindings.
 * The add and remove commands change the model's method list and select the new method or the one
 * that is returned. Remove is allowed only while more than one method exists. SetModel is the
 * IControl entry point for the model, and OrderDictionary receives this control on load, on unload
 * and on key preview. CountToVisibility hides a bound element unless a count exceeds one.
 */
namespace AsHeadSpaceSPME.UserControls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xaml;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Welnovel.Panel.Periphery.ASCommon;
    using Welnovel.Panel.Periphery.Common;

    /// <summary>
    /// Interaction logic for Mode.xaml
    /// </summary>
    public partial class Mode : IControl, INotifyPropertyChanged {
        #region methods

        /// <summary>
        /// Конструктор. 
        /// </summary>
        public Mode() {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>Публичное свойство "  SPMEMethod Method".</summary>
        public SPMEMethod Method {
            get { return method; }
            // The method's stages reach both editors before Method is raised, so listeners see the
            // editors already updated; a null method leaves the editors showing the previous
            // stages.
            set {
                method = value;
                Init();
                OnPropertyChanged("Method");
            }
        }

        public SPMEModel Model {
            get { return model; }
            // Picking the first method runs the Method setter, so Method is raised before Model; a
            // model with no methods gives a null Method, and a null model leaves the current
            // Method in place.
            set {
                model = value;
                if (model != null)
                    Method = model.Methods.FirstOrDefault();
                OnPropertyChanged("Model");
            }
        }

        #endregion

        private SPMEMethod method;
        private SPMEModel model;

        private void Init() {
            if (method == null) return;

            // Both the spec editor and the main method editor are given the method's Stages.
            methodControlSpec.Stages = method.Stages;
            methodControl.Stages = method.Stages;
        }

        #region IControl Members

        public IEnumerable<IPluginCommand> Commands {
            get {
                // This is an iterator, so each enumeration yields the same two commands in this
                // order, add before remove.
                yield return SPMECommands.AddMode;
                yield return SPMECommands.RemoveMode;
            }
        }

        public FrameworkElement Control {
            get { return this; }
        }

        /// <summary>
        /// Публичное свойство  Заголовок контрола. 
        /// </summary>
        public string Title {
            get { return title; }
            set {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public Brush TitleForeground {
            get { return titleForeground; }
            set {
                titleForeground = value;
                OnPropertyChanged("TitleForeground");
            }
        }

        public bool IsActive {
            get { return isActive; }
            set {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        public void Inform(ControlEvent ev) {
        }

        public void SetModel<T>(ASBaseModel<T> model) where T : ASStage {
            // The as cast turns any model that is not an SPMEModel into null, which the Model
            // setter accepts without changing Method.
            Model = model as SPMEModel;
        }

        private string title = Properties.Resources.Mode__title_Режим;
        private Brush titleForeground = new SolidColorBrush(Colors.Black);
        private bool isActive;

        #endregion

        #region IPeripheryMethodDataControl Members

        public bool IsExecuted {
            get { return isExecuted; }
            set {
                isExecuted = value;
                OnPropertyChanged("IsExecuted");
            }
        }

        private bool isExecuted;

        public void ChromConfigChanged() {
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>Событие PropertyChanged (свойство изменилось).</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Уведомляет всех подписчиков о том, что изменилось
        /// значение указанного свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        protected void OnPropertyChanged(string propertyName) {
            // Copying the handler first means an unsubscribe on another thread between the null
            // check and the call cannot leave a null delegate to invoke.
            var evt = PropertyChanged;
            if (evt != null) {
                evt(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void GridPreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // Scrolls by a quarter of the wheel delta but at least 10 pixels either way: a
            // standard notch of 120 moves 30, while a small delta of 20 (quarter 5) is raised to
            // 10 so the view still moves.
            var size = e.Delta / 4;
            const int minSize = 10;
            if (e.Delta < 0) {
                if (size > -minSize) size = -minSize;
            }
            else if (e.Delta >= 0) {
                if (size < minSize) size = minSize;
            }
            // A positive delta (wheel up) lowers the offset and scrolls up; marking the event
            // handled stops inner controls from scrolling as well.
            scView.ScrollToVerticalOffset(scView.VerticalOffset - size);
            e.Handled = true;
        }

        public bool RemoveModeCanExecute(object o) {
            // Requiring more than one method keeps at least one method in the model after a
            // removal.
            return model != null && Model.Methods.Count > 1;
        }

        public void RemoveModeExecuted(object o) {
            // Selects whatever method RemoveMethod returns, and that method is then shown in the
            // editors.
            Method = Model.RemoveMethod(Method);
        }

        public bool AddModeCanExecute(object o) {
            return model != null;
        }

        public void AddModeExecuted(object o) {
            // The new method gets a name that no existing method uses, is appended to the list and
            // is then selected.
            var method = new SPMEMethod { Name = GetUniqueNewMethodName() };

            Model.Methods.Add(method);
            Method = method;
        }

        [Localizable(false)]
        private string GetUniqueNewMethodName() {
            var newName = ASStatic.NewMethodName;
            var counter = 1;

            // Tries the base name, then "base (1)", "base (2)" and so on; with the base and "base
            // (1)" both taken, the result is "base (2)".
            while (Model.Methods.Any(a => a.Name == newName))
                newName = String.Format("{0} ({1})", ASStatic.NewMethodName, counter++);

            return newName;
        }

        private void ControlLoaded(object sender, RoutedEventArgs e) {
            OrderDictionary.ControlLoaded(sender);
        }

        private void ControlUnLoaded(object sender, RoutedEventArgs e) {
            OrderDictionary.ControlUnLoaded(sender);
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e) {
            ((TextBox)sender).SelectAll();
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e) {
            OrderDictionary.PreviewKeyDown(sender, e);
        }
    }

    public class CountToVisibility : IValueConverter {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                // Unboxing throws for null or non-int values, and the catch then returns DoNothing
                // so the target keeps its current visibility; a count of 1 gives Collapsed and 2
                // gives Visible.
                return (int)value > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception) {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Passes the value back unchanged.
            return value;
        }
        #endregion
    }
}
