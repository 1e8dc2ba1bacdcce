using Welnovel.Panel.Common.Helpers;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Welnovel.Panel.Scheduler.Model
{
	/// <summary>
	/// Элемент планировщика.
	/// </summary>
	[Serializable]
	public abstract class SchedulerElement : NotifyPropertyChanged
	{
		private SchedulerElement _parent;

		/// <summary>
		/// Родительский элемент планировщика.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public SchedulerElement Parent
		{
			get { return _parent; }
			// Set only within the assembly or by derived types; in the scheduler this happens when
			// events are added to or removed from its collection.
			protected internal set
			{
				var old = _parent;
				_parent = value;
				// Called with old and new parents on every set, even when they are the same.
				ParentChanged(old, value);
			}
		}

		/// <summary>
		/// Событие изменения родительского элемента планировщика.
		/// </summary>
		/// <param name="old">Старый элемент.</param>
		/// <param name="new">Новый элемент.</param>
		protected virtual void ParentChanged(SchedulerElement old, SchedulerElement @new)
		{
		}
	}
}
