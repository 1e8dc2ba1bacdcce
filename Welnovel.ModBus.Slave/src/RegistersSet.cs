/*
 * Keeps a list of parameters that occupy one register area and exchanges their values with a byte
 * stream laid out as two bytes per register. It subscribes to each parameter's PropertyChanged
 * when the parameter is added and unsubscribes when it is removed. After any list change, or any
 * Address or Length change, it re-marks IsAddressCorrect on every parameter according to overlaps.
 * Read zeroes the requested range and lets each selected parameter serialize through a
 * ReadWrapper, while Write lets them serialize through a WriteWrapper over bytes already placed in
 * the stream.
 */
namespace Welnovel.ModBus.Slave
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using Helpers;

    public class RegistersSet : ObservableCollection<ModBusParam>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var param in e.NewItems.OfType<ModBusParam>())
                {
                    param.PropertyChanged += ParamPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (var param in e.OldItems.OfType<ModBusParam>())
                {
                    param.PropertyChanged -= ParamPropertyChanged;
                }
            }

            // Runs before base, so handlers of CollectionChanged already see the updated
            // IsAddressCorrect flags.
            this.ProcessAll(CheckAddress);

            base.OnCollectionChanged(e);
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored, including IsAddressCorrect set by the check itself,
            // which keeps the check from triggering itself again.
            if ((e.PropertyName != nameof(ModBusParam.Address)) && (e.PropertyName != nameof(ModBusParam.Length)))
            {
                return;
            }

            this.ProcessAll(CheckAddress);
        }

        public void AddNew(ModBusParam param)
        {
            var maxOrDefault = this.OrderBy(p => p.Address).LastOrDefault();
            if (maxOrDefault != null)
            {
                // Places the new parameter right after the one with the highest Address; for
                // example, Address 10 with Length 2 gives 12. The sum is cut to ushort, and an
                // empty set leaves param.Address as it was.
                param.Address = (ushort)(maxOrDefault.Address + maxOrDefault.Length);
            }

            Add(param);
        }

        private void CheckAddress(ModBusParam param)
        {
            var p1 = param;
            if (p1 == null)
            {
                return;
            }

            var crossedParams = this
                .Where(p => (p != p1) && p.IsCrossing(p1))
                .ToArray();

            if (!crossedParams.Any())
            {
                p1.IsAddressCorrect = true;
                return;
            }

            // Marks this parameter and every parameter it crosses as incorrect.
            p1.IsAddressCorrect = false;
            crossedParams.ProcessAll(p => p.IsAddressCorrect = false);
        }

        public byte Read(ushort address, ushort quantity, Stream stream)
        {
            // Zeroing first leaves registers that no parameter covers as 0 in the reply.
            Fill(address, quantity, stream);

            var selectedRegisters = this
                .Where(p => p.IsInRange(address, quantity))
                .ToArray();
            var wrapper = new ReadWrapper(stream);

            selectedRegisters.ProcessAll(r =>
            {
                wrapper.Address = r.Address;
                r.Serialize(wrapper);
            });
            // Errors from Serialize are not collected on read, so the result is always NoError.
            return ModBusErrorHelper.NoError;
        }

        private static void Fill(ushort address, ushort quantity, Stream stream, byte data = 0)
        {
            // The caller must keep the range inside the stream; Cache checks this before calling.
            stream.Position = address * 2;
            for (var i = 0; i < quantity * 2; i++)
            {
                stream.WriteByte(data);
            }
        }

        public byte Write(ushort address, ushort quantity, Stream stream)
        {
            var selectedRegisters = this
                .Where(p => p.IsInRange(address, quantity))
                .ToArray();
            var wrapper = new WriteWrapper(stream);

            byte lastError = 0;
            selectedRegisters.ProcessAll(r =>
                {
                    wrapper.Address = r.Address;
                    var currentError = r.Serialize(wrapper);
                    if (currentError == 0)
                    {
                        return;
                    }

                    // Only the last nonzero error is kept, and the result is 0 when every
                    // parameter accepted its value.
                    lastError = currentError;
                });

            return lastError;
        }

        protected override void InsertItem(int index, ModBusParam item)
        {
            base.InsertItem(index, item);
        }

        public void Sort(Func<ModBusParam, object> order)
        {
            var orderParams = this.OrderBy(order).ToArray();

            // Removing and then re-adding each item raises two collection changes per item, and
            // each one re-runs the address check.
            orderParams.ProcessAll(r => Remove(r));
            orderParams.ProcessAll(Add);
        }
    }
}
