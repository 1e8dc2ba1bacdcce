/*
 * Generic base for spin editors that hold one value of type T, with a step and lower and upper
 * bounds, built on BaseSpinEdit. Derived classes draw Value in RefreshView and parse input back in
 * ViewToValue, which runs when focus is lost or Return is pressed. Changes to Min and Max go to
 * BorderValuesChanged; changes to Value and Delta go to OnDependencyPropertyChanged.
 */
using System.Windows;
using System.Windows.Input;

namespace Welnovel.Controls.Common
{
    public abstract class ProtoSpinEdit<T>: BaseSpinEdit
    {
        /// <summary>
        /// Only Value binds two-way by default. Delta, Min and Max use one-way bindings unless a
        /// binding asks for another mode.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(ProtoSpinEdit<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropChanged)
        );

        public static readonly DependencyProperty DeltaProperty = DependencyProperty.Register(
            "Delta", typeof(T), typeof(ProtoSpinEdit<T>), new UIPropertyMetadata(default(T), PropChanged)
        );

        public static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            "Min", typeof(T), typeof(ProtoSpinEdit<T>), new UIPropertyMetadata(default(T), PropChanged)
        );

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max", typeof(T), typeof(ProtoSpinEdit<T>), new UIPropertyMetadata(default(T), PropChanged)
        );


        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T Delta
        {
            get { return (T)GetValue(DeltaProperty); }
            set { SetValue(DeltaProperty, value); }
        }

        public T Min
        {
            get { return (T)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public T Max
        {
            get { return (T)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        private static void PropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var double_spinner = (ProtoSpinEdit<T>)d;

            if (e.Property.Name == "Min" || e.Property.Name == "Max")
                double_spinner.BorderValuesChanged();
            else
                double_spinner.OnDependencyPropertyChanged(e.Property.Name);
        }

        /// <summary>
        /// RefreshView runs from the base constructor, before the derived constructor body, so a
        /// derived RefreshView must cope with fields that are not yet set.
        /// </summary>
        protected ProtoSpinEdit()
        {
            RefreshView();
            LostFocus += OnLostFocus;
        }

        /// <summary>
        /// This does not call the base method, so only Return does anything here: it writes the
        /// typed text to Value.
        /// </summary>
        protected override void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ViewToValue();
        }

        protected override void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ViewToValue();
        }

        protected abstract void OnDependencyPropertyChanged(string name);
        
        protected abstract void RefreshView();
        protected abstract void ViewToValue();
        protected abstract void BorderValuesChanged();
 
    }
}
