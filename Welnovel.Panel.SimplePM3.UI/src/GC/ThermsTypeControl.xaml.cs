/*
 * Plugs an editor for one Param into the plugin host. GetEditor builds a ThermsTypeControl whose
 * DataContext is the Param and whose ThermsType holds a ThermParams made from it. StoreParam
 * passes the target Param to that object's ToParam. The version argument is not used, and
 * GetVisualValue offers no text. The item classes below carry a resource label in Name and an
 * Index, plus a ThermostatType or an int.
 */
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.UI.ExternalEdits.Common;
using Welnovel.Panel.SimplePM3.UI.Properties;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    /// <summary>
    /// Interaction logic for ThermsTypeControl.xaml
    /// </summary>
    public partial class ThermsTypeControl : IExtEdit
    {
        private const string ID = "PM_ThermsTypeNum";
        public static readonly DependencyProperty ThermsTypeProperty =
            DependencyProperty.Register("ThermsType", typeof(ThermParams), typeof(ThermsTypeControl),
                new PropertyMetadata(null));

        public ThermParams ThermsType
        {
            get { return (ThermParams)GetValue(ThermsTypeProperty); }
            set { SetValue(ThermsTypeProperty, value); }
        }

        public ThermsTypeControl()
        {
            InitializeComponent();
        }

        string IPluginMetadata.Id
        {
            get { return ID; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            var ctl = new ThermsTypeControl();
            ctl.DataContext = contextParam;
            ctl.ThermsType = new ThermParams(contextParam);
            return ctl;
        }

        /// <summary>
        /// Does nothing for a foreign editor or one whose ThermsType was never set; the target
        /// param may differ from the one the editor was built from.
        /// </summary>
        void IExtEdit.StoreParam(object editor, Param param)
        {
            var ctl = editor as ThermsTypeControl;
            if (ctl == null || ctl.ThermsType == null)
                return;
            ctl.ThermsType.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            return null;
        }
    }

    /// <summary>
    /// Name has a protected setter, so only subclasses set it, which they do in their constructors;
    /// any caller can set Index.
    /// </summary>
    public class ThermParam : NotifyPropertyChanged
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            protected set { SetProperty(ref _name, value); }
        }

        private int _index;

        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }
    }

    /// <summary>
    /// The label comes from resources; Type starts at the enum's default value.
    /// </summary>
    public class ThermTypeParam : ThermParam
    {
        public ThermTypeParam()
        {
            Name = Resources.ThermsTypeControl_ThermostatType;
        }

        private ThermostatType _type;

        public ThermostatType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }
    }

    /// <summary>
    /// The label comes from resources; Number starts at 0.
    /// </summary>
    public class ThermNumberParam : ThermParam
    {
        public ThermNumberParam()
        {
            Name = Resources.ThermsTypeControl_Number;
        }

        private int _number;

        public int Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value); }
        }
    }
}
