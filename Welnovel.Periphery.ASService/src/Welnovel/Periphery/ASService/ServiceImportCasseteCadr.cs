/*
 * Defines a frame of seven byte parameters: Id, CasseteCount, CasseteStart, CarreteUp,
 * CarreteDown, Syringe and Block. The work array is created after the last of these is added, and
 * no value is set here.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceImportCasseteCadr : Cadr
    {
        public ServiceImportCasseteCadr()
        {
            Add(new ByteParameter(ServiceImportCasseteId.Id));
            Add(new ByteParameter(ServiceImportCasseteId.CasseteCount));
            Add(new ByteParameter(ServiceImportCasseteId.CasseteStart));
            Add(new ByteParameter(ServiceImportCasseteId.CarreteUp));
            Add(new ByteParameter(ServiceImportCasseteId.CarreteDown));
            Add(new ByteParameter(ServiceImportCasseteId.Syringe));
            Add(new ByteParameter(ServiceImportCasseteId.Block));
            CreateWorkArray();
        }
    }
}
