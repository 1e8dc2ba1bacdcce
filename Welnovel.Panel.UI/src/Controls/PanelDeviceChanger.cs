/*
 * Two placeholder chromatograph devices whose only behaviour is a FullName taken from localized
 * resources, one for a remove-all entry and one for an add-all entry.
 */
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Controls
{
    public class RemoveDeviceDummy : ChromatographDevice
    {
        /// <summary>
        /// The base constructor needs a Param, so each placeholder passes one built from empty
        /// strings, 1 and null info.
        /// </summary>
        public RemoveDeviceDummy()
            : base(new Param("", 1, "", (ParamInfo)null, null)) { }
        public override string FullName
        {
            get { return Resources.RemoveDeviceDummy_RemoveAll; }
        }
    }
    public class AddDeviceDummy : ChromatographDevice
    {
        public AddDeviceDummy()
            : base(new Param("", 1, "", (ParamInfo)null, null)) { }
        public override string FullName
        {
            get { return Resources.AddDeviceDummy_AddAll; }
        }
    }
}
