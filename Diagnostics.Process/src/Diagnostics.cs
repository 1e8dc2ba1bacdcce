/*
 * Host-facing plugin with a fixed id, system use and order -1000. Run hands straight to
 * Calculation.Run, while the init, clear, settings and SetValue hooks are empty, GetValue returns
 * null and IsFake returns false.
 */
using System.Threading.Tasks;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process
{
    public class Diagnostics : IProcessPlugin
    {
        #region *** IProcessPlugin Members ***

        public const string ID = "Diagnostics.Process.ID";
        /// <summary>
        /// A static, non-readonly field initialized once from resources when the type is
        /// initialized, so Name keeps that string, unlike Group and Description, which read
        /// resources on every access.
        /// </summary>
        public static string NAME = Properties.Resources.Diagnostics_NAME;

        public string Id
        {
            get { return ID; }
        }

        public int Order
        {
            get { return -1000; }
        }
        public PluginUse Use
        {
            get { return PluginUse.System; }
        }

        public string Name
        {
            get { return NAME; }
        }

        /// <summary>
        /// Icon is the only settable member; nothing in this class assigns it.
        /// </summary>
        public string Icon { get; set; }
        public string Group
        {
            get { return Properties.Resources.Diagnostics_Group; }
        }

        public string Description
        {
            get { return Properties.Resources.Diagnostics_Description; }
        }

        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            Calculation.Run(data, settings, log, parallel);
        }

        public void Init(PluginData data, Extras settings)
        {

        }

        public void Clear(PluginData data)
        {

        }

        public void InitSettings(PluginData data, Extras settings)
        {

        }

        public object GetValue(Extra extra)
        {
            return null;
        }

        public void SetValue(Extra extra, object value)
        {

        }

        public bool IsFake()
        {
            return false;
        }

        #endregion

    }
}
