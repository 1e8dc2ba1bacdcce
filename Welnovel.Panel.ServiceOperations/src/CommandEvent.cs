/*
 * Sends one instrument command, chosen by ChromatorgaphCommand, by casting Instrument to the
 * interface that carries that command. The event counts as finished as soon as the command call
 * returns, so the owning operation moves on without polling.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.ServiceOperations
{
    public class CommandEvent : ServiceOperationEvent
    {
        private ChromatorgaphCommand _chromatorgaphCommand;

        public ChromatorgaphCommand ChromatorgaphCommand
        {
            get { return _chromatorgaphCommand; }
            set { SetProperty(ref _chromatorgaphCommand, value); }
        }

        public override string Description
        {
            get { return Properties.Resources.CommandEvent_Description; }
        }
        protected override void DoWork()
        {
            // RunMethod passes 0 while Start and Stop pass 1. If Instrument lacks the needed
            // interface, the cast throws, and the exception ends the remaining events of the run.
            switch (ChromatorgaphCommand)
            {
                case ChromatorgaphCommand.RunMethod:
                    ((IMultipleStartInstrument)Instrument).RunMethod(0);
                    break;
                case ChromatorgaphCommand.StartAnalysis:
                    ((IMultipleStartInstrument)Instrument).Start(1);
                    break;
                case ChromatorgaphCommand.StopAnalysis:
                    ((IMultipleStartInstrument)Instrument).Stop(1);
                    break;
                case ChromatorgaphCommand.Cooling:
                    ((IGcInstrument) Instrument).Cooling();
                    break;
                case ChromatorgaphCommand.Ignition:
                    ((IGcInstrument)Instrument).Ignition();
                    break;
                // Saving the configuration is optional: an instrument without
                // IInstrumentSaveConfigSupport is skipped without error instead of throwing.
                case ChromatorgaphCommand.SaveConfig:
                    var saveConfigInstrument = Instrument as IInstrumentSaveConfigSupport;
                    if (saveConfigInstrument == null)
                        return;
                    saveConfigInstrument.SaveConfigToInstrument();
                    break;
                // Any value not listed here throws, and None does nothing.
                default:
                    throw new ArgumentOutOfRangeException();
                case ChromatorgaphCommand.None:
                    return;
            }
        }

        /// <summary>
        /// There is nothing to wait for, so Work returns right after DoWork.
        /// </summary>
        protected override bool IsFinished()
        {
            return true;
        }

        public override ServiceOperationEvent CreateInstance()
        {
            return new CommandEvent();
        }
    }
}
