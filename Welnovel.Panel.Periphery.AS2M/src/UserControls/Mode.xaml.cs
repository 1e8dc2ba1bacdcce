/*
 * Edits one method of a loaded model in a WPF control. Setting Model selects the model's first
 * method. Setting Method runs Init, which moves the change handlers to that method, raises
 * notifications for the title properties, gives the method's stages to the two child method
 * controls and rebinds the two combo boxes. The add and remove commands change the model's method
 * list and then reassign Method, so Init runs again. A syringe message appears only after a mouse
 * press on that combo box.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M;
using Welnovel.Panel.Periphery.AS2M.Properties;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.UI.Common;

namespace Welnovel.Panel.Periphery.AS2M.UserControls
{
    /// <summary>
    /// Логика взаимодействия для Mode.xaml
    /// </summary>
    public partial class Mode : IControl, INotifyPropertyChanged, IPluginControl
    {
        public static string DefTitle = Properties.Resources.Mode_Mode;
        private string _title = DefTitle;
        private AS2MMethod _method;
        private AS2Model _model;
        private bool _isActive;
        /// <summary>
        /// Set by a mouse press on the syringe combo box and cleared by the next selection change,
        /// so a selection change made by a binding or by code shows no message; Init also clears
        /// it.
        /// </summary>
        private bool _needShowMessage;

        public Mode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method для отображения сразу на форме в контроллах.
        /// </summary>
        public AS2MMethod Method
        {
            get { return _method; }
            // The setter calls Init on every assignment, even with the same method; with null,
            // Init returns at once and the controls keep their old stages and bindings.
            set
            {
                _method = value;
                OnPropertyChanged("Method");
                Init();
            }
        }

        public AS2Model Model
        {
            get { return _model; }
            set
            {
                _model = value;
                // With a null model, Method is left as it was; with an empty method list,
                // FirstOrDefault gives null and Init does nothing.
                if (_model != null)
                    Method = _model.Methods.FirstOrDefault();
                OnPropertyChanged("Model");
            }
        }

        [Localizable(false)]
        private void Init()
        {
            if (_method == null) return;

            _needShowMessage = false;
            // Removing before adding keeps a single handler when Init runs again for the same
            // method.
            _method.StageChanged -= MethodStageChanged;
            _method.StageChanged += MethodStageChanged;
            _method.PropertyChanged -= MethodPropChange;
            _method.PropertyChanged += MethodPropChange;

            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(TitleForeground));

            // Called directly so the child controls show the new method's stages at once, not only
            // after its next StageChanged event.
            MethodStageChanged();
            cmbRg.ItemsSource = _method.SamplingTypes;

            // SetBinding replaces any binding already on cmbRg, so after Init the combo box reads
            // and writes only the newly selected method.
            BindingOperations.SetBinding(cmbRg, Selector.SelectedItemProperty,
              new Binding("SampligType")
              {
                  Source = _method,
                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                  Mode = BindingMode.TwoWay
              });

            // The syringe is bound to the shared configuration, not to the method, so it is the
            // same for every method.
            BindingOperations.SetBinding(cmbSyringe, Selector.SelectedItemProperty,
                                            new Binding("Syringe")
                                            {
                                                Source = ASStatic.Config,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                Mode = BindingMode.TwoWay
                                            });
        }

        private void MethodPropChange(object sender, PropertyChangedEventArgs e)
        {
            // Only Name and HaveError are forwarded; nameof gives the plain member name, such as
            // "Name".
            if (e.PropertyName == nameof(Method.Name))
                OnPropertyChanged(nameof(Title));

            if (e.PropertyName == nameof(Method.HaveError))
                OnPropertyChanged(nameof(TitleForeground));
        }
        private void MethodStageChanged()
        {
            methodControl.Stages = _method.Stages;
            methodControlSpec.ShowSpecialsParams = true;
            // The special-parameters control gets a one-element array holding the method's
            // Parameters.
            methodControlSpec.Stages = new[] { _method.Parameters };
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                yield return AS2MCommands.AddMode;
                yield return AS2MCommands.RemoveMode;
            }
        }

        public FrameworkElement Control => this;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// The error brush is used only when a method is selected and reports HaveError.
        /// </summary>
        public Brush TitleForeground =>
          Method == null
            ? ASStatic.NormalForeground
            : (Method.HaveError ? ASStatic.ErrorForeground : ASStatic.NormalForeground);

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public void Inform(ControlEvent ev)
        {
        }

        public void SetModel<T>(ASBaseModel<T> model) where T : ASStage
        {
            Model = model as AS2Model;
        }

        public bool IsExecuted { get; set; }

        public void ChromConfigChanged()
        {
        }

        #region Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        [Localizable(false)]
        private string GetUniqueNewMethodName()
        {
            // Example: with base name N and existing names "N" and "N (1)", the loop tries N, then
            // "N (1)", and returns "N (2)". Model must not be null.
            string name = ASStatic.NewMethodName;
            int i = 1;
            while (Model.Methods.Any(a => a.Name == name))
                name = string.Format("{0} ({1})", ASStatic.NewMethodName, i++);
            return name;
        }

        public void AddModeExecuted()
        {
            // The method is added to the model first, then selected, so Init runs on a method that
            // is already in the list.
            var method = new AS2MMethod {Name = GetUniqueNewMethodName()};
            Model.Methods.Add(method);
            Method = method;
        }
        public bool AddModeCanExecuted(object parameter)
        {
            return Model != null;
        }

        public void RemoveModeExecuted(object parameter)
        {
            // The method that RemoveMethod returns becomes the selected one, and Init runs for it.
            Method = Model.RemoveMethod(Method);
            OnPropertyChanged(nameof(Title));
        }
        public bool RemoveModeCanExecute(object parameter)
        {
            if (Model == null) return false;
            // Enabled only while more than one method exists, so the model keeps at least one.
            return Model.Methods.Count > 1;
        }

        private void CmbSyringePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _needShowMessage = true;
        }
        private void CmbSyringeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_needShowMessage)
            {
                _needShowMessage = false;
                ContentHostingService.ShowMessage(Properties.Resources.Mode_CheckSyringe);
            }
        }

        private void GridPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Example: a Delta of 120 gives 30; a Delta of 20 gives 5, raised to 10; a Delta of
            // -20 gives -5, lowered to -10; a Delta of 0 scrolls by 10. Every turn moves the view
            // at least 10 units.
            int delta = e.Delta / 4;
            if (e.Delta < 0 && delta > -10)
                delta = -10;
            else if (e.Delta >= 0 && delta < 10)
                delta = 10;

            // Subtracting the delta moves the view up for a positive wheel delta; marking the
            // event handled keeps inner controls from scrolling as well.
            scView.ScrollToVerticalOffset(scView.VerticalOffset - delta);
            e.Handled = true;
        }
        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            // Load, unload and key-down events are passed to OrderDictionary together with this
            // control.
            OrderDictionary.ControlLoaded(sender);
        }
        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            OrderDictionary.ControlUnLoaded(sender);
        }
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            OrderDictionary.PreviewKeyDown(sender, e);
        }

        /// <summary>
        /// Selecting all text on focus lets typing replace the whole value.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
    }
}
