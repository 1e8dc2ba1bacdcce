/*
 * Plugins that edit an integer index into the mode file list through ModeSelectorControl.
 * ModePlugin holds the shared editing and summary logic, and each subclass supplies only its
 * plugin id.
 */
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
	public class BlowingMethodNumber : ModePlugin
	{
		// ReSharper disable once InconsistentNaming
		private const string ID = "C_BlowingMethodNumber";

		public override string Id
		{
			get { return ID; }
		}
	}

	public abstract class ModePlugin : IExtEdit, IPluginMetadata
	{
		public abstract string Id { get; }

		public object GetEditor(Param contextParam, string version)
		{
			// The stored value is converted to int so the selector starts at the current index.
			var pm = new ModeSelectorControl { DataContext = contextParam, Value = System.Convert.ToInt32(contextParam.Assigned) };
			return pm;
		}

		public void StoreParam(object editor, Param param)
		{
			var pm = editor as ModeSelectorControl;
			if (pm == null) return;
			param.Assigned = pm.Value;
		}

		public string GetVisualValue(Param param)
		{
			if (param.Assigned == null)
				return null;
			var items = ModeFilesHelper.GetFiles(param).ToArray();
			var value = ParamValueHelper.GetValue<int>(param, p => p.Assigned);
			// An index past the end of the list shows "Error" instead of throwing; for example, 3
			// is past the end when the list holds only the "no" entry and two stored files.
			if (value >= items.Length)
				return "Error";
			return items[value];
		}

		/// <summary>
		/// Differs from BlowingMethodNumber only in the id it reports.
		/// </summary>
		public class AutoLoadMethodName : ModePlugin
		{
			// ReSharper disable once InconsistentNaming
			private const string ID = "C_AutoLoadMethodName";

			public override string Id
			{
				get { return ID; }
			}
		}
	}
}
