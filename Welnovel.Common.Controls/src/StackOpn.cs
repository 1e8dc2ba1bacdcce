/*
 * A last-in first-out stack kept in a List.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Controls.Common
{
    public class StackOpn<T>
    {
        private readonly List<T> _storage = new List<T>();
    
        public void Push(T value)
        {
            _storage.Add(value);
        }

        /// <summary>
        /// Popping an empty stack returns default(T) instead of throwing, so only HaveData or
        /// IsEmpty can tell a stored default from no data.
        /// </summary>
        public T Pop()
        {
            var result = _storage.LastOrDefault();

            if (_storage.Count > 0)
            {
                _storage.RemoveAt(_storage.Count - 1);   
            }

            return result;
        }

        public bool HaveData
        {
            get
            {
                return _storage.Count > 0;
            }
        }

        public bool IsEmpty()
        {
            return !_storage.Any();
        }
    }
}
