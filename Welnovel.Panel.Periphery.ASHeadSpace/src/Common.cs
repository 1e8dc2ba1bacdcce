/*
 * Extension helpers for collections, strings and vial timing, plus process-wide state: the current
 * vial for each channel start and a device status byte that starts at 0xff. The timing helpers
 * walk a model's vials in order to place one vial on the run's timeline.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace {
	public static class Common {
		static Common() {
			CurrentVial = new Dictionary<int, ASVial>();
			DeviceStatus = 0xff;
		}

		#region Misc

		/// <summary>
		/// Returns the item after the first one that is reference-equal to element, or default when
		/// the collection is null or element is absent or last. For a value-type T, boxing means no
		/// item ever matches.
		/// </summary>
		public static T GetNextElement<T>(this IEnumerable<T> collection, T element) {
			if (collection.IsNull())
				return default(T);

			var bb = false;
			foreach (var t in collection) {
				if (bb)
					return t;
				if (ReferenceEquals(t, element))
					bb = true;
			}
			return default(T);
		}

		#region CurrentVial

		private static Dictionary<int, ASVial> CurrentVial { get; set; }

		public static void SetCurrentVial(int channelStart, ASVial vial) {
			// Any earlier vial for the same channel start is replaced, so each key holds one vial.
			if (CurrentVial.ContainsKey(channelStart))
				CurrentVial[channelStart] = vial;
			else
				CurrentVial.Add(channelStart, vial);
		}

		public static byte DeviceStatus { get; set; }

		public static ASVial GetCurrentVial(int channelStart) {
			if (!CurrentVial.ContainsKey(channelStart))
				return null;
			return CurrentVial[channelStart];
		}

		#endregion CurrentVial

		public static int GetFirstPosition<T>(this IEnumerable<T> collection, T element)
			where T : IComparable {
			if (collection.IsNull())
				return 0;
			var i = 0;
			foreach (var t in collection) {
				i++;
				// A null item matches only a null element; returns the 1-based position, 0 means not found.
				if (t.IsNull() ? element.IsNull() : t.Equals(element))
					return i;
			}
			return 0;
		}

		public static bool IsNull(this object value) {
			return value == null;
		}

		/// <summary>
		/// Searches on after the inserted text, so text that a replacement brings in is not replaced
		/// again and the loop ends.
		/// </summary>
		public static string ReplaceEx(this string source, string search, string replace) {
			var result = source;
			var n = result.IndexOf(search, 0, StringComparison.Ordinal);
			while (n > -1) {
				result = result.Substring(0, n) + replace + result.Substring(n + search.Length);
				// An empty search steps one extra place so it cannot match at the same spot
				// forever. For example, "ab" with search "" and replace "-" gives "-a-b", and the
				// loop stops at the end without inserting there.
				var next = n + (replace ?? String.Empty).Length + (search.Length == 0 ? 1 : 0);
				n = next < result.Length ? result.IndexOf(search, next, StringComparison.Ordinal) : -1;
			}
			return result;
		}

		public static int GetEndTime(this ASVial vial, ASModel model) {
			if (vial.IsNull())
				return 0;

			var sumTime = -1;
			// The first vial ends at its SumTime. Each later vial ends at the previous end plus
			// its own AnalyseTime, but never before its own SumTime. With SumTime 10 then 8 and a
			// second AnalyseTime of 5, the ends are 10 and 15, and GetStartTime gives the second
			// vial 15 − 8 = 7.
			foreach (var tempvial in model.Vials) {
				if (sumTime < 0)
					sumTime = tempvial.SumTime;
				else {
					sumTime += tempvial.AnalyseTime;
					if (sumTime < tempvial.SumTime)
						sumTime = tempvial.SumTime;
				}
				if (tempvial == vial)
					return sumTime;
			}
			// A vial not found in model.Vials gives 0.
			return 0;
		}

		public static int GetStartTime(this ASVial vial, ASModel model) {
			if (vial.IsNull())
				return 0;
			return vial.GetEndTime(model) - vial.SumTime;
		}

		public static int GetEndTime(this ASModel model) {
			return model.EndTime;
		}

		#endregion Misc
	}
}
