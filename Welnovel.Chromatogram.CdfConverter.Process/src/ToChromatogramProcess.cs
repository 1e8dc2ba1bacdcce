/*
 * Registers a CDF import entry with the plugin host, giving its id, order, input use, name, icon
 * and group from resources. Its Run rejects every call with NotSupportedException.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.CdfConverter.Process.Properties;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Welnovel.Chromatogram.CdfConverter.Process
{
    internal class ToChromatogramProcess : IProcessPlugin
    {
        public const string Id = "Welnovel.Chromatogram.CdfConverter.Process";

        /// <summary>
        /// Позиция процесса в последовательности вызова плагинов.
        /// </summary>
        const int Order = 1001 * -1;


        #region IPluginMetadata members

        string IPluginMetadata.Id
        {
            get { return Id; }
        }

        #endregion

        #region IPluginInfo members

        int IPluginInfo.Order
        {
            get { return Order; }
        }

        PluginUse IPluginInfo.Use
        {
            get
            {
                // Marks this plugin as an input step, while ToCdfProcess is an export step.
                return PluginUse.Input;
            }
        }

        string IPluginInfo.Name
        {
            get { return Resources.ToChromatogramProcessName; }
        }

        string IPluginInfo.Icon
        {
            get {return Properties.Resources.Plugin_Icon; }
        }

        string IPluginInfo.Group
        {
            // Uses the import group resource, not Process_Group.
            get {return Properties.Resources.Process_Group_Import; }
        }

        string IPluginInfo.Description
        {
            get { return Resources.ToChromatogramProcessName; }
        }

        #endregion

        #region IProcessPlugin members

        void IProcessPlugin.Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            // Every call raises NotSupportedException to the caller, and no conversion is
            // attempted.
            throw new NotSupportedException();
        }
        #endregion
    }
}
