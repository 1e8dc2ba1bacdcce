/*
 * Maps a param's flat Assigned list to an observable collection of gradient steps, ten numbers per
 * step, and writes the full list back to that param whenever a step is added or removed or any
 * step property changes. The constructor loads the steps first and subscribes afterwards, so
 * loading itself does not write to the param.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
	/// <summary>
	///     Pump gradient descriptor
	/// </summary>
	public class GradientsBase<T> : ObservableCollection<T> where T : GradientStep, new()
	{
		/// <summary>
		/// The param given at construction; every change handler writes to it, and when it is null
		/// changes are kept only in memory.
		/// </summary>
		private readonly Param _param;

		private void SelfCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Serializes the current Items before adjusting subscriptions; the written list does
			// not depend on handler order.
			ToParam(_param);
			if (e.NewItems != null)
			{
				foreach (GradientStep item in e.NewItems.OfType<GradientStep>())
				{
					item.PropertyChanged += ItemChanged;
				}
			}
			if (e.OldItems == null)
			{
				return;
			}
			foreach (GradientStep item in e.OldItems.OfType<GradientStep>())
			{
				item.PropertyChanged -= ItemChanged;
			}
		}

		private void ItemChanged(object sender, PropertyChangedEventArgs e)
		{
			ToParam(_param);
		}

		public GradientsBase(Param param)
		{
			_param = param;
			if (param == null)
			{
				return;
			}
			var semiPreparativeMode = SemiPreparativeHelper.IsSemiPreparative(param);
			var assigned = param.Assigned as System.Collections.IEnumerable;
			if (assigned != null)
			{
				// Entries that cannot be converted become 0 instead of failing the load.
				var prog = assigned.OfType<object>().Select(TryConvertToDouble).ToArray();
				// Integer division drops a trailing incomplete step. Example: 25 values give 2
				// steps and the last 5 values are ignored.
				var steps = prog.Length / 10;
				for (var i = 0; i < steps; i++)
				{
					var part = new double[10];
					Array.Copy(prog, i * 10, part, 0, 10);
					// SemiPreparativeMode is set first so Flow is clamped with the right limit.
					// Because B, C and D are set after A, each calls Adjust, so the stored A is
					// replaced by 100 minus B, C and D.
					var item = new T { SemiPreparativeMode = semiPreparativeMode, Time = part[0], Flow = part[1], A = part[2], B = part[3], C = part[4], D = part[5], Switch1 = (SwitchState)(int)part[6], Switch2 = (SwitchState)(int)part[7], Curve = (int)part[8], MarkOut = (MarkoutState)(int)part[9] };
					Add(item);
				}
			}
			foreach (var item in this)
			{
				item.PropertyChanged += ItemChanged;
			}
			// Attached only after loading so the Add calls above do not trigger ToParam.
			CollectionChanged += SelfCollectionChanged;
		}

		/// <summary>
		/// Any conversion error yields 0.0.
		/// </summary>
		private static double TryConvertToDouble(object source)
		{
			try
			{
				return Convert.ToDouble(source);
			}
			catch
			{
				return 0.0;
			}
		}

		/// <summary>
		/// Writes ten values per step in the same order the constructor reads them, as a new
		/// List&lt;double&gt;; with no steps the param gets an empty list.
		/// </summary>
		public void ToParam(Param param)
		{
			if (param == null)
			{
				return;
			}
			var newassigned = new System.Collections.Generic.List<double>();
			foreach (var item in Items)
			{
				newassigned.Add(item.Time);
				newassigned.Add(item.Flow);
				newassigned.Add(item.A);
				newassigned.Add(item.B);
				newassigned.Add(item.C);
				newassigned.Add(item.D);
				newassigned.Add((int)item.Switch1);
				newassigned.Add((int)item.Switch2);
				newassigned.Add(item.Curve);
				newassigned.Add((int)item.MarkOut);
			}
			param.Assigned = newassigned;
		}
	}
}
