/*
 * Concrete device for the SB2M1 type that builds its own configuration and compiles stages into a
 * CompileResult. With analyse true it compiles the analysis method's stages, otherwise the
 * sample-preparation stages, and names the result after that method or preparation.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASService;

namespace Welnovel.Periphery.AS2M
{
    public class AS2Device : AS2DeviceBase<AS2Config, AS2Method, AS2SamplePreparation>
    {
        public AS2Device(IPeripheralCommunication communication, string deviceId, string name, IPeripheralStorage storage = null)
            : base(communication, deviceId, name, storage, DagType.SB2M1)
        {
            // The configuration is built with no syringes passed in, so its defaults come only
            // from AS2Config.
            Config = new AS2Config(null);
            StaticLog.LogInfo("\t=>\tCREATE AS2Device");
        }

        protected override CompileResult Compile(IPeripheralSettings settings, bool analyse)
        {
            var sett = (AS2Settings)settings;
            var compilator = new AS2Compiler<IASCompiler>();
            var stages = analyse ? sett.Method.Stages : GetSamplePreparationStage(sett.SamplePreparation);
            var preparationName = analyse ? sett.Method.Name : sett.SamplePreparation.Name;
            // VialNumber is narrowed to ushort for the compiler; Check keeps it within
            // MinVialNumber..MaxVialNumber, but only when the scheduler is busy.
            return new CompileResult( compilator.Compile(
                stages,
                Config, AsLowCompiler, sett.StartChannel, (ushort)sett.VialNumber, sett.Volume), preparationName);            
        }
    }
}
