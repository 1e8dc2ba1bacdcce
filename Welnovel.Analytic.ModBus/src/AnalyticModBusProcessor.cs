using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;

namespace Welnovel.Analytic.ModBus
{
    /// <summary>
    /// Analytic's ModBus slave (Analytic31, Analytic31Console): the register map of the project's
    /// ModBus settings, registered with the ModBus service, and the calculated chromatogram that its
    /// parameters serve.
    /// </summary>
    public class AnalyticModBusProcessor
    {
        /// <summary>
        /// The root of the property paths of ModBusChromatogramPropertyParam.
        /// </summary>
        private const string ChromatogramWrapperName = "Chromatogram";

        private global::Welnovel.Chromatogram.Model.Chromatogram _chromatogram;

        public SlaveClient ModBus { get; } = new SlaveClient();

        /// <summary>
        /// The register map and slave settings as saved in the project.
        /// </summary>
        public string Settings
        {
            get => ModBus.Serialize();
            set
            {
                ModBus.Load(value);
                Inform();
            }
        }

        public global::Welnovel.Chromatogram.Model.Chromatogram Chromatogram
        {
            get => _chromatogram;
            set
            {
                _chromatogram = value;
                Inform();
            }
        }

        private void Inform()
        {
            if (_chromatogram == null)
                return;

            var wrapper = new ChromatogramWrapper(null, ChromatogramWrapperName, _chromatogram);
            foreach (var param in ModBus.Cache.AllRegisters)
            {
                (param as ModBusChromatogramComponentParam)?.Update(_chromatogram);
                var propertyParam = param as ModBusChromatogramPropertyParam;
                if (propertyParam != null)
                    propertyParam.ChromatogramWrapper = wrapper;
            }
        }
    }
}
