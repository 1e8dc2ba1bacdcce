/*
 * Base for sets of TDS parameters held in a private Instrument, with a view collection over its
 * Params. UpdateParams takes parameters from outside, keeps those the subclass filter accepts, and
 * adds local copies for new ids, handling Mode first. State serializes the filtered copies to XML,
 * and setting it parses XML back into copies on a worker. Subclasses choose membership through
 * ParamsFilter, the value field through GetParamGetter and GetParamSetter, and react to additions
 * through OnParamAdded.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.SimplePM3;
using Serializer = Welnovel.Panel.Common.Serializer;

namespace Welnovel.Periphery.TDS2
{
    public abstract class TdsParamsSet : Welnovel.Panel.Peripheral.Common.Helpers.NotifyPropertyChanged
    {
        public const string TdsDeviceId = "TDSA";

        protected readonly Instrument Instrument = new Instrument();
        protected readonly SynchronizedObservableCollection<Param> _viewParams;
        private string _id = Guid.NewGuid().ToString("N");
        private string _name = "No name";

        protected TdsParamsSet()
        {
            _viewParams = new SynchronizedObservableCollection<Param>(Instrument.Params);
        }

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public void UpdateParams(params Param[] @params)
        {
            var tdsParams = @params.Where(ParamsFilter).ToArray();
            // Mode is handled before the device filter below. If it also passes that filter, it is
            // handled a second time.
            var p = tdsParams.FirstOrDefault(po => po.Id.ParamId == "Mode");
            if (p != null) UpdateParam(p);
            // Only TDSA parameters and the PRGP parameter are taken, ordered by OrderNumber and
            // then by Group.
            var order =
                tdsParams.Where(p1 => p1.Id.DeviceId == TdsDeviceId || p1.Id.ParamId == "PRGP").OrderBy(
                    p1 => p1.Info.OrderNumber).ThenBy(p1 => p1.Info.Group);
            foreach (Param param in order)
            {
                UpdateParam(param);
            }
        }

        void UpdateParam(Param param)
        {
            // An existing copy is reused without refreshing its values here. A new copy takes
            // Assigned and Measured from the source.
            var paramInModeParams = Instrument.Params[param.Id] ?? AddParam(param);
            OnParamAdded(paramInModeParams, param);
        }

        public void RemoveParams(params Param[] @params)
        {
            PanelThreadHelper.Invoke(() => @params.ProcessAll(param => Instrument.Params.Remove(param)));
        }

        protected virtual Param CreateParam(Param originalParam)
        {
            return new Param(originalParam);
        }

        protected virtual void OnParamAdded(Param param, Param originalParam)
        {
        }

        public string State
        {
            get
            {
                var sb = new StringBuilder();
                using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Encoding = Encoding.UTF8 }))
                {
                    // The filter runs on each read, so TdsMode's transfer flag changes what is
                    // written.
                    Serializer.Serialize(Instrument.Params.ToArray().Where(ParamsFilter).ToArray().OrderBy(p => p.Info.OrderNumber),
                                   w, "TDS", null);
                }
                return sb.ToString();
            }
            set
            {
                // The setter returns at once. The State change is raised after parsing, and also
                // for a null or empty value, which adds nothing.
                PanelThreadHelper.QueueUserWorkItem(() =>
                    {
                        if (!String.IsNullOrEmpty(value))
                        {
                            using (var @params = new Params())
                            {
                                // CheckCharacters is off, so characters invalid in XML do not stop
                                // reading. Parameter definitions come from Instrument.ParamInfos.
                                Serializer.Deserialize(@params, XmlReader.Create(new StringReader(value),
                                                                                 new XmlReaderSettings
                                                                                     {
                                                                                         CheckCharacters = false
                                                                                     }), Instrument.ParamInfos);
                                // Parameters already in the set that are absent from the XML are
                                // not removed.
                                @params.ProcessAll(param => AddParam(param));
                            }
                        }
                        RaisePropertyChanged("State");
                    });
            }
        }

        Param AddParam(Param p)
        {
            // Each copy is created in this set's own Instrument under the source's device id,
            // number and param id.
            var paramInModeParams = Instrument.AddParam<Param>(p.Id.DeviceId, p.Id.DeviceNumber, p.Id.ParamId,
                                                               (s, i, arg3, arg4) => new Param(s, i, arg3, arg4, Instrument));
            paramInModeParams.Assigned = p.Assigned;
            paramInModeParams.Measured = p.Measured;
            return paramInModeParams;
        }

        public virtual string GetStateForTransfering()
        {
            return State;
        }

        [XmlIgnore, Browsable(false)]
        public Params Params
        {
            get
            {
                return Instrument.Params;
            }
        }

        [XmlIgnore, Browsable(false)]
        public SynchronizedObservableCollection<Param> ViewParams
        {
            get
            {
                return _viewParams;
            }
        }

        protected virtual Func<Param, object> GetParamGetter()
        {
            return param =>
                       {
                           return param.Measured;
                       };
        }

        protected virtual Action<Param, object> GetParamSetter()
        {
            return (param, o) => param.Measured = o;
        }

        protected void SetValue<T>(MethodBase methodBase, T value)
        {
            var propertyName = MethodNameGetter.GetMethodName(methodBase);
            var op = GetParamSetter();
            // Typed properties always use device TDSA number 1 with the property name as param id.
            // If that parameter is missing, the setter does nothing and raises no change.
            var p = Params[TdsDeviceId, 1, propertyName];
            if (p == null)
                return;
            op(p, value);
            RaisePropertyChanged(propertyName);
        }

        protected T GetValue<T>(MethodBase methodBase, T defaultValue)
        {
            var propertyName = MethodNameGetter.GetMethodName(methodBase);
            var op = GetParamGetter();
            var p = Params[TdsDeviceId, 1, propertyName];
            if (p == null)
                return defaultValue;
            var o = op(p);
            if (o == null)
                return defaultValue;
            // A stored value of another type is converted, so a double 3.0 read as int gives 3.
            return (T)Convert.ChangeType(o, typeof(T));
        }

        protected abstract bool ParamsFilter(Param param);
    }

    static class MethodNameGetter
    {
        public static string GetMethodName(this MethodBase methodBase)
        {
            // For example, get_TubeN and set_TubeN both give TubeN.
            return methodBase.Name.Replace("get_", "").Replace("set_", "");
        }
    }
}
