using System.Collections.Generic;
using System.Threading;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Представляет коммуникацию нитей по событию получения значения параметра
    /// </summary>
    public class ParamEvents
    {
        /// <summary>
        /// A plain Dictionary with no locking. Concurrent adds or removes from several threads need
        /// outside synchronisation.
        /// </summary>
        private readonly Dictionary<string, ManualResetEvent> _events = new Dictionary<string, ManualResetEvent>();

        /// <summary>
        /// Получить  или установить событие по идентификатору параметра
        /// </summary>
        /// <param name="deviceId">Идентификатор устройства</param>
        /// <param name="devicNumber">Номер устройства</param>
        /// <param name="paramId">Идентификатор параметра</param>
        /// <returns>Событие</returns>
        public ManualResetEvent this[string deviceId, int devicNumber, string paramId]
        {
            get
            {
                ManualResetEvent result;
                // The key is a plain concatenation with no separator, so ("A", 12, "B") and ("A1",
                // 2, "B") share one event.
                return _events.TryGetValue(deviceId + devicNumber + paramId, out result) ? result : null;
            }
            set { _events[deviceId + devicNumber + paramId] = value; }
        }

        /// <summary>
        /// Добавить событие
        /// </summary>
        /// <param name="deviceId">Идентификатор устройства</param>
        /// <param name="devicNumber">Номер устройства</param>
        /// <param name="paramId">Идентификатор параметра</param>
        /// <returns>Созданное событие</returns>
        public ManualResetEvent AddNew(string deviceId, int devicNumber, string paramId)
        {
            // Replaces any existing event under the same key without disposing or signalling it,
            // so threads still waiting on the old one are not woken through this map.
            return _events[deviceId + devicNumber + paramId] = new ManualResetEvent(false);
        }

        /// <summary>
        /// Удалить событие
        /// </summary>
        /// <param name="deviceId">Идентификатор устройства</param>
        /// <param name="devicNumber">Номер устройства</param>
        /// <param name="paramId">Идентификатор параметра</param>
        public void Remove(string deviceId, int devicNumber, string paramId)
        {
            // Only drops the entry; the ManualResetEvent is neither set nor disposed here.
            _events.Remove(deviceId + devicNumber + paramId);
        }
    }
}
