/*
 * Defines a frame of eleven byte parameters: Id, the three axes, Piston, Touch, two Syringe
 * fields, two Lotok fields, and Shaker. The public constructor sets no values, unlike
 * ServiceExportCadr.Create.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceImportCadr : Cadr
    {
        public ServiceImportCadr()
        {
            Add(new ByteParameter(ServiceImportId.Id));
            Add(new ByteParameter(ServiceImportId.AxisX));
            Add(new ByteParameter(ServiceImportId.AxisY));
            Add(new ByteParameter(ServiceImportId.AxisZ));
            Add(new ByteParameter(ServiceImportId.Piston));
            Add(new ByteParameter(ServiceImportId.Touch));
            Add(new ByteParameter(ServiceImportId.Syringe1));
            Add(new ByteParameter(ServiceImportId.Syringe2));
            Add(new ByteParameter(ServiceImportId.Lotok1));
            Add(new ByteParameter(ServiceImportId.Lotok2));
            Add(new ByteParameter(ServiceImportId.Shaker));
            // The work array is created once, after Shaker is added.
            CreateWorkArray();
        }
    }
}
