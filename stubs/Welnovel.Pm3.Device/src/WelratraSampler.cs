// The Welratra autosampler (Welnovel.VirtualChromatograph.Welratra) as the virtual chromatograph hands it to the PM3 driver: device
// Welnovel.VirtualChromatograph.Welratra.Autosampler, parameter PeripheryID (EvrelioAutosampler, so the
// driver binds the Evrelio plugin of EvrelioAutosampler) and C, the device's model (AutosamplerModel) as Base64 both
// ways. It takes the program parts of each model written to C, as Welnovel.VirtualChromatograph.Welratra's Autosampler does, and plays it
// on the chromatograph's start: it moves to the vial (sequence running) and checks that the vial is in
// its tray of PositionsX x PositionsY; a vial outside it is reported as the vial error and the sequence
// stops; otherwise it injects (two switches of the injection valve) and its sequence ends.
using Welnovel.VirtualChromatograph.Welratra.Autosampler;

namespace Welnovel.Pm3.Device
{
    public class WelratraSampler
    {
        public readonly AutosamplerModel Model = new AutosamplerModel();
        private bool _programTaken;

        public WelratraSampler()
        {
            Model.InstrumentInformation.ManufacturerId = "Welratra";
            Model.InstrumentInformation.ManufacturerDeviceId = "AS";
            Model.InstrumentInformation.Serial = "0001";
            Model.Positions.PositionsX = 10;
            Model.Positions.PositionsY = 10;
        }

        public int Vial => Model.SampleSequence.StartVial;

        public void TakeProgram(string model)
        {
            Model.Deserialize(model, part => part != Model.MotorPositions && part != Model.Status && part != Model.ActiveAnalysisProgram &&
                                             part != Model.ProgramStatus && part != Model.InstrumentInformation);
            _programTaken = true;
        }

        /// <summary>Starts the program taken (false without one): the sequence runs, at its vial.</summary>
        public bool Start()
        {
            if (!_programTaken) return false;
            _programTaken = false;
            Model.Status.VialError = 0;
            Model.ProgramStatus.CurrentVialOfSequence = Vial;
            Model.ProgramStatus.CurrentInjectionOfSequence = 0;
            Model.ProgramStatus.CurrentStateOfAnalysisSequence = AnalysisSequenceState.AnalysisSequenceRunning;
            return true;
        }

        /// <summary>At the vial: false (and the vial error) when the vial is not in the tray.</summary>
        public bool CheckVial()
        {
            if (Vial >= 1 && Vial <= Model.Positions.PositionsX * Model.Positions.PositionsY) return true;
            Model.Status.VialError = Vial;
            Model.ProgramStatus.CurrentStateOfAnalysisSequence = AnalysisSequenceState.AnalysisSequenceStopped;
            return false;
        }

        public void Inject()
        {
            Model.Status.TotalNumOfSwitchingCyclesForInjectionValve += 2;
            Model.ProgramStatus.CurrentInjectionOfSequence = 1;
            Model.ProgramStatus.CurrentStateOfAnalysisSequence = AnalysisSequenceState.AnalysisSequenceStopped;
        }
    }
}
