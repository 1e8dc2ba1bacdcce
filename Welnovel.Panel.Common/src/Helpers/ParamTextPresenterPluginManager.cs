/*
 * Gives the PluginManager base class its settings for IParamTextPresenter plugins through one
 * static shared instance. These are an empty subfolder name, a file filter that accepts every
 * file, and error and debug callbacks forwarded to EventsLogger.
 */
using System;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
	internal class ParamTextPresenterPluginManager : PluginManager<IParamTextPresenter>
    {
		private static readonly ParamTextPresenterPluginManager _instance = new ParamTextPresenterPluginManager();

		public static ParamTextPresenterPluginManager Instance
		{
			get { return _instance; }
		}

		protected override string SubFolder
		{
			get { return string.Empty; }
		}

		protected override bool FileFilter(string fileName)
        {
			return true;
		}

		protected override void OnError(Exception e, string message)
        {
			EventsLogger.Error(this, e, message);
		}

		protected override void OnDebug(string message)
		{
			EventsLogger.Debug(this, message);
		}
	}
}
