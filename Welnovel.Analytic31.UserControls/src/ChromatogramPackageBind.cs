/*
 * Holds the current ChromatogramPackage, taken either from an IAnalytic31View binding or handed in
 * directly, and reports each new package through Changed. Every new value is also subscribed for
 * PropertyChanged, so changes inside the package reach BindPropertyChanged listeners. A
 * constructor flag picks which view property to follow.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls
{
    public class ChromatogramPackageBind : BaseBind
    {
        public static readonly DependencyProperty ChromatogramPackageProperty =
            DependencyProperty.Register("ChromatogramPackage", typeof (ChromatogramPackage), typeof (ChromatogramPackageBind),
                new PropertyMetadata((ChromatogramPackage) null, ChromatogramPackageChanged));

        private static void ChromatogramPackageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ChromatogramPackageBind) d;
            instance.Subscribe(e.NewValue as INotifyPropertyChanged);
            instance.RaiseChanged();
        }

        public ChromatogramPackage ChromatogramPackage
        {
            get { return (ChromatogramPackage) GetValue(ChromatogramPackageProperty); }
            set { SetValue(ChromatogramPackageProperty, value); }
        }

        public const string ChromatogramPackagePath = "ChromatogramPackage";
        public const string SpecialPackagePath = "SpecialPackage";

        /// 普通模式还是特殊模式
	    public ChromatogramPackageBind(bool special=false)
	    {
	        // With special set, the binding reads SpecialPackage from the view, and the names
	        // passed with Changed use that path too.
	        _bindPath = special? SpecialPackagePath : ChromatogramPackagePath;
	    }
	    private readonly string _bindPath;

		public override void Bind(object source)
		{
			var _source = source;
		    if (_source is IAnalytic31View)
                BindingOperations.SetBinding(this, ChromatogramPackageProperty, new System.Windows.Data.Binding(_bindPath) { Source = _source, Mode = System.Windows.Data.BindingMode.OneWay });
			else if (_source is ChromatogramPackage)
                ChromatogramPackage = (ChromatogramPackage)_source;
            else
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(this);
                this.ChromatogramPackage = null;
            }
		    // The change callback may already have subscribed this package. Subscribe removes
		    // before adding, so this second call registers nothing extra, and a null package is
		    // skipped.
		    Subscribe(ChromatogramPackage);
		}
        public void RaiseChanged()
        {
            // Sends _bindPath, not the property name, so listeners of a special instance see
            // SpecialPackage.
            CallChanged( this.ChromatogramPackage,_bindPath);
        }
	}
}
