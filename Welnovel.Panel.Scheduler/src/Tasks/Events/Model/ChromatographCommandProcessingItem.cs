/*
 * Runs one instrument command, chosen by the Command property, when the scheduler calls Work on
 * this item. DoWork casts the instrument given to Init to the interface that command needs: run,
 * start and stop go through IMultipleStartInstrument with a process number taken from Processes,
 * while cooling and ignition go through IGcInstrument. Every handled command returns a success
 * result whose message names the command.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Utils;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public class ChromatographCommandProcessingItem : ProcessingItem
    {
        #region Fields
        
        public const string CommandPropertyName = "Command";
        private ChromatographCommand _command;

        #endregion
        
        #region Overrides of ProcessingItem

        public override string Id 
        { 
            get { return "ChromatographCommandProcessingItem"; }
        }

        public override string Name
        {
            get { return Resources.ChromatographCommandProcessingItem_Name; }
        }

        public ChromatographCommand Command
        {
            get { return _command; }
            set { SetProperty(ref _command, value, CommandPropertyName); }
        }

        /// <summary>
        /// These are direct casts, so an instrument that lacks the interface a command needs makes
        /// Work end with an InvalidCastException instead of returning an Error result.
        /// </summary>
        protected override ProcessingResult DoWork()
        {
            switch (Command)
            {
                case ChromatographCommand.RunMethod:
                    ((IMultipleStartInstrument) Instrument).RunMethod((int) Processes.AnalysisBlock);
                    break;
                case ChromatographCommand.StartAnalysis:
                    ((IMultipleStartInstrument) Instrument).Start((int) Processes.ModeScanMain);
                    break;
                case ChromatographCommand.StopAnalysis:
                    ((IMultipleStartInstrument) Instrument).Stop((int) Processes.ModeScanMain);
                    break;
                case ChromatographCommand.Cooling:
                    ((IGcInstrument) Instrument).Cooling();
                    break;
                case ChromatographCommand.Ignition:
                    ((IGcInstrument) Instrument).Ignition();
                    break;
                // SaveConfig is the only command checked with an as-cast: an instrument without
                // save support is skipped, and the result still reports success.
                case ChromatographCommand.SaveConfig:
                    IInstrumentSaveConfigSupport saveConfigSupportInstrument = Instrument as IInstrumentSaveConfigSupport;
                    if (saveConfigSupportInstrument == null) break;

                    saveConfigSupportInstrument.SaveConfigToInstrument();
                    break;
                // None sends nothing to the instrument and still produces the success result
                // below.
                case ChromatographCommand.None:
                    break;

                // An enum value not listed above throws out of Work instead of producing a result.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new ProcessingResult(this, ProcessingStatus.Succided, string.Format("Команда {0} выполнена.", Command));
        }

        #endregion
        
        #region Overrides of ProcessingItem
        
        /// <summary>
        /// Returns a fresh item with Command at its default value; no setting is copied from this
        /// instance.
        /// </summary>
        public override ProcessingItem CreateInstance()
        {
            return new ChromatographCommandProcessingItem();
        }
        
        #endregion
    }
}
