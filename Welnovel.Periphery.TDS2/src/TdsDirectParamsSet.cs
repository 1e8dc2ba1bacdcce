/*
 * Keeps a getter and a setter delegate for each added parameter, keyed by ParamId. The subclass
 * builds them through GetGetter and GetSetter. GetValue and SetValue find them by the calling
 * property's name with its get_/set_ prefix removed, so a property must have the same name as a
 * ParamId.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Welnovel.Panel.Common;

namespace Welnovel.Periphery.TDS2
{
    public abstract class TdsDirectParamsSet : TdsParamsSet
    {
        private readonly ConcurrentDictionary<string, Action<object>> _setters = new ConcurrentDictionary<string, Action<object>>();
        private readonly ConcurrentDictionary<string, Func<object>> _getters = new ConcurrentDictionary<string, Func<object>>();

        protected abstract Func<object> GetGetter(Param param, Param originalParam);
        protected abstract Action<object> GetSetter(Param param, Param originalParam);


        protected override Param CreateParam(Param originalParam)
        {
            return originalParam;
        }

        protected override void OnParamAdded(Param param, Param originalParam)
        {
            // A parameter added again replaces its earlier delegates under the same key.
            _getters[param.Id.ParamId] = GetGetter(param, originalParam);
            _setters[param.Id.ParamId] = GetSetter(param, originalParam);
        }

        protected T GetValue<T>(MethodBase methodBase)
        {
            var getter = GetGetter(methodBase.GetMethodName());
            // A missing getter and a null value both give default(T), for example 0 for int. A
            // found getter is called twice.
            if (getter == null || getter() == null) return default(T);
            return (T)Convert.ChangeType(getter(), typeof(T));
        }

        protected void SetValue(MethodBase methodBase, object value)
        {
            string propertyName = methodBase.GetMethodName();
            GetSetter(propertyName)(value);
            RaisePropertyChanged(propertyName);
        }

        protected Func<object> GetGetter(string propertyName)
        {
            Func<object> f;
            return _getters.TryGetValue(propertyName, out f) ? f : null;
        }

        protected Action<object> GetSetter(string propertyName)
        {
            Action<object> a;
            // An unknown name yields a setter that does nothing, so SetValue still raises a change
            // for a value that was never stored.
            return _setters.TryGetValue(propertyName, out a) ? a : (o => { });
        }
    }
}
