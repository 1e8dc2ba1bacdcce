/*
 * Editor plug-in found by its Id. GetEditor builds an Editor and its row model from a parameter,
 * and StoreParam later takes that editor and writes its rows back into a parameter.
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.CalibrCoeff
{
    public class EditorPlugin : IExtEdit, Welnovel.Panel.Plugin.Common.IPluginMetadata
    {
        private const string Id = "R_CalibrKoefExt";

        string Welnovel.Panel.Plugin.Common.IPluginMetadata.Id
        {
            get { return Id; }
        }

        object IExtEdit.GetEditor(Param contextParam, string version)
        {
            // The rows are a separate model built from the parameter, so edits reach the parameter
            // only through StoreParam.
            return new Editor {DataContext = contextParam, CalibrCoeffs = new CalibrCoeffs(contextParam)};
        }

        void IExtEdit.StoreParam(object editor, Param param)
        {
            var casted = editor as Editor;
            // Any editor that is not an Editor is ignored, and the parameter stays unchanged.
            if (casted == null) return;
            casted.CalibrCoeffs.ToParam(param);
        }

        string IExtEdit.GetVisualValue(Param param)
        {
            // Gives no text summary of the value.
            return null;
        }
    }
}
