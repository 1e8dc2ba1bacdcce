/*
 * Builds a sample property list for the grid: five groups, each with five commands and five items
 * of different kinds. A one-second timer keeps rewriting their measured values. Each item is added
 * both to its group and to this collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    internal class DemoPropertyItems : ObservableCollection<PropertyItem>
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 1) };

        /// <summary>
        /// Each tick sets every measured value to the tick count in tenths of a second. Because i
        /// is incremented before the parity test, the first fifteen items alternate false, true.
        /// Item index 19 is set true, and items 15 to 18 keep their flag.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            int i = 0;
            foreach (var item in this.Items)
            {
                item.MeasuredValue = Environment.TickCount / 100.0;
                if (i++ < 15)
                    item.IsMeasuredValueOk = i % 2 == 0;
                else if (i == 20)
                    item.IsMeasuredValueOk = true;
            }
        }

        [TypeConverter(typeof(ResourceEnumConverter))]
        internal enum DemoEnum
        {
            Enum1,
            Enum2,
            Enum3
        }

        public DemoPropertyItems()
        {
            var id = 0;
            for (var i = 0; i < 5; ++i)
            {
                var group = new PropertyGroup("Group" + i);
                for (var c = 0; c < 5; ++c)
                {
                    // A per-iteration copy of c, so each lambda keeps its own index; the commands
                    // with odd indexes report that they cannot execute.
                    int idx = c;
                    group.Commands.Add(new PropertyCommand("Command" + idx, obj => Wpf.ShowMessageBox("Hello" + idx, MessageBoxImage.Hand, MessageBoxButton.OK), o => (idx % 2) == 0));
                }

                for (var j = 0; j < 10; ++j)
                {
                    PropertyItem pi = null;
                    ++id;
                    string name = "Name" + j;
                    // Only j from 0 to 4 creates an item, so each group gets five items and the
                    // remaining values of j are skipped.
                    switch (j)
                    {
                        case 0: pi = new PropertyItem<bool>(id, name) { TargetValue = true }; break;
                        case 1: pi = new PropertyItem<DemoEnum>(id, name) { TargetValue = DemoEnum.Enum2 }; break;
                        case 2: pi = new PropertyItem(id, name); break;
                        case 3: pi = new PropertyItem<double>(id, name, null, v => v.ToRange(0, 200)) { TargetValue = 123.45 }; break;
                        case 4: pi = new PropertyItem<PropertyCommand>(id, name) { TargetValue = new PropertyCommand("Command", obj => Wpf.ShowMessageBox("Hello", MessageBoxImage.Hand, MessageBoxButton.OK)) }; break;
                    }

                    if (pi != null)
                    {
                        pi.MeasuredValue = "MeasuredValue" + j;
                        group.AddPropertyItem(pi);
                        this.Items.Add(pi);
                    }
                }
            }

            _timer.Tick += OnTick;
            _timer.Start();
        }
    }
}
