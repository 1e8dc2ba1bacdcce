/*
 * Lets the Modbus master select a scheduler plan by index through a short register. Reading
 * returns the index of the item whose file matches the scheduler's current file, or -1 if there is
 * none. Writing loads the plan file for that index, but only when the scheduler is not busy. The
 * item collection is watched, so adding, removing or editing items announces a Value change, and
 * edits re-sort the items by Index.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.ModBus.Helper;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class SchedulerManagementParam : ShortParam
    {
        public const string SchedulersPropertyName = "Schedulers";
        public const string SchedulerIndexPropertyName = "SchedulerIndex";
        /// <summary>
        /// The collection is created non-null and hooked in the constructor. The Schedulers setter
        /// moves the collection handler when the collection is replaced.
        /// </summary>
        private ObservableCollection<SchedulerItem> _schedulers = new ObservableCollection<SchedulerItem>();

        public SchedulerManagementParam()
        {
            _schedulers.CollectionChanged += SchedulersCollectionChanged;
        }

        public override string Description => "Управление планировщиком";

        public override string Name => Description;

        public override string ToString()
        {
            return Name;
        }

        public ObservableCollection<SchedulerItem> Schedulers { get => _schedulers;
            set
            {
                if (_schedulers != null)
                {
                    _schedulers.CollectionChanged -= SchedulersCollectionChanged;
                }

                SetProperty(ref _schedulers, value, SchedulersPropertyName);
                
                if (_schedulers != null)
                {
                    _schedulers.CollectionChanged += SchedulersCollectionChanged;
                }
            }
        }

        private void SchedulersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New items get a handler so that edits to File or Index reach ItemPropertyChanged.
            // Removed items are unhooked so they stop raising it.
            if (e.NewItems != null)
                e.NewItems.OfType<INotifyPropertyChanged>().ProcessAll(i =>
                {
                    i.PropertyChanged += ItemPropertyChanged;
                });

            if (e.OldItems != null)
                e.OldItems.OfType<INotifyPropertyChanged>().ProcessAll(i =>
                {
                    i.PropertyChanged -= ItemPropertyChanged;
                });

            RaisePropertyChanged(nameof(Value));
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Value));

            // сортировка
            Schedulers.SortInPlace(item => item.Index);
        }

        protected override short GetValue()
        {
            // Any missing link (no executor, no scheduler or no file name) gives -1, meaning no
            // plan is selected.
            var currentFile = ModBusCommandExecutorProvider.CommandExecutor?.GetScheduler()?.SchedulerFileName;
            if (string.IsNullOrEmpty(currentFile))
                return -1;

            // If several items share the file, the first one in collection order wins.
            var item = _schedulers.FirstOrDefault(i => (i.File == currentFile));
            // Index never exceeds 32767, so the cast to short cannot overflow.
            return (short)(item?.Index ?? -1);
        }

        protected override byte SetValue(short value)
        {

            try
            {
                return SetSchedulerIndex(value);

            }
            finally
            {
                // This is raised in finally, so views re-read SchedulerIndex whether the load
                // succeeded or failed.
                RaisePropertyChanged(SchedulerIndexPropertyName);
            }
        }

        private byte SetSchedulerIndex(short index)
        {
            // For example, writing 3 finds the first item with Index 3. If no item has that index,
            // a warning is logged and 51 is returned.
            var planItem = _schedulers.FirstOrDefault(i => i.Index == index);
            if (planItem == null)
            {
                EventsLogger.Warning(this, $"План с индексом {index} не найден");
                return 51;
            }

            var scheduler = ModBusCommandExecutorProvider.CommandExecutor?.GetScheduler();
            if (scheduler == null)
                return 51;

            try
            {
                // A busy scheduler is not switched, and the write is refused with 51.
                if (scheduler.IsBusy)
                    return 51;

                if (!scheduler.Load(planItem.File))
                    return 51;
            }
            catch (Exception e)
            {
                // Scheduler exceptions are logged and reported as 51 instead of being propagated.
                EventsLogger.Error(this, e, "{26B0B3B7-54E9-4ECC-891C-93DE41FEDBC0}");
                return 51;
            }

            return 0;
        }

        /// <summary>
        /// The value is recomputed on each read from the current scheduler file rather than stored.
        /// </summary>
        public short SchedulerIndex => GetValue();
    }
}
