/*
 * Keeps Param objects keyed by Id and keeps their Info notifications wired. Each added param is
 * subscribed for Info replacement and for changes inside its Info, and each removed one is
 * unsubscribed. A change inside an Info object makes every param sharing it re-announce Measured.
 * Replacing a param's Info rewires the handlers and cycles the param out of and back into the
 * collection. Dispose detaches the handlers but leaves the items in place.
 */
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Properties;
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// Параметры прибора/устройств.
    /// </summary>
    [Serializable]
    public sealed class Params : IndexedObservableCollection<Id, Param>, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Params"/>.
        /// </summary>
        public Params()
        {
            // Subscribing in the constructor makes every later add and removal pass through
            // SelfCollectionChanged.
            CollectionChanged += SelfCollectionChanged;
        }

        #endregion


        private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events without item lists, such as a reset, change no subscriptions; OfType drops
            // anything that is not a Param.
            var newParams = e.NewItems == null ? null : e.NewItems.OfType<Param>();
            var oldParams = e.OldItems == null ? null : e.OldItems.OfType<Param>();

            if (newParams != null)
            {
                foreach (var param in newParams)
                {
                    param.ParamInfoChanged += ParamInfoChanged;
                    param.Info.PropertyChanged += ParamInfoPropertyChanged;
                }
            }

            if (oldParams != null)
            {
                foreach (var param in oldParams)
                {
                    param.ParamInfoChanged -= ParamInfoChanged;
                    param.Info.PropertyChanged -= ParamInfoPropertyChanged;
                }
            }
        }

        private void ParamInfoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Sender is compared by reference because it is typed object, and the scan visits
            // every param, so several params sharing one Info are all notified.
            foreach (var param in GetAll().Where(p => p.Info == sender))
            {
                param.RaiseChanged();
            }
        }

        private void ParamInfoChanged(Param param, ParamInfo oldInfo)
        {
            // значить общие элементы будут отображены как новые и объедииться
            // с Items и Watch -  так работает индекс автошаринг
            lock (_items)
                {
                    try
                    {
                        // By now param.Info already returns the new object, so handlers that
                        // unsubscribe via param.Info cannot reach the old one. It is detached here
                        // through oldInfo instead, which throws if oldInfo is null; the exception
                        // is logged and rethrown.
                        oldInfo.PropertyChanged -= ParamInfoPropertyChanged;
                        param.Info.PropertyChanged += ParamInfoPropertyChanged;
                        Remove(param);
                        Add(param);
                    }
                    catch (Exception exp)
                    {
                         EventsLogger.Error(this, exp, "{56D97DBC-710D-416E-BCB9-43CBF00FE8D7}");
                        throw;
                    }
                }
        }

        /// <summary>
        /// Доп. индексер.
        /// </summary>
        /// <param name="deviceId">ID устройства.</param>
        /// <param name="deviceNumber">Номер устройства.</param>
        /// <param name="paramId">ID параметра.</param>
        /// <returns>Валидный параметр или <see langword="null"/> в случае ошибки.</returns>
        public Param this[string deviceId, int deviceNumber, string paramId]
        {
            get { return this[new Id(deviceId, deviceNumber, paramId)]; }
            set { this[new Id(deviceId, deviceNumber, paramId)] = value; }
        }

        /// <summary>
        /// Дополнительный индексер.
        /// </summary>
        /// <param name="paramId">Id параметра "deviceId[deviceNumber].paramId".</param>
        /// <returns>Параметр, если его удалось найти, иначе null.</returns>
        public Param this[string paramId]
        {
            get
            {
                // "Dev[2].P" splits into Dev, 2 and P and finds that Id; text without both
                // separators gives null, and a non-numeric number throws.
                var id = Id.Parse(paramId);
                return (object)id == null ? null : this[id];
            }
        }

        public string PluginId { get; set; }

        public string FirmwareVersion { get; set; }

        #region Implementation of the IDisposable interface

        /// <summary>
        /// Используется для освобождения неуправляемых и основных ресурсов.
        /// </summary>
        public void Dispose()
        {
            // The snapshot keeps the loop independent of changes to _items while detaching.
            foreach (var p in _items.Values.ToArray())
            {
                p.ParamInfoChanged -= ParamInfoChanged;
                p.Info.PropertyChanged -= ParamInfoPropertyChanged;
            }
        }

        #endregion
    }
}
