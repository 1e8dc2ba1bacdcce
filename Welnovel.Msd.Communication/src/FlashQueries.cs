using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication
{
    internal partial class FlashSector<T>
    {
        /// <summary>
        /// Item slots that fit in the partition after the header page and the bitmap.
        /// </summary>
        private int Capacity => Math.Min(ItemBits.GetBitCount(), (_partition.CountBytes - Flash.BytesPerPage - ItemBits.Length) / _itemSize);

        /// <summary>
        /// The item written last (the slot before the first free one), or default when the sector
        /// holds none.
        /// </summary>
        public T Last
        {
            get
            {
                var free = FreeItemIndex;
                var index = (free < 0 || free > Capacity ? Capacity : free) - 1;
                if (index < 0)
                {
                    return default(T);
                }

                var item = new T();
                _storage.Read(GetItemPosition(index), true, reader => item.Read(reader));
                return item;
            }
        }

        /// <summary>
        /// Writes the item with its CRC16 into the first free slot and marks the slot used. A new or
        /// full sector starts again from a fresh header and bitmap.
        /// </summary>
        public void Add(T item)
        {
            var index = FreeItemIndex;
            if (index < 0 || index >= Capacity)
            {
                InitItemBits();
                index = 0;
            }

            if (!_itemBitsLoaded)
            {
                _storage.Write(_partition.StartPosition, true, Write);
                _itemBitsLoaded = true;
            }

            _storage.Write(GetItemPosition(index), true, writer => item.Write(writer));
            ItemBits.SetBitItem(index, false);
            _storage.Write(FlashPartition.GetPosition(_partition.StartPage + 1), false, WriteItemBits);
        }
    }

    public partial class Flash
    {
        /// <summary>
        /// The partition table, read once from its page (checked by CRC16).
        /// </summary>
        private IEnumerable<FlashPartition> Partitions
        {
            get
            {
                lock (_storage)
                {
                    if (_partitions == null)
                    {
                        var partitions = new List<FlashPartition>();
                        _partitions = partitions;
                        try
                        {
                            _storage.Read(FlashPartition.GetPosition(PartitionsPage), true, Read);
                        }
                        catch
                        {
                            _partitions = null;
                            throw;
                        }
                    }

                    return _partitions;
                }
            }
        }

        /// <summary>
        /// The tune kept in flash (the one written last); null when there is none or it cannot be
        /// read. Setting it writes the tune as a new record.
        /// </summary>
        public Tune Tune
        {
            get
            {
                try
                {
                    lock (_storage)
                    {
                        return _tunesSector.Value.Last;
                    }
                }
                catch (Exception exception)
                {
                    _log.Error(exception);
                    return null;
                }
            }
            set
            {
                try
                {
                    lock (_storage)
                    {
                        _tunesSector.Value.Add(value);
                    }
                }
                catch (Exception exception)
                {
                    _log.Error(exception);
                }
            }
        }

        /// <summary>
        /// The stored counters hold the instrument counters (and the age) at which each part was
        /// last replaced; with none stored the reference itself is taken.
        /// </summary>
        private FlashCounters LoadCounters(Func<VacuumCounters> reference)
        {
            return _countersSector.Value.Last ?? new FlashCounters(reference())
            {
                ForelinePumpOilAge = FlashCounters.Age,
                VacuumFluidOfDiffusionPumpAge = FlashCounters.Age,
                OilFreeForelinePumpAge = FlashCounters.Age,
            };
        }

        /// <summary>
        /// Usage and age of the parts since they were last replaced, against the instrument
        /// counters given; null when the flash cannot be read. The stored configuration becomes
        /// the frame context's.
        /// </summary>
        public FlashCounters QueryCounters(VacuumCounters reference)
        {
            try
            {
                lock (_storage)
                {
                    var stored = LoadCounters(() => reference);
                    _context.Configuration = stored.Configuration;
                    var counters = stored.MemberwiseClone().Correct(reference.Pump);
                    counters.ForelinePumpOilUse = reference.Oil - stored.ForelinePumpOilUse;
                    return counters;
                }
            }
            catch (Exception exception)
            {
                _log.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Restarts the counters set (non-zero) in reset from the instrument counters given.
        /// </summary>
        public bool ResetCounters(FlashCounters reset, VacuumCounters reference)
        {
            try
            {
                lock (_storage)
                {
                    var counters = LoadCounters(() => reference);
                    if (reset.TurboPumpOilCartridgeUse != TimeSpan.Zero)
                        counters.TurboPumpOilCartridgeUse = reference.Pump;
                    if (reset.TurboPumpBearingUse != TimeSpan.Zero)
                        counters.TurboPumpBearingUse = reference.Pump;
                    if (reset.ForelinePumpOilUse != TimeSpan.Zero)
                        counters.ForelinePumpOilUse = reference.Oil;
                    if (reset.ForelinePumpOilAge != TimeSpan.Zero)
                        counters.ForelinePumpOilAge = FlashCounters.Age;
                    if (reset.VacuumFluidOfDiffusionPumpAge != TimeSpan.Zero)
                        counters.VacuumFluidOfDiffusionPumpAge = FlashCounters.Age;
                    if (reset.OilFreeForelinePumpAge != TimeSpan.Zero)
                        counters.OilFreeForelinePumpAge = FlashCounters.Age;
                    _countersSector.Value.Add(counters);
                    return true;
                }
            }
            catch (Exception exception)
            {
                _log.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// Stores the instrument configuration with the counters; the instrument counters are
        /// queried only when no counters are stored yet.
        /// </summary>
        public bool SetConfiguration(FlashConfiguration configuration, Func<VacuumCounters> queryCounters)
        {
            try
            {
                lock (_storage)
                {
                    var counters = LoadCounters(queryCounters);
                    counters.Configuration = configuration;
                    _countersSector.Value.Add(counters);
                    _context.Configuration = counters.Configuration;
                    return true;
                }
            }
            catch (Exception exception)
            {
                _log.Error(exception);
                return false;
            }
        }
    }
}
