/*
 * Writes an audit entry whenever an instrument parameter in the method, stop-table or valve-table
 * categories gets a new assigned value. The constructor hooks each current parameter that passes
 * the filter and also watches the parameter collection. Parameters added later go through the same
 * filter, and removed ones are unhooked. Each change event is reduced to its old and new values.
 * An unchanged value is skipped; otherwise the values are formatted into one
 * InstrumentAudit.Changed line. Dispose detaches the handlers from the parameters present at that
 * moment and from the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;


namespace Welnovel.Panel.Profile
{
    public class AuditManager: IDisposable
    {
        /// <summary>
        /// Parameters of device "C" number 1 that are never audited. Only DeviceId, DeviceNumber
        /// and ParamId of Id are compared, so the null ParamInfo here plays no part.
        /// </summary>
        private static readonly Param[] IgnoreConfigParams =
            {
                new Param("C", 1, "Calibration", (ParamInfo)null),
                new Param("C", 1, "CurrentTime", (ParamInfo)null),
                new Param("C", 1, "CurrentDate", (ParamInfo)null)

            };
        private readonly IInstrument2 _instrument;
        public AuditManager(IInstrument2 instrument)
        {
            _instrument = instrument;
            // Removing before adding keeps a single collection handler even if this collection was
            // already hooked.
            instrument.Params.CollectionChanged -= ParamsCollectionChanged;
            instrument.Params.CollectionChanged += ParamsCollectionChanged;
            SubscribeParams(instrument.Params.ToArray());
        }

        private void SubscribeParams(IEnumerable<Param> @params)
        {
            // A parameter is hooked only if it is absent from the ignore list and its category
            // carries at least one of the four flags checked here.
            @params.Where(p=>!IgnoreConfigParams.Any(ip=>ip.Id.DeviceId==p.Id.DeviceId && ip.Id.DeviceNumber == p.Id.DeviceNumber && ip.Id.ParamId == p.Id.ParamId) &&
                (p.Info.Category.HasFlag(ParamCategory.Method) || p.Info.Category.HasFlag(ParamCategory.StopTable) || p.Info.Category.HasFlag(ParamCategory.ValveStopTable) || p.Info.Category.HasFlag(ParamCategory.ValveTimeTable))).ProcessAll(p =>
                    p.PropertyChanged += ParamPropertyChanged);
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of the assigned value are audited; other property notifications return
            // here.
            if(e.PropertyName!="Assigned")
                return;
            var prop = e as PropertyChangedEventArgsEx;
            // The old value travels only in the extended event args. A null old value, such as on
            // a first assignment, produces no entry.
            if(prop==null || prop.OldValue==null)
                return;
            var param = sender as Param;
            if (param == null)
                return;
            
            var info = param.Info;
            if (IsSequenceEquals(prop.OldValue, prop.NewValue))
                return;
            // For device "D", number 2, parameter "T" going from 5 to 6, this logs "D-2-T = 5 ->
            // D-2-T = 6".
            InstrumentAudit.Changed("{0}-{1}-{2} = {3} -> {0}-{1}-{2} = {4}",
                                    info.Device.Name, param.Id.DeviceNumber, info.Name, GetValue(prop.OldValue),
                                    GetValue(prop.NewValue));
        }

        private void ParamsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems!=null)
            {
                // The new items are copied into an array before filtering and hooking.
                var newParams = e.NewItems.OfType<Param>().ToArray();
                SubscribeParams(newParams);
            }
            // A Reset notification carries neither list, so it hooks and unhooks nothing.
            if(e.OldItems!=null)
            {
                e.OldItems.OfType<Param>().ToArray().ProcessAll(p => p.PropertyChanged -= ParamPropertyChanged);
            }
        }

        /// <summary>
        /// Compares only the double elements; two non-sequence values, strings included, always count
        /// as different, so scalars and text are always logged.
        /// </summary>
        private bool IsSequenceEquals(object oldVal, object newVal)
        {
            var oldSrc = oldVal as IEnumerable;
            var newSrc = newVal as IEnumerable;
            if (oldSrc == null || newSrc == null || oldVal is string || newVal is string)
                return false;
            // Only double elements take part in the comparison, and elements of other types are
            // dropped from both sides. For example, {1.0, 2.0} against {1.0, 2.0} compares equal
            // and is not logged.
            return oldSrc.OfType<double>().SequenceEqual(newSrc.OfType<double>());
        }

        private string GetValue(object source)
        {
            var values = source as IEnumerable;
            // Scalars and strings are concatenated with an empty string, which turns null into "".
            if (values == null || source is string)
                return source+string.Empty;
            // Sequences are joined element by element, so an array {1, 2, 3} prints as "1; 2; 3".
            return string.Join("; ", values.OfType<object>());
        }
        public void Dispose()
        {
            // Unhooks whatever parameters the collection holds now.
            _instrument.Params.ProcessAll(p => p.PropertyChanged -= ParamPropertyChanged);
            _instrument.Params.CollectionChanged -= ParamsCollectionChanged;
        }
    }
}
