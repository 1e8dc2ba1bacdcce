/*
 * Defines a frame of nine byte parameters: Id, Cassete, Carete, Syringe, Touch, SyringeDet1
 * through SyringeDet3, and Block. Unlike ServiceExportCadr, it has a public constructor and sets
 * no Id value.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceImport24Cadr : Cadr
    {
        public ServiceImport24Cadr()
        {
            Add(new ByteParameter(ServiceImport24Id.Id));
            Add(new ByteParameter(ServiceImport24Id.Cassete));
            Add(new ByteParameter(ServiceImport24Id.Carete));
            Add(new ByteParameter(ServiceImport24Id.Syringe));
            Add(new ByteParameter(ServiceImport24Id.Touch));
            Add(new ByteParameter(ServiceImport24Id.SyringeDet1));
            Add(new ByteParameter(ServiceImport24Id.SyringeDet2));
            Add(new ByteParameter(ServiceImport24Id.SyringeDet3));
            Add(new ByteParameter(ServiceImport24Id.Block));

            // CreateWorkArray runs after the last Add, once Block is in place.
            CreateWorkArray();
        }
    }
}
