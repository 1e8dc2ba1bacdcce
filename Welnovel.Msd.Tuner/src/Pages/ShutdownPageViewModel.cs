/*
 * Drives the instrument shutdown page: one command starts shutdown, and another re-initializes
 * once the instrument is in the shutting-down stage. A four-row table is filled from
 * DiagnosticReadable messages received through the message aggregator, which this object
 * subscribes to at construction. Each message updates the source and transfer-line temperatures
 * and the pump speed, and during shutdown the stage duration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;
using Command = Welnovel.Msd.Tuner.Helpers.Command;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class ShutdownPageViewModel : NotifyPropertyChanged, ISubscriber<DiagnosticReadable>
    {
        private readonly ReadOnlyCollection<TestTableRow> _rows;

        public IList<TestTableRow> Rows
        {
            get { return _rows; }
        }

        private static bool IsShuttingDown
        {
            get
            {
                var msd = Globals.Msd;
                return msd != null && msd.Status.Stage == Stage.ShuttingDown;
            }
        }

        public ICommand Shutdown
        {
            get
            {
                return new Command(
                    delegate
                    {
                        Globals.Msd.Shutdown();
                    },
                    delegate
                    {
                        // Shutdown is enabled only when not already shutting down, while
                        // Initialize is enabled only in that stage, so the two are never enabled
                        // together.
                        return Globals.Msd != null && !IsShuttingDown;
                    }
                    );
            }
        }

        public ICommand Initialize
        {
            get
            {
                return new Command(
                    delegate
                    {
                        Globals.Msd.Initialize();
                    },
                    delegate
                    {
                        return IsShuttingDown;
                    }
                    );
            }
        }

        #region ISubscriber<DiagnosticReadable> Members

        void ISubscriber<DiagnosticReadable>.HandleMessage(DiagnosticReadable diagnostic, object topic)
        {
            var msd = Globals.Msd;
            if (diagnostic == null || msd == null)
                return;
            // Row indexes follow the constructor's order: source temperature, transfer line
            // temperature, pump speed, stage duration. Temperatures are shown against a 0-125
            // range and pump speed against 0-50.
            _rows[0].Cell.SetRangeValue(diagnostic.Temperatures.SrcTemp, 0, 125);
            _rows[1].Cell.SetRangeValue(diagnostic.Temperatures.LinTemp, 0, 125);
            _rows[2].Cell.SetRangeValue(msd.TurboMolecularPump.RotationPercent, 0, 50);
            // Outside the shutting-down stage, the duration cell is given null.
            _rows[3].Cell.SetValue(IsShuttingDown ? Globals.PropertyItems.StageDuration.MeasuredValue : null, true);
        }

        #endregion

        public ShutdownPageViewModel()
        {
            _rows = Array.AsReadOnly(new[]
            {
                new TestTableRow(Globals.PropertyItems.IonSourceTemperature.Name, 1),
                new TestTableRow(Globals.PropertyItems.TransferLineTemperature.Name, 1),
                new TestTableRow(Globals.PropertyItems.PumpSpeed.Name, 1),
                new TestTableRow(Globals.PropertyItems.StageDuration.Name, 1),
            });

            // The rows are built before subscribing because the message handler indexes them
            // directly.
            MessageAggregator.Subscribe(this);
        }
    }
}
