/*
 * Builds the six maintenance counters over one FlashCounters instance and exposes them both as
 * concrete wrappers and through the IMsdCounters interface. Every wrapper gets the same object
 * plus a getter and setter pair that select one field of it. Each wrapper also gets that field's
 * maximum from a FlashCounters constant, a localized name and action text, and a display unit:
 * hours for the use counters and months for the age counters. Nothing is copied, so all six read
 * the live fields of the shared object until each is given a new one through Update.
 */
using System.Collections.Generic;
using Welnovel.Msd.Communication;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal class MsdCounters : IMsdCounters
    {
        public MsdCounters(FlashCounters flashCounters)
        {
            // The id string matches the property name. The getter and setter lambdas must name the
            // same field, or Value would read one field and write another.
            TurboPumpOilCartridgeUse = new MsdCounterWrapper<FlashCounters> ("TurboPumpOilCartridgeUse",
                flashCounters,
                c => c.TurboPumpOilCartridgeUse,
                (c, span) => c.TurboPumpOilCartridgeUse = span,
                Welnovel.Msd.Communication.FlashCounters.MaxTurboPumpOilCartridgeUse,
                Properties.Resources.TurboPumpOilCartridgeUse_Name,
                Properties.Resources.TurboPumpOilCartridgeUse_Action,
                MsdCountersUnits.HoursUnit);

            TurboPumpBearingUse = new MsdCounterWrapper<FlashCounters> ("TurboPumpBearingUse",
                flashCounters,
                c => c.TurboPumpBearingUse,
                (c, span) => c.TurboPumpBearingUse = span,
                Welnovel.Msd.Communication.FlashCounters.MaxTurboPumpBearingUse,
                Properties.Resources.TurboPumpBearingUse_Name,
                Properties.Resources.TurboPumpBearingUse_Action,
                MsdCountersUnits.HoursUnit);

            // The age counters take MonthsUnit, so Value is shown as TimeSpan.TotalMonths rounded
            // to a whole number.
            VacuumFluidOfDiffusionPumpAge = new MsdCounterWrapper<FlashCounters>(
                "VacuumFluidOfDiffusionPumpAge",
                flashCounters,
                c => c.VacuumFluidOfDiffusionPumpAge,
                (c, span) => c.VacuumFluidOfDiffusionPumpAge = span,
                Welnovel.Msd.Communication.FlashCounters.MaxVacuumFluidOfDiffusionPumpAge,
                Properties.Resources.VacuumFluidOfDiffusionPumpAge_Name,
                Properties.Resources.VacuumFluidOfDiffusionPumpAge_Action,
                MsdCountersUnits.MonthsUnit);

            // This use counter is shown in hours, while the age counter built next is shown in
            // months, each reading its own field.
            ForelinePumpOilUse = new MsdCounterWrapper<FlashCounters>(
                "ForelinePumpOilUse",
                flashCounters,
                c => c.ForelinePumpOilUse,
                (c, span) => c.ForelinePumpOilUse = span,
                Welnovel.Msd.Communication.FlashCounters.MaxForelinePumpOilUse,
                Properties.Resources.ForelinePumpOilUse_Name,
                Properties.Resources.ForelinePumpOilUse_Action,
                MsdCountersUnits.HoursUnit);

            ForelinePumpOilAge = new MsdCounterWrapper<FlashCounters>(
                "ForelinePumpOilAge",
                flashCounters,
                c => c.ForelinePumpOilAge,
                (c, span) => c.ForelinePumpOilAge = span,
                Welnovel.Msd.Communication.FlashCounters.MaxForelinePumpOilAge,
                Properties.Resources.ForelinePumpOilUse_Name,
                Properties.Resources.ForelinePumpOilUse_Action,
                MsdCountersUnits.MonthsUnit);

            // Months unit, like the other age counters.
            OilFreeForelinePumpAge = new MsdCounterWrapper<FlashCounters>(
                "OilFreeForelinePumpAge", 
                flashCounters,
                c => c.OilFreeForelinePumpAge,
                (c, span) => c.OilFreeForelinePumpAge = span,
                Welnovel.Msd.Communication.FlashCounters.MaxOilFreeForelinePumpAge,
                Properties.Resources.OilFreeForelinePumpAge_Name,
                Properties.Resources.OilFreeForelinePumpAge_Action,
                MsdCountersUnits.MonthsUnit);
        }

        /// <summary>
        /// These setters are public except on TurboPumpOilCartridgeUse. Items reads the properties
        /// each time it is enumerated, so a replaced wrapper shows up there at once.
        /// </summary>
        public MsdCounterWrapper<FlashCounters> TurboPumpBearingUse { get; set; }

        public MsdCounterWrapper<FlashCounters> TurboPumpOilCartridgeUse { get; private set; }

        public MsdCounterWrapper<FlashCounters> ForelinePumpOilUse { get; set; }

        public MsdCounterWrapper<FlashCounters> ForelinePumpOilAge { get; set; }

        public MsdCounterWrapper<FlashCounters> VacuumFluidOfDiffusionPumpAge { get; set; }

        public MsdCounterWrapper<FlashCounters> OilFreeForelinePumpAge { get; set; }

        /// <summary>
        /// The explicit interface members return the same wrapper instances typed as IMsdCounter,
        /// so interface callers never see the generic wrapper type.
        /// </summary>
        IMsdCounter IMsdCounters.TurboPumpBearingUse
        {
            get { return TurboPumpBearingUse; }
        }

        IMsdCounter IMsdCounters.TurboPumpOilCartridgeUse
        {
            get { return TurboPumpOilCartridgeUse; }
        }

        IMsdCounter IMsdCounters.ForelinePumpOilUse
        {
            get { return ForelinePumpOilUse; }
        }

        IMsdCounter IMsdCounters.ForelinePumpOilAge
        {
            get { return ForelinePumpOilAge; }
        }

        IMsdCounter IMsdCounters.VacuumFluidOfDiffusionPumpAge
        {
            get { return VacuumFluidOfDiffusionPumpAge; }
        }

        IMsdCounter IMsdCounters.OilFreeForelinePumpAge
        {
            get { return OilFreeForelinePumpAge; }
        }

        /// <summary>
        /// Counters forwards to Items, so interface consumers see the counters in the order Items
        /// yields them, not in construction order.
        /// </summary>
        IEnumerable<IMsdCounter> IMsdCounters.Counters
        {
            get { return Items; }
        }

        /// <summary>
        /// An iterator that is evaluated lazily on every enumeration. MsdCountersProcessor
        /// enumerates it to attach and detach reset handlers and to push each updated
        /// FlashCounters.
        /// </summary>
        public IEnumerable<MsdCounterWrapper<FlashCounters>> Items
        {
            get
            {
                // This fixed order of six is the display order. It differs from the constructor,
                // which builds VacuumFluidOfDiffusionPumpAge third.
                yield return TurboPumpOilCartridgeUse;
                yield return TurboPumpBearingUse;
                yield return ForelinePumpOilUse;
                yield return ForelinePumpOilAge;
                yield return VacuumFluidOfDiffusionPumpAge;
                yield return OilFreeForelinePumpAge;
            }
        }
    }
}
