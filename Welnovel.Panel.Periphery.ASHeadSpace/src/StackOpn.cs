/*
 * A list-backed stack whose Pop returns default(T) on an empty stack instead of throwing. HaveData
 * and IsEmpty are the same test reversed.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.Periphery.ASHeadSpace {
	/// <summary>
	/// Быстрый доступ к последнему (со снятием) элементу
	/// </summary>
	public class StackOpn<T> {
		private readonly List<T> _storage = new List<T>();

		public void Push(T value) {
			_storage.Add(value);
		}

		public T Pop() {
			var result = _storage.LastOrDefault();
			if (_storage.Count > 0)
				_storage.RemoveRange(_storage.Count - 1, 1);
			return result;
		}

		public bool HaveData {
			get { return _storage.Count > 0; }
		}

		public bool IsEmpty() {
			return !_storage.Any();
		}
	}
}
