/*
 * Turns the switching-time programs of up to four valves into one time-ordered list of steps, and
 * hands the steps out one at a time as elapsed time passes them. The constructor builds the list
 * only when some valve has more than four times; otherwise the manager stays inactive and
 * GetValvesData returns false on every call. Building the list also overwrites each valve's
 * ValvePositionSwitch, which serves as a running state while the steps are built.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.PM2.Model;

namespace Welnovel.Panel.PM2.Helpers
{
    class ValveStep
    {
        /// <summary>
        /// One slot per valve, indexed by valve Number minus one. DoNothing leaves that valve
        /// untouched in this step.
        /// </summary>
        private ValvePositionSwitch[] _switches =
            new []{ValvePositionSwitch.DoNothing, ValvePositionSwitch.DoNothing, ValvePositionSwitch.DoNothing, ValvePositionSwitch.DoNothing};

        public ValvePositionSwitch[] Switches
        {
            get { return _switches; }
            set { _switches = value; }
        }

        public double Time { get; set; }
    }

    class AdvancedValvesManager
    {
        private readonly bool _isActive;
        private readonly List<ValveStep> _program;
        private int _currentIndex;

        public AdvancedValvesManager(IEnumerable<ValveBase> valves)
        {
            var enumerable = valves.ToArray();
            if (enumerable.Any(v => v.Program.Count > 4))
                _isActive = true;
            if (!_isActive)
                return;

            _program = CreateProgram(enumerable);
            _currentIndex = 0;

        }

        private static List<ValveStep> CreateProgram(IList<ValveBase> valves)
        {
            var resultProgram = new List<ValveStep>();
            // Seeds each valve's running state from its start position, so that the first toggle
            // below goes the other way.
            foreach (var valveBase in valves)
                valveBase.ValvePositionSwitch = valveBase.StartPosition == 0 ? (int)ValvePositionSwitch.Close1 : (int)ValvePositionSwitch.Open1;
            // Example: valve 1 with times {1, 3} and valve 2 with times {3} give steps at 1 and 3,
            // and the step at 3 toggles both valves.
            foreach (var time in valves.SelectMany(v => v.Program).Distinct().OrderBy(t => t).ToArray())
            {
                var step = new ValveStep
                    {
                        Time = time,
                        Switches =
                            new[]
                                {
                                    ValvePositionSwitch.DoNothing, ValvePositionSwitch.DoNothing,
                                    ValvePositionSwitch.DoNothing, ValvePositionSwitch.DoNothing
                                }
                    };
                var time1 = time;
                foreach (var valveBase in valves.Where(v => v.Program.Contains(time1)).ToArray())
                {
                    // A stored state of 0 switches the valve to Open1, and any other value
                    // switches it to Close1. The result is stored back, so the valve's next time
                    // flips it again.
                    var valveSwitch = valveBase.ValvePositionSwitch == 0
                                          ? ValvePositionSwitch.Open1
                                          : ValvePositionSwitch.Close1;
                    valveBase.ValvePositionSwitch = (int)valveSwitch;
                    // Number must lie in 1..4, otherwise this index falls outside the four-slot
                    // array.
                    step.Switches[valveBase.Number - 1] = valveSwitch;
                }
                resultProgram.Add(step);
            }
            return resultProgram;
        }


        /// <summary>
        /// Returns at most one step per call, so if time has passed several steps the rest come out
        /// on later calls. With steps at 1 and 3: time 0.5 gives false, 1.2 gives the first step,
        /// and 5 then gives the second. On false, data is null.
        /// </summary>
        public bool GetValvesData(double time, out byte[] data)
        {
            data = null;
            if (!_isActive)
                return false;
            if (_program.Count == 0)
                return false;
            if (_currentIndex >= _program.Count)
                return false;
            var valveStep = _program[_currentIndex];
            if (time < valveStep.Time)
                return false;
            data = valveStep.Switches.Select(s => (byte) s).ToArray();
            
            _currentIndex++;
            return true;
        }

    }
}
