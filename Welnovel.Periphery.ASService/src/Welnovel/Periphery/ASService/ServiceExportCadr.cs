/*
 * Defines the service command frame, with seven byte fields from Id through CalibrationZ. The
 * constructor is private, so instances come only from Create, which stamps Id with 0xF1 before
 * returning. Service builds all its frames through Create.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceExportCadr : Cadr
    {
        private ServiceExportCadr()
        {
            Add(new ByteParameter(ServiceExportId.Id));
            Add(new ByteParameter(ServiceExportId.Mode));
            Add(new ByteParameter(ServiceExportId.Engine));
            Add(new ByteParameter(ServiceExportId.Clapan));
            Add(new ByteParameter(ServiceExportId.CalibrationPosition));
            Add(new ByteParameter(ServiceExportId.ResetCalibrationPosition));
            Add(new ByteParameter(ServiceExportId.CalibrationZ));

            // The work array is built only after the seventh parameter is added.
            CreateWorkArray();
        }

        public static ServiceExportCadr Create()
        {
            ServiceExportCadr cadr = new ServiceExportCadr();
            cadr.SetValue(ServiceExportId.Id, 0xF1);
            return cadr;
        }
    }
}
