/*
 * Base for data grid text columns that build their own cell elements. Its helper methods bind a
 * generated element to the column's value binding, plus optional foreground, background, tooltip
 * and enabled bindings, and copy the column's font settings onto the element. The column's Format,
 * StringFormat and ZeroValueText reach cell elements through bindings whose source is the column
 * itself. An optional background colorer wraps a cell element in a bar sized by the cell's value,
 * which is read by evaluating the column binding against the row item. Focus changes of generated
 * text boxes are passed on through the column's own GotFocus and LostFocus events.
 */
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Welnovel.Controls.Common
{
    public abstract class DataGridBaseColumn : DataGridTextColumn
    {
        /// <summary>
        /// Setting a colorer turns IsColorBackground on through BackgroundColorerChanged, and
        /// clearing it back to null turns the flag off.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorerProperty = DependencyProperty.Register(
            "BackgroundColorer", typeof (IBackgroundColorer), typeof (DataGridBaseColumn),
            new PropertyMetadata(null, BackgroundColorerChanged)
            );

        /// <summary>
        /// A column that leaves Format unset uses the shared DigitFormat.DefaultFormat instance.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format", typeof(DigitFormat), typeof(DataGridBaseColumn), new UIPropertyMetadata(DigitFormat.DefaultFormat)
        );

        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat", typeof(string), typeof(DataGridBaseColumn), new UIPropertyMetadata(null)
        );

        public static readonly DependencyProperty SelectAllOnLoadedProperty = DependencyProperty.Register(
            "SelectAllOnLoaded", typeof(bool), typeof(DataGridBaseColumn), new UIPropertyMetadata(false)
        );

        public static readonly DependencyProperty ZeroValueTextProperty = DependencyProperty.Register(
            "ZeroValueText", typeof(string), typeof(DataGridBaseColumn), new UIPropertyMetadata(null)
        );

        /// <summary>
        /// Backing fields for the binding properties below. A null binding means ApplyBinding
        /// clears that property on the cell element instead of binding it.
        /// </summary>
        private BindingBase _foregroundBindig;
        private BindingBase _backgroundBinding;
        private BindingBase _toolTipBinding;
        /// <summary>
        /// These are built once in the constructor with the column as their source, so every
        /// element bound through them follows later changes to the column's Format, StringFormat
        /// and ZeroValueText.
        /// </summary>
        private readonly Binding FormatBinding;
        private readonly Binding StringFormatBinding;
        private readonly Binding ZeroValueBinding;
        private BindingBase _isCellEnabledBinding;

        private static void BackgroundColorerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
             var column = (DataGridBaseColumn)d;

             // Only null versus non-null matters here; the flag is not set anywhere else.
             column.IsColorBackground = e.NewValue != null;
        }

        public IBackgroundColorer BackgroundColorer
        {
            get { return (IBackgroundColorer) GetValue(BackgroundColorerProperty); }
            set { SetValue(BackgroundColorerProperty, value); }
        }

        /// <summary>
        /// This is the pixel width given to the column when a colorer is set and the width is still
        /// Auto. It has no default, so leaving it unset gives a width of 0.
        /// </summary>
        public double ColorWidth { get; set; }
        public bool IsColorBackground { get; private set; }

        /// <summary>
        /// Without a colorer, the element is returned unchanged. Otherwise the result is the
        /// colorer's wrapper, built from the row's bound value.
        /// </summary>
        protected FrameworkElement ColorBackground(FrameworkElement element, object item)
        {
            var colorer = BackgroundColorer;

            if (colorer == null)
                return element;

            // Only an Auto width is replaced, so an explicit width on the column is kept.
            if (Width.IsAuto)
                Width = new DataGridLength(ColorWidth);

            return colorer.Wrap(element, GetItemValue(item));
        }

        /// <summary>
        /// Evaluates the column's Binding against an item without a visual cell. A throwaway
        /// ValueProvider takes the item as its DataContext, the binding is applied to its Value,
        /// and the resolved value is read straight back. A null Binding clears the property
        /// instead, so the result is null.
        /// </summary>
        protected object GetItemValue(object item)
        {
            var provider = new ValueProvider { DataContext = item };

            ApplyBinding(provider, ValueProvider.ValueProperty, Binding);

            return provider.Value;
        }

        /// <summary>
        /// Raised when a text box hooked by SubscribeGotFocus gains or loses focus, with that text
        /// box as the sender.
        /// </summary>
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        public virtual BindingBase ForegroundBinding
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]get { return _foregroundBindig; }
            set
            {
                // Assigning the same instance does nothing, so no change notification is raised.
                if (_foregroundBindig == value) return;
                _foregroundBindig = value;
                NotifyPropertyChanged("ForegroundBinding");
            }
        }

        public virtual BindingBase BackgroundBinding
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]get { return _backgroundBinding; }
            set
            {
                if (_backgroundBinding == value) return;
                _backgroundBinding = value;
                NotifyPropertyChanged("BackgroundBinding");
            }
        }

        public virtual BindingBase ToolTipBinding
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]get { return _toolTipBinding; }
            set
            {
                if (_toolTipBinding == value) return;
                _toolTipBinding = value;
                NotifyPropertyChanged("ToolTipBinding");
            }
        }

        public virtual BindingBase IsCellEnabledBinding
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]get { return _isCellEnabledBinding; }
            set
            {
                if (_isCellEnabledBinding == value) return;
                _isCellEnabledBinding = value;
                NotifyPropertyChanged("IsCellEnabledBinding");
            }
        }

        /// <summary>
        /// IsCellEnabledBinding starts as a binding to the path IsCellEnabled on the column. It is
        /// set through the property setter, so it can be replaced or set to null later.
        /// </summary>
        protected DataGridBaseColumn()
        {
            StringFormatBinding = new Binding("StringFormat") { Mode = BindingMode.OneWay, Source = this };
            FormatBinding =new Binding("Format") {Mode = BindingMode.OneWay, Source = this};
            ZeroValueBinding = new Binding("ZeroValueText") { Mode = BindingMode.OneWay, Source = this };
            IsCellEnabledBinding = new Binding("IsCellEnabled") { Mode = BindingMode.OneWay, Source = this };
        }

        /// <summary>
        /// Формат для округления вводимого числа.
        /// </summary>
        public DigitFormat Format
        {
            get { return (DigitFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Создаваемый TextBlock получит StringFormat такой же как для какого-то существующего TextBlock с Bindingом на это же свойство
        /// </summary>
        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }
        
        /// <summary>
        /// Выделить все вводимое значение при начале редактирования
        /// </summary>
        public bool SelectAllOnLoaded
        {
            get { return (bool)GetValue(SelectAllOnLoadedProperty); }
            set { SetValue(SelectAllOnLoadedProperty, value); }
        }

        public string ZeroValueText
        {
            get { return (string)GetValue(ZeroValueTextProperty); }   
            set { SetValue(ZeroValueTextProperty, value); }
        }


        /// <summary>
        /// The target property then follows the column's StringFormat.
        /// </summary>
        protected void ApplyStringFormat(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, StringFormatBinding);
        }

        protected void ApplyFormat(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, FormatBinding);
        }

        protected void ApplyZeroValue(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, ZeroValueBinding);
        }

        /// <summary>
        /// Binds the element's property to the column's Binding, then adds styling bindings chosen
        /// by element type. A TextBlock gets foreground, background and tooltip; any other Control
        /// gets foreground, background and the enabled binding; other elements get neither. TextBox
        /// is a Control, so it takes the second branch and is also hooked for focus events.
        /// </summary>
        protected void ApplyBinding(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, Binding);
            if (target is TextBlock)
            {
                ApplyForegroundBinding(target, TextBlock.ForegroundProperty);
                ApplyBackgroundBinding(target, TextBlock.BackgroundProperty);
                ApplyToolTipBinding(target, FrameworkElement.ToolTipProperty);
            }
            else
            if (target is Control)
            {
                ApplyForegroundBinding(target, Control.ForegroundProperty);
                ApplyBackgroundBinding(target, Control.BackgroundProperty);
                ApplyIsCellEnabledBinding(target, Control.IsEnabledProperty);
            }

            var textBox = target as TextBox;
            if (textBox != null)
            {
                SubscribeGotFocus(textBox);    
            }
        }

        /// <summary>
        /// Handlers are hooked only if something already listens to the column event when the
        /// element is bound. Removing a handler before adding it keeps one handler per text box
        /// even when ApplyBinding runs again on the same element.
        /// </summary>
        private void SubscribeGotFocus(TextBox textBox)
        {
            if (GotFocus != null)
            {
                textBox.GotFocus -= TextBoxGotFocus;
                textBox.GotFocus += TextBoxGotFocus;

            }
            if (LostFocus != null)
            {
                textBox.LostFocus -= TextBoxLostFocus;
                textBox.LostFocus += TextBoxLostFocus;
            }
        }

        /// <summary>
        /// The handler unhooks itself from the sending text box first, so each hook passes on one
        /// focus change. The text box is hooked again only when ApplyBinding is next called for it.
        /// </summary>
        void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).LostFocus -= TextBoxLostFocus;
            RoutedEventHandler handler = LostFocus;
            if (handler != null)
                handler(sender, e);
        }

        void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).GotFocus -= TextBoxGotFocus;
            RoutedEventHandler handler = GotFocus;
            if (handler != null)
                handler(sender, e);
        }

        protected void ApplyToolTipBinding(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, ToolTipBinding);
        }

        protected void ApplyForegroundBinding(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, ForegroundBinding);
        }

        protected void ApplyBackgroundBinding(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, BackgroundBinding);
        }

        protected void ApplyIsCellEnabledBinding(DependencyObject target, DependencyProperty property)
        {
            ApplyBinding(target, property, IsCellEnabledBinding);
        }

        /// <summary>
        /// A null binding clears any binding already on the property instead of leaving it in
        /// place; for example, setting ToolTipBinding to null removes tooltips from elements bound
        /// afterwards.
        /// </summary>
        protected void ApplyBinding(DependencyObject target, DependencyProperty property, BindingBase bind)
        {
            var bindingBase = bind;
            if (bindingBase != null)
                BindingOperations.SetBinding(target, property, bindingBase);
            else
                BindingOperations.ClearBinding(target, property);
        }

        protected void SetupBorderThickness(Control control)
        {
            control.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// Copies the column's font family, size, style, weight and foreground onto the element as
        /// text properties. Any of these that the column leaves at its default is cleared on the
        /// element.
        /// </summary>
        protected void SyncProperties(FrameworkElement e)
        {
            SyncColumnProperty(this, e, TextElement.FontFamilyProperty, FontFamilyProperty);
            SyncColumnProperty(this, e, TextElement.FontSizeProperty, FontSizeProperty);
            SyncColumnProperty(this, e, TextElement.FontStyleProperty, FontStyleProperty);
            SyncColumnProperty(this, e, TextElement.FontWeightProperty, FontWeightProperty);
            SyncColumnProperty(this, e, TextElement.ForegroundProperty, ForegroundProperty);
        }

        /// <summary>
        /// The style is set only when PickStyle returns one whose TargetType is exactly the
        /// element's type. A style that targets a base class, or has no TargetType, is skipped.
        /// </summary>
        protected void ApplyStyle(bool isEditing, bool defaultToElementStyle, FrameworkElement element)
        {
            Style style = PickStyle(isEditing, defaultToElementStyle);
            if (style == null)
                return;
            if (element.GetType() != style.TargetType)
                return;
            element.Style = style;
        }

        protected Style PickStyle(bool isEditing, bool defaultToElementStyle)
        {
            var style = isEditing ?
                EditingElementStyle :
                ElementStyle;
            
            // While editing, this falls back to ElementStyle only if the caller asks for it and
            // there is no editing style. For example, isEditing true, defaultToElementStyle false
            // and no EditingElementStyle returns null.
            if (isEditing && defaultToElementStyle && style == null)
                style = ElementStyle;
            return style;
        }

        /// <summary>
        /// True when the property gets its value from no local, style or other source, so it still
        /// holds its registered default.
        /// </summary>
        protected static bool IsDefaultValue(DependencyObject d, DependencyProperty dp)
        {
            return DependencyPropertyHelper.GetValueSource(d, dp).BaseValueSource == BaseValueSource.Default;
        }

        /// <summary>
        /// A value on the column overrides the content's own value. A default on the column clears
        /// the content's local value rather than copying the default over.
        /// </summary>
        protected static void SyncColumnProperty(DependencyObject column, DependencyObject content, DependencyProperty contentProperty, DependencyProperty columnProperty)
        {
            if (IsDefaultValue(column, columnProperty))
            {
                content.ClearValue(contentProperty);
            }
            else
            {
                object value = column.GetValue(columnProperty);
                content.SetValue(contentProperty, value);
            }
        }
    }
}
