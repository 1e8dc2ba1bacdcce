/*
 * Mirrors the Active3DChannel property of an IAnalytic31View into a FixChannel3D dependency
 * property, and announces each new value through the inherited Changed event, tagged with the path
 * name. Bind attaches the data binding. WPF then pushes values in, and the static callback turns
 * each change into a CallChanged call.
 */
using System.Windows;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;

namespace Welnovel.Analytic31.UserControls
{
    public class Active3DChannelBind : BaseBind
    {
        public const string Active3DChannelPath = "Active3DChannel";
        public static readonly DependencyProperty Active3DChannelProperty =
            DependencyProperty.Register("Active3DChannel", typeof (FixChannel3D), typeof (Active3DChannelBind),
                                        new PropertyMetadata(null, Active3DChannelChanged));

        private static void Active3DChannelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (Active3DChannelBind)d;
            instance.CallChanged(e.NewValue, Active3DChannelPath);
        }

        public FixChannel3D Active3DChannel
        {
            get { return (FixChannel3D) GetValue(Active3DChannelProperty); }
            set { SetValue(Active3DChannelProperty, value); }
        }

        #region Overrides of BaseBind

        /// <summary>
        /// Only an IAnalytic31View gets a binding; any other source, null included, drops every
        /// binding on this object so it stops following the old view.
        /// </summary>
        public override void Bind(object source)
        {
            var _source = source;
            if (_source is IAnalytic31View)
                BindingOperations.SetBinding(this, Active3DChannelProperty, new System.Windows.Data.Binding(Active3DChannelPath) { Source = _source });
            else
                BindingOperations.ClearAllBindings(this);
        }

        #endregion
    }
}
