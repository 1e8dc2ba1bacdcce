/*
 * A base for elements that convert to and from an outside representation by walking a tree of
 * element properties. ToNative and FromNative first handle the element itself through SelfToNative
 * or SelfFromNative. They then recurse into every public property whose value is a
 * NativeElementBase, passing this element's result down as parentResult. Each direction raises its
 * event once the children are done. Loading runs under a per-instance lock and keeps its result in
 * SelfLoadingResult.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Welnovel.Converter.CommonTypes
{
	public abstract class NativeElementBase : ElementBase 
	{
		private readonly object _syncObj = new object();

		#region Properties

		/// <summary>
		/// Result of the last SelfFromNative call; child elements receive it as their parentResult.
		/// </summary>
		protected object SelfLoadingResult { get; set; }
		protected object Source { get; set; }

		#endregion

		/// <summary>
		/// Each ObjTo helper returns the default only for DBNull and hands any other value, null
		/// included, to Convert.
		/// </summary>
		protected string ObjToStringDef (object value, string defaultstring)
		{
			return value is DBNull ? defaultstring : Convert.ToString(value) ?? defaultstring;
		}
		protected int ObjToIntDef (object value, int defaultInt)
		{
			return value is DBNull ? defaultInt : Convert.ToInt32(value);
		}
		protected double? ObjToDoubleDef (object value, double? defaultDouble)
		{
			return value is DBNull ? defaultDouble : Convert.ToDouble(value);
		}
		protected DateTime ObjToDateTime (object value, DateTime defaultTime = default(DateTime))
		{
			return value is DBNull ? defaultTime : Convert.ToDateTime(value);
		}
		protected bool ObjToBoolDef (object value, bool defaultBool)
		{
			return value is DBNull ? defaultBool : Convert.ToBoolean(value);
		}

		/// <summary>
		/// Saving is unsupported unless a subclass overrides this, so ToNative throws on such
		/// elements.
		/// </summary>
		protected virtual object SelfToNative(object target, object parentResult) { throw new NotSupportedException(); }
		protected abstract object SelfFromNative(object source, object parentResult);


		public virtual object ToNative(object target = null, object parentResult = null)
		{
			var savingResult = SelfToNative(target, parentResult);
			// Reading each property runs its getter, so lazy properties such as Specific or CData
			// sections are created during the walk. "Parent" is skipped because PeakBase points
			// Specific.Parent back at its owner, and following it would loop back up the tree.
			foreach (var nativeElement in GetType().GetProperties().
				Where(property => property.Name != "Parent").
				Select(property => property.GetValue(this, null)).
				OfType<NativeElementBase>().
				Where(nativeElement => nativeElement != null))
			{
				nativeElement.ToNative(target, savingResult);
			}
			InvokeToNativeSaved(target, savingResult);
			return savingResult;
		}

		public virtual object FromNative(object source, object parentResult = null)
		{
			// The lock is per instance, so two loads into the same element cannot interleave their
			// writes to SelfLoadingResult.
			lock (_syncObj)
			{
				SelfLoadingResult = SelfFromNative(source, parentResult);
				foreach (var property in GetType().GetProperties())
				{
					if (property.Name == "Parent")
						continue;

					var nativeElement = property.GetValue(this, null) as NativeElementBase;
					if (nativeElement != null)
						nativeElement.FromNative(source, SelfLoadingResult);
				}

				InvokeFromNativeLoaded(SelfLoadingResult);
				return SelfLoadingResult;
			}
		}

		public event FromNativeLoadedEventHandler FromNativeLoaded;
		protected void InvokeFromNativeLoaded(object loadingResult)
		{
			if (FromNativeLoaded != null)
				FromNativeLoaded(loadingResult);
		}

		public event ToNativeSavedDelegate ToNativeSaved;
		protected void InvokeToNativeSaved(object target, object savingResult)
		{
			if (ToNativeSaved != null)
				ToNativeSaved(target, savingResult);
		}
	}
}
