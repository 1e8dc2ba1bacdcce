using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Cryptography.Helpers
{
    [Serializable]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        /// <summary>
        /// 接口自定义属性值改变
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(params string[] properties)
        {
            if (!_isInitInProgress)
                PropertyChanged.Raise(this, properties);
        }

        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
        {
            if (Equals(value, newValue))
                return false;

            var oldValue = value;
            value = newValue;
            if (!_isInitInProgress)
            {
                PropertyChanged.RaiseEx(this, oldValue, newValue, property);
                if (properties != null && properties.Length != 0)
                    RaisePropertyChanged(properties);
            }

            return true;
        }

        /// <summary>
        /// Init正在，设置为true
        /// </summary>
        [NonSerialized]
        private bool _isInitInProgress;

        /// <summary>
        /// Init之前的旧值保存
        /// </summary>
        [NonSerialized]
        private object _initOldValue;

        public void BeginInit(object oldValue = null)
        {
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            PropertyChanged.RaiseEx(this, _initOldValue, newValue, null);
        }

        void ISupportInitialize.BeginInit()
        {
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            EndInit();
        }
    }

    /// <summary>
    /// 定义UI依赖数据源错误信息
    /// </summary>
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged
#if !PORTABLE
        , IDataErrorInfo
#endif
    {
        #region 依赖属性错误消息

        private const string Separator = ".";

        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            property = property + Separator + message;
            message = string.Format(message, args);
            bool changed = true;
            if (condition && !string.IsNullOrEmpty(message))
            {
                string oldError;
                if (_errors.TryGetValue(property, out oldError))
                    changed = oldError != message;
                _errors[property] = message;
            }
            else
            {
                if (!clearAll)
                    changed = _errors.Remove(property);
                else
                {
                    changed = _errors.Count > 0;
                    _errors.Clear(); // clear all
                }
            }

            if (changed)
                RaisePropertyChanged("IsValid", "Error");

            return changed;
        }

        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

#if !PORTABLE
        string IDataErrorInfo.this[string property]
        {
            get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value)); }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }
#endif

        #endregion
    }
}
