/*
 * Moves tune values between a Tune object and the PropertyItems grid, and keeps the shared
 * property list ordered. ReadFromTune fills each item's TargetValue from a deep copy of the tune.
 * When the ion-ratio items no longer match the tune's intervals, it rebuilds them on the UI
 * thread. WriteToTune does the reverse in place on the given Tune, rebuilding its intervals from
 * the ion-ratio items' names and values. Keep adds or removes one item in an Order-sorted list and
 * maintains Globals.AllProperties.
 */
using System.Collections.Generic;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Tuner.PropertyGrid;

namespace Welnovel.Msd.Tuner
{
    using System.Linq;
    using System;
    using System.Globalization;
    using Helpers;

    internal static class PropertyItemsExtension
    {
        /// <summary>
        /// Hidden items are removed, and a visible item already present is left alone. Otherwise
        /// the item goes before the first item with equal or larger Order, keeping the list
        /// ascending. For example, with orders 1, 5, 9 a new 5 lands before the old 5, and a new 12
        /// is appended.
        /// </summary>
        public static void Keep(this IList<PropertyItem> items, PropertyItem item, bool isVisible)
        {
            if (items == null || item == null)
            {
                return;
            }

            if (!isVisible)
            {
                items.Remove(item);
                return;
            }
            else if (items.Contains(item))
            {
                return;
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (item.Order <= items[i].Order)
                {
                    items.Insert(i, item);
                    return;
                }
            }
            items.Add(item);
        }

        public static void ReadFromTune(this PropertyItems items, Tune tune)
        {
            if (items == null || tune == null)
            {
                return;
            }

            // The rest works on a deep copy, so nothing here touches the caller's tune, and the
            // UI-thread closure below captures the copy.
            tune = Communication.Helpers.Serializer.DeepClone(tune);

            items.ElectronsEnergy.TargetValue = tune.ElectronEnergy;
            items.ElectronLensVoltage.TargetValue = tune.ElectronLensVoltage;
            items.EmissionCurrent.TargetValue = tune.EmissionCurrent;
            items.Lens1Voltage.TargetValue = tune.Lens1Voltage;
            items.Lens2Voltage.TargetValue = tune.Lens2Voltage;
            items.Lens3Voltage.TargetValue = tune.Lens3Voltage;
            items.PrefilterOffset.TargetValue = tune.PrefilterOffset;
            items.IonOffsetMin.TargetValue = tune.IonOffsetMin;
            items.IonOffsetMax.TargetValue = tune.IonOffsetMax;
            // Any type other than 'C' maps to Electron, and polarity 0 counts as positive.
            items.IonizationType.TargetValue = (tune.IonizationType == 'C') ? IonizationType.Chemical : IonizationType.Electron;
            items.IonizationPolarity.BeginInit();
            items.IonizationPolarity.TargetValue = (tune.IonizationPolarity >= 0) ? Polarity.Positive : Polarity.Negative;
            items.IonizationPolarity.EndInit();
            items.DetectorGain.TargetValue = tune.DetectorGain;
            items.MaxMass.TargetValue = tune.MaxMass;
            items.SlowScanRate.TargetValue = tune.SlowScanRate;
            items.FastScanRate.TargetValue = tune.FastScanRate;
            items.ResolutionSlope.TargetValue = tune.ResolutionSlope;
            items.SlowResolutionIntercept.TargetValue = tune.SlowResolutionIntercept;
            items.FastResolutionIntercept.TargetValue = tune.FastResolutionIntercept;
            items.MassSlope.TargetValue = tune.MassSlope;
            items.SlowMassIntercept.TargetValue = tune.SlowMassIntercept;
            items.FastMassIntercept.TargetValue = tune.FastMassIntercept;
            items.IonSourceTemperature.TargetValue = tune.IonSourceTemperature;
            items.TransferLineTemperature.TargetValue = tune.TransferLineTemperature;

            // With old electronics the DcRfGain item keeps whatever value it had.
            if (!PropertyItems.IsElectronicsOld)
            {
                items.DcRfGain.TargetValue = tune.DcRfGain;
            }

            var culture = CultureInfo.CurrentCulture;
            // Existing ion-ratio items are reused only if the counts match and, position by
            // position, each item's name equals the interval's mass formatted in the current
            // culture. Then only coefficients are copied. For example, masses 50 and 100 match
            // items named "50" and "100" in that order.
            bool isUpdated = (tune.Intervals.Length == items.IonRatioGroup.Items.Count);
            if (isUpdated)
            {
                for(int i = 0; i < tune.Intervals.Length; i++)
                {
                    var old = tune.Intervals[i];
                    var now = items.IonRatioGroup.Items[i];

                    if (old.Mass.ToString(culture) == now.Name)
                    {
                        ((PropertyItem<double>)now).TargetValue = old.Coeff;
                    }
                    else
                    {
                        // One mismatch sends the whole group to be rebuilt, and coefficients
                        // already copied are dropped with the old items.
                        isUpdated = false;
                        break;
                    }
                }
            }

            if (isUpdated)
            {
                return;
            }
            // Rebuilding changes the group and Globals.AllProperties, so it runs through
            // Wpf.Invoke.
            Wpf.Invoke(() =>
            {
                // Items are removed from the end backwards so indices stay valid as the group
                // shrinks. Each is unhooked from the change handler and taken out of AllProperties
                // first.
                for (int loop = items.IonRatioGroup.Items.Count - 1, i = loop; i >= 0; i--)
                {
                    var item = items.IonRatioGroup.Items[i];
                    item.PropertyChanged -= items.OnPropertyItemTargetValueChanged;
                    Keep(Globals.AllProperties, item, false);
                    items.IonRatioGroup.RemovePropertyItem(item);
                }

                for (int i = 0; i < tune.Intervals.Length; i++)
                {
                    // New items get orders 10000, 10001 and so on by interval index. Each is named
                    // by its mass in the current culture, which WriteToTune later parses back.
                    var stuff = new PropertyItem<double>(10000 + i, tune.Intervals[i].Mass.ToString(culture), new PropertyItemTag())
                    {
                        TargetValue = tune.Intervals[i].Coeff,
                    };

                    // Hooked to the same change handler as the removed items, then placed in the
                    // group and, at its Order position, in AllProperties.
                    stuff.PropertyChanged += items.OnPropertyItemTargetValueChanged;
                    items.IonRatioGroup.AddPropertyItem(stuff);
                    Keep(Globals.AllProperties, stuff, true);
                }
            });
        }

        /// <summary>
        /// Overwrites the given tune's fields in place; Globals.SaveTune saves that same object
        /// right afterwards.
        /// </summary>
        public static void WriteToTune(this PropertyItems items, Tune tune)
        {
            if (items == null || tune == null)
            {
                return;
            }
            tune.ElectronEnergy = items.ElectronsEnergy.TargetValue;
            tune.ElectronLensVoltage = items.ElectronLensVoltage.TargetValue;
            tune.EmissionCurrent = items.EmissionCurrent.TargetValue;
            tune.Lens1Voltage = items.Lens1Voltage.TargetValue;
            tune.Lens2Voltage = items.Lens2Voltage.TargetValue;
            tune.Lens3Voltage = items.Lens3Voltage.TargetValue;
            tune.PrefilterOffset = items.PrefilterOffset.TargetValue;
            tune.IonOffsetMin = items.IonOffsetMin.TargetValue;
            tune.IonOffsetMax = items.IonOffsetMax.TargetValue;
            tune.IonizationType = (items.IonizationType.TargetValue == IonizationType.Electron) ? 'E' : 'C';
            // Polarity becomes 1 when the enum's numeric value is 0, and -1 for any other value.
            tune.IonizationPolarity = ((int)items.IonizationPolarity.TargetValue == 0) ? (sbyte)1 : (sbyte)(-1);
            tune.DetectorGain = items.DetectorGain.TargetValue;
            tune.MaxMass = items.MaxMass.TargetValue;
            tune.SlowScanRate = items.SlowScanRate.TargetValue;
            tune.FastScanRate = items.FastScanRate.TargetValue;
            tune.ResolutionSlope = items.ResolutionSlope.TargetValue;
            tune.SlowResolutionIntercept = items.SlowResolutionIntercept.TargetValue;
            tune.FastResolutionIntercept = items.FastResolutionIntercept.TargetValue;
            tune.MassSlope = items.MassSlope.TargetValue;
            tune.SlowMassIntercept = items.SlowMassIntercept.TargetValue;
            tune.FastMassIntercept = items.FastMassIntercept.TargetValue;
            tune.IonSourceTemperature = items.IonSourceTemperature.TargetValue;
            tune.TransferLineTemperature = items.TransferLineTemperature.TargetValue;

            // With old electronics the tune keeps its existing DcRfGain.
            if (!PropertyItems.IsElectronicsOld)
            {
                tune.DcRfGain = items.DcRfGain.TargetValue;
            }
            // Intervals follow the group's current item order, with each mass parsed from the item
            // name in the current culture. A name that is not a number throws FormatException, and
            // an item that is not a PropertyItem<double> makes Cast throw.
            tune.Intervals = items.IonRatioGroup.Items.Cast<PropertyItem<double>>().Select(item =>
                new TuneInterval
                {
                    Mass = double.Parse(item.Name, CultureInfo.CurrentCulture),
                    Coeff = item.TargetValue,
                })
                .ToArray();
        }
    }
}
