/*
 * Follows the Channels3D list of an IAnalytic31View in a dependency property and raises Changed,
 * named Channels3D, each time WPF writes a new list into it. Only replacing the list counts as a
 * change; adding to or removing from the same List instance raises nothing here.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;

namespace Welnovel.Analytic31.UserControls
{
    [Localizable(false)]
    public class Channels3DBind : BaseBind
    {
        public const string Channels3DPath = "Channels3D";
        public static readonly DependencyProperty Channels3DProperty =
            DependencyProperty.Register("Channels3D", typeof (List<FixChannel3D>), typeof (Channels3DBind),
                                        new PropertyMetadata(null, Channels3DChanged));

        private static void Channels3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (Channels3DBind) d;
            instance.CallChanged(e.NewValue, Channels3DPath);
        }

        public List<FixChannel3D> Channels3D
        {
            get { return (List<FixChannel3D>) GetValue(Channels3DProperty); }
            set { SetValue(Channels3DProperty, value); }
        }

        #region Overrides of BaseBind

        /// <summary>
        /// A source that is not an IAnalytic31View, or null, clears all bindings instead of
        /// binding, so the object detaches from whatever view it followed.
        /// </summary>
        public override void Bind(object source)
        {
            var _source = source;
            if (_source is IAnalytic31View)
                BindingOperations.SetBinding(this, Channels3DProperty, new System.Windows.Data.Binding(Channels3DPath) {Source = _source});
            else
                BindingOperations.ClearAllBindings(this);
        }

        #endregion
    }
}
