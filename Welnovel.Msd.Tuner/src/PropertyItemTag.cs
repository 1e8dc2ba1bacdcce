/*
 * Attaches per-property metadata (a feature set, an optional visibility predicate and a transient
 * measured-update flag) to a PropertyItem's Tag, and offers extensions that read it, mostly
 * falling back to defaults when the tag is missing or of another type.
 */
using System;
using Welnovel.Msd.Tuner.PropertyGrid;

namespace Welnovel.Msd.Tuner {
	internal class PropertyItemTag {

		/// <summary>
		/// Если true, то setter TargetValue не будет ничего выполнять, а getter - возвращать значение сразу после установки
		/// </summary>
		public bool IsTargetValueChangingAsMeasured { get; set; }
		public Features Features { get; private set; }
		
		readonly Func<bool> _isVisible;
		/// <summary>
		/// No predicate means visible; a predicate is evaluated anew on each read.
		/// </summary>
		public bool IsVisible {get {return _isVisible==null || _isVisible();}}
		
		public PropertyItemTag(Features features, Func<bool> isVisible = null) {
			Features = features;
			_isVisible = isVisible;
		}

		public PropertyItemTag(Func<bool> isVisible = null) : this(default(Features),isVisible) {}
	}
	
	internal static class PropertyItemTagExtension {
		static PropertyItemTag Tag(this PropertyItem item) {
			var tag=item.Tag as PropertyItemTag;
			// Unlike the readers below, which fall back to defaults, setting the measured flag
			// requires a real tag.
			if(tag==null)throw new InvalidOperationException("Tag is not set properly");
			return tag;
		}
		
		public static bool IsTargetValueChangedAsMeasured(this PropertyItem item) {
			var tag=item.Tag as PropertyItemTag;
			return tag!=null && tag.IsTargetValueChangingAsMeasured;
		}
		
		public static void SetTargetValueAsMeasured<T>(this PropertyItem<T> item,T value) {
			var tag=item.Tag();
			// The flag is set only for the duration of the assignment, and finally clears it even
			// if the setter throws.
			try {
				tag.IsTargetValueChangingAsMeasured=true;
				item.TargetValue=value;
			} finally {
				tag.IsTargetValueChangingAsMeasured=false;
			}
		}

		public static Features Features(this PropertyItem item) {
			var tag=item.Tag as PropertyItemTag;
			// Untagged items get default features and, below, count as visible.
			if(tag==null) return default(Features);
			return tag.Features;
		}
		
		public static bool IsVisible(this PropertyItem item) {
			var tag=item.Tag as PropertyItemTag;
			return tag==null || tag.IsVisible;
		}
	}
}
