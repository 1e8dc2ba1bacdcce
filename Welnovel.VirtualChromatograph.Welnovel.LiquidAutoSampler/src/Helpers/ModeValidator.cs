/*
 * Checks a mode or program by tracking a running syringe volume through its command list. Outtake
 * and syringe-out steps add to the total, while intake and syringe-in steps subtract from it. A
 * step that draws more than the total yields the error key ModeValidation_InMoreOut. Repeat
 * commands recurse into their child list, which runs Cycles times using a count pushed onto a
 * static stack indexed by nesting depth. Validate resets this shared static state at the start of
 * each call. An exception in any step is returned as its message, and null means the program
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Проверка режима/программы
    /// </summary>
    public static class ModeValidator
    {
        /// <summary>
        /// Stack of cycle counts per nesting level; the bottom 1 runs the top-level list once. This
        /// state and volume are static and are reset at the start of each Validate call.
        /// </summary>
        private static List<byte> cyclesNums = new List<byte> { 1 };

        /// <summary>
        /// Index into cyclesNums of the block being walked. It is 0 at the top level, rises by one
        /// on entering a repeat block and falls when that block finishes.
        /// </summary>
        private static byte incloseDeep = 0;

        /// <summary>
        /// The running balance in the parameters' units. It carries across nested blocks and
        /// repeated cycles and is never reset per block.
        /// </summary>
        private static float volume;

        /// <summary>
        /// Валидация Mode/Program
        /// </summary>
        /// <param name="progMode">Валидируемые данные</param>
        public static string Validate(LasProgMode progMode)
        {
            // Restores the single top-level count of 1 so that the outer list runs exactly once.
            cyclesNums = new List<byte> { 1 };
            incloseDeep = 0;
            volume = 0;
            // A program with a null command list is reported as valid.
            return progMode.Commands != null ? ProcessMode(progMode.Commands) : null;
        }

        /// <summary>
        /// Процесс стадии
        /// </summary>
        /// <param name="commands">Команда</param>
        private static string ProcessMode(AsModeCommands commands)
        {
            // Repeats the list as many times as the count at the current depth. For example, a
            // repeat with Cycles 3 holding one outtake of 5 adds 15 in total.
            for (var cyclesIndex = 0; cyclesIndex < cyclesNums[incloseDeep]; cyclesIndex++)
            {
                for (int i = 0; i < commands.Count; i++)
                {
                    try
                    {
                        var currentCommand = commands[i];
                        switch (currentCommand.CommandId)
                        {
                            case AsModeCommandId.RepeatCommand:
                                // The count is pushed before descending so that the nested call's
                                // loop reads it at the new depth. The nested call pops it again
                                // when it finishes without error.
                                cyclesNums.Add(currentCommand.Cycles);
                                incloseDeep++;
                                // An error inside a repeat block stops validation and is returned.
                                var nestedResult = ProcessMode(currentCommand.ModeElements);
                                if (nestedResult != null)
                                {
                                    return nestedResult;
                                }
                                break;
                            case AsModeCommandId.IntakeCommand:
                                // The parameter is matched by exact name. If it is missing, the
                                // step leaves the balance unchanged.
                                var modeSampleVolume = currentCommand.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_SampleVolume");

                                if (modeSampleVolume != null)
                                {
                                    var newVolume = modeSampleVolume.Value;
                                    // Fails when the draw exceeds the balance, for example a
                                    // balance of 3 with an intake of 5. Equal amounts pass and
                                    // leave 0.
                                    if (volume < newVolume)
                                    {
                                        return "ModeValidation_InMoreOut";
                                    }

                                    volume -= newVolume;
                                }

                                break;
                            case AsModeCommandId.OuttakeCommand:
                                var modeSampleVolumeOut = currentCommand.Parameters.FirstOrDefault(parameter => parameter.Name == "Mode_SampleVolume");

                                if (modeSampleVolumeOut != null)
                                {
                                    var newVolume = modeSampleVolumeOut.Value;
                                    volume += newVolume;
                                }

                                // Air segment, empty volume and additional volume are added on top
                                // of the sample volume when present. An outtake with 10 sample, 2
                                // air and 1 empty adds 13, and Mode_MaxTotalVolume is never read.
                                var airValue = currentCommand.Parameters.FirstOrDefault(parameter => parameter.Name == "Configuration_AirSegment");

                                if (airValue != null)
                                {
                                    var newVolume = airValue.Value;
                                    volume += newVolume;
                                }

                                var emptyVolume = currentCommand.Parameters.FirstOrDefault(parameter => parameter.Name == "Configuration_EmptyVolume");

                                if (emptyVolume != null)
                                {
                                    var newVolume = emptyVolume.Value;
                                    volume += newVolume;
                                }

                                var additionalVolume = currentCommand.Parameters.FirstOrDefault(parameter => parameter.Name == "Configuration_AdditionalVolume");

                                if (additionalVolume != null)
                                {
                                    var newVolume = additionalVolume.Value;
                                    volume += newVolume;
                                }

                                break;
                            // Applies the same overdraw check as intake, but keyed on
                            // Common_Volume.
                            case AsModeCommandId.SyringeInCommand:

                                var syringeInCommand = currentCommand.Parameters.FirstOrDefault(parameter => parameter.Name == "Common_Volume");

                                if (syringeInCommand != null)
                                {
                                    var newVolume = syringeInCommand.Value;
                                    if (volume < newVolume)
                                    {
                                        return "ModeValidation_InMoreOut";
                                    }

                                    volume -= newVolume;
                                }

                                break;
                            case AsModeCommandId.SyringeOutCommand:
                                var syringeOutCommand = currentCommand.Parameters.FirstOrDefault(parameter => parameter.Name == "Common_Volume");

                                if (syringeOutCommand != null)
                                {
                                    var newVolume = syringeOutCommand.Value;
                                    volume += newVolume;
                                }

                                break;

                            // Washing and positioning steps leave the balance unchanged. Ids not
                            // listed here, such as delay or tap, also do nothing.
                            case AsModeCommandId.WashingInPortCommand:
                                break;
                            case AsModeCommandId.InjectionPortWashingCommand:
                                break;
                            case AsModeCommandId.SolventWashingInVialCommand:
                                break;
                            case AsModeCommandId.SyringePositioningCommand:
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception ends validation with its message, for example a null
                        // Parameters list on a command built by the parameterless constructor.
                        return e.Message;
                    }
                }
            }

            // Pops this block's count on the way out. The bottom entry is kept, so the top-level
            // call leaves the stack holding its single 1.
            if (cyclesNums.Count > 1)
            {
                cyclesNums.RemoveAt(cyclesNums.Count - 1);
                incloseDeep--;
            }
            return null;
        }
    }
}
