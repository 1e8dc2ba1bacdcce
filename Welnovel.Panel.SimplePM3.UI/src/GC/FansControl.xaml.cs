/*
 * Edits a parameter that holds a list of fan assignments. GetEditor wraps the parameter in a new
 * FanParams collection and returns a new FansControl showing it. StoreParam writes that collection
 * back through FanParams.ToParam and ignores editors of any other type.
 */
using System.Windows;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
	using System.Windows.Controls;

    public partial class FansControl : UserControl, IExtEdit, IPluginMetadata
    {
		private const string ID = "PM_FansConfig";

        public static readonly DependencyProperty FanParamsProperty =
            DependencyProperty.Register("FanParams", typeof (FanParams), typeof (FansControl), new PropertyMetadata(null));

        public FansControl()
        {
            InitializeComponent();
        }

        public FanParams FanParams
        {
            get { return (FanParams) GetValue(FanParamsProperty); }
            set { SetValue(FanParamsProperty, value); }
        }

        public string Id => ID;

        public object GetEditor(Param contextParam, string version)
        {
            // The version argument is not read. FanParams reads Assigned once here and keeps no
            // reference to the Param, so row edits are written back by StoreParam.
            return new FansControl {DataContext = contextParam, FanParams = new FanParams(contextParam)};
        }

        public void StoreParam(object editor, Param param)
        {
            if (!(editor is FansControl control))
            {
                return;
            }

            control.FanParams.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            // No text summary is produced for this parameter.
            return null;
        }
    }
}
