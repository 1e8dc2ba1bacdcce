/*
 * Adds visibility rules that make named properties visible only while double injection is enabled,
 * and read-only otherwise. Properties are found by name through reflection, and a name missing on
 * an object adds no rule for it. The state callback casts _commonParameters to
 * AS3DCommonParameters.
 */
using System.Reflection;
using Welnovel.Periphery.AS2M;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3D
{
	public class AS3DMethodBase<T> : AS2MethodBase<T> where T : AS2Config
	{
		public void AddDoubleInjectionRules(string propertyName, params object[] objects)
		{
			foreach (object obj in objects)
			{
				AddDoubleInjectionRule(obj, propertyName);
			}
		}
		void AddDoubleInjectionRule(object obj, params string[] propertyNames)
		{
			foreach (string propertyName in propertyNames)
			{
				PropertyInfo propertyInfo = obj.GetType().GetProperty(propertyName);
				if (propertyInfo != null)
				{
					AddRule(new VisibilityRule(propertyInfo, obj, SetupDoubleInjectionDependencyInfoState,
						() => Config.IsInvalid, null));
				}
			}
		}
		/// <summary>
		/// Runs for every registered property, regardless of the object passed in, and reads the
		/// shared DoubleInjection flag.
		/// </summary>
		ParameterInfoStates SetupDoubleInjectionDependencyInfoState(object obj)
		{
		    return ((AS3DCommonParameters)_commonParameters).DoubleInjection?
               ParameterInfoStates.Visible : ParameterInfoStates.ReadOnly;
		}
	}
}
