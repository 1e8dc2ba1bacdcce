/*
 * LabeledControl shows one editor control, chosen by ControlType, under a Caption, and binds that
 * editor's main property to ValueBinding. Changing ValueBinding, DeltaBinding or ControlType calls
 * SetupView, which builds a new editor instance, binds it through ApplyControl and publishes it
 * through Control, raising PropertyChanged so anything bound to Control sees the replacement. No
 * editor is built until ValueBinding is set, and the DeltaValueTextBox type also waits for
 * DeltaBinding. Storage reads and writes through the _getter/_setter delegates, which by default
 * return an empty string and ignore writes.
 */
namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
    using System;
    using System.ComponentModel;
    using System.Runtime;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Controls.Common;

    /// <summary>
    ///     Interaction logic for LabeledControl.xaml
    /// </summary>
    public partial class LabeledControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof (string), typeof (LabeledControl), new PropertyMetadata(null));

        /// <summary>
        /// Default delegates make Storage read as an empty string and drop writes; only the
        /// ComboboxWithStoredValues case in SetupView replaces them.
        /// </summary>
        private Func<string> _getter;
        private Action<string> _setter;
        private BindingBase _valueBindig;
        private BindingBase _deltaBindig;
        /// <summary>
        /// Holds the editor built by the most recent SetupView call; exposed through the Control
        /// property.
        /// </summary>
        private object _control;

        private LabeledControlType _controlType;

        public LabeledControl()
        {
            InitializeComponent();
            _getter = () => string.Empty;
            _setter = (a) => { };
        }

        /// <summary>
        /// Builds a fresh editor on every call, so the previous instance is simply replaced in
        /// Control. Returns early without a value binding, so ControlType may be set first and the
        /// editor appears once ValueBinding arrives.
        /// </summary>
        private void SetupView()
        {
            if (_valueBindig == null)
                return;

            switch (ControlType)
            {
                case LabeledControlType.TextBox:
                    ApplyControl(new SpecialTextBox(), TextBox.TextProperty);
                    break;

                case LabeledControlType.Memo:
                    // TryFindResource gives null when no resource has that key, and the "as" cast
                    // gives null for a non-brush resource; either way the memo box gets a null
                    // BorderBrush.
                    var borderBrush = TryFindResource("BorderBrush") as System.Windows.Media.Brush;
                    var box = new SpecialTextBox
                              {
                                  VerticalContentAlignment = VerticalAlignment.Top,
                                  VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                                  TextWrapping = TextWrapping.Wrap,
                                  HorizontalAlignment = HorizontalAlignment.Stretch,
                                  VerticalAlignment = VerticalAlignment.Stretch,
                                  AcceptsReturn = true,
                                  AcceptsTab = true,
                                  BorderBrush = borderBrush,
                              };
                    ApplyControl( box, TextBox.TextProperty);
                    break;

                case LabeledControlType.EnumComboBox:
                    ApplyControl(new EnumComboBox(), EnumComboBox.SelectedValueProperty);
                    break;

                case LabeledControlType.ComboboxWithStoredValues:
                    var cb = new ComboboxWithStoredValues();
                    // Both delegates capture this combo box instance, so Storage reads and writes
                    // its Values.
                    _getter = () => cb.Values;
                    _setter = value => cb.Values = value;

                    ApplyControl(cb, ComboboxWithStoredValues.TextProperty);
                    break;

                case LabeledControlType.DeltaValueTextBox:
                    // The delta editor needs both bindings, so whichever of ValueBinding and
                    // DeltaBinding is set last triggers the build.
                    if (_deltaBindig == null)
                        return;
                    var deltaBox = new DeltaValueTextBox();
                    BindingOperations.SetBinding(deltaBox, DeltaValueTextBox.DeltaProperty, DeltaBinding);

                    ApplyControl(deltaBox, DeltaValueTextBox.ValueProperty);
                    break;

                case LabeledControlType.DoubleTextBox:
                    ApplyControl(new DoubleTextBox(), DeltaValueTextBox.ValueProperty);
                    break;

                case LabeledControlType.DateTimeTextBlock:
                    ApplyControl(new DateTimeTextBlock(), DateTimeTextBlock.DateTimeProperty);
                    break;

            }
        }

        /// <summary>
        /// Binds the target first and then assigns Control, so listeners to the Control change
        /// receive an already bound editor.
        /// </summary>
        private void ApplyControl(DependencyObject target, DependencyProperty property)
        {
            if (_valueBindig != null)
            {
                BindingOperations.SetBinding(target, property, _valueBindig);
            }
            Control = target;
        }

        public BindingBase ValueBinding
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _valueBindig;
            }
            set
            {
                var oldValue = _valueBindig;
                _valueBindig = value;

                // Reference comparison: assigning the same binding object again neither rebuilds
                // nor notifies. Assigning null passes this check, but SetupView then returns at
                // once and Control keeps the previous editor.
                if (oldValue == _valueBindig)
                {
                    return;
                }
                SetupView();
                OnPropertyChanged("ValueBinding");
            }
        }

        public BindingBase DeltaBinding
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _deltaBindig;
            }
            set
            {
                var oldValue = _deltaBindig;
                _deltaBindig = value;
                if (oldValue == _deltaBindig)
                {
                    return;
                }
                SetupView();
                OnPropertyChanged("DeltaBinding");
            }
        }

        public string Caption
        {
            get { return (string) GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public object Control
        {
            get { return _control; }
            set
            {
                _control = value;
                OnPropertyChanged("Control");
            }
        }

        public LabeledControlType ControlType
        {
            get { return _controlType; }
            // No equality check here, so each assignment rebuilds the editor, even with an
            // unchanged value.
            set
            {
                _controlType = value;
                SetupView();
                OnPropertyChanged("ControlType");
            }
        }

        /// <summary>
        /// Определяет сохраняемую строку
        /// </summary>
        public string Storage
        {
            // With the default delegates this returns an empty string; after the
            // ComboboxWithStoredValues case it returns that combo box's Values.
            get { return _getter(); }
            set { _setter(value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Focuses the current editor when it is a UIElement; any exception from Focus is logged
        /// through StaticLog and not rethrown.
        /// </summary>
        public void FocusControl()
        {
            try
            {
                var uiElement = Control as UIElement;
                if (uiElement != null)
                {
                    uiElement.Focus();
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }
    }
}
