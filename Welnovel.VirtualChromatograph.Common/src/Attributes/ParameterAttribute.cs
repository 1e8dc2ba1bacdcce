/*
 * Defines property attributes that mark a device parameter's role. The subclasses add nothing
 * beyond their type, and each one carries the base Alias string.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Attributes
{
	/// <summary>
	/// Derived attributes inherit this property-only restriction.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ParameterAttribute : Attribute
	{
		public string Alias { get; set; }
	}

	public class MeasuredParameterAttribute : ParameterAttribute
	{
	}

	public class ConfigParameterAttribute : ParameterAttribute
	{
	}

	public class ModeParameterAttribute : ParameterAttribute
	{
	}

	public class TargetParameterAttribute : ParameterAttribute
	{
	}

	public class WarningParameterAttribute : ParameterAttribute
	{
	}

	public class InfoParameterAttribute : ParameterAttribute
	{
	}

	public class IgnoreParameterAttribute : ParameterAttribute
	{
	}
}
