using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Хранит данные в стеке ("Первый пришел - послдений вышел")
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class StackOpn<T>
    {
        /// <summary>
        /// The top of the stack is the end of the list, so Push and Pop work at the end without
        /// shifting items.
        /// </summary>
        readonly List<T> _storage = new List<T>();

        /// <summary>
        /// Положить значение в стек
        /// </summary>
        /// <param name="value"></param>
        public void Push(T value)
        {
            _storage.Add(value);
        }

        /// <summary>
        /// Взять последнее значение из стека
        /// </summary>
        /// <returns>Если стек пуст - значение по умолчанию</returns>
        public T Pop()
        {
            // On an empty stack this gives default(T) and nothing is removed, so a stored default
            // value cannot be told apart from emptiness.
            var result = _storage.LastOrDefault();
            if (_storage.Count > 0)
            {
                _storage.RemoveAt(_storage.Count - 1);
            }
            return result;
        }

        /// <summary>
        /// Есть ли значения в стеке
        /// </summary>
        public bool HaveData
        {
            // Always the opposite of IsEmpty.
            get { return (_storage.Count > 0); }
        }



        /// <summary>
        /// Пуст ли стек
        /// </summary>
        public bool IsEmpty()
        {
            return !_storage.Any();
        }
    }
}
