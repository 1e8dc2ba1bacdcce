/*
 * Enumerations and a method attribute that carry code-analysis annotations; they store values only
 * and contain no runtime logic.
 */
namespace Welnovel.Analytic31.Combine.Annotations
{
	#region using

	using System;

	#endregion

	public enum AssertionConditionType
	{
		IS_TRUE = 0,
		IS_FALSE = 1,
		IS_NULL = 2,
		IS_NOT_NULL = 3
	}

	/// <summary>
	/// UpdatedContent is 6 (2 | 4), so it also sets the ModifyExistingContent bit.
	/// </summary>
	[Flags]
	public enum CollectionAccessType
	{
		None = 0,
		Read = 1,
		ModifyExistingContent = 2,
		UpdatedContent = ModifyExistingContent | 4
	}

	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default is 7, combining Access, Assign and InstantiatedWithFixedConstructorSignature; C#
		/// allows an enum member to refer to members declared after it.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8
	}

	[Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = Itself,
		Itself = 1,
		Members = 2,
		WithInheritors = 4,
		/// <summary>
		/// WithMembers is 3, Itself plus Members, and Default equals Itself (1).
		/// </summary>
		WithMembers = Itself | Members
	}

	/// <summary>
	/// Помечает метод, вызывающий событие PropertyChanged (для анализаторов кода).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
	{
		/// <summary>
		/// The parameterless form leaves ParameterName null.
		/// </summary>
		public NotifyPropertyChangedInvocatorAttribute()
		{
		}

		public NotifyPropertyChangedInvocatorAttribute(string parameterName)
		{
			ParameterName = parameterName;
		}

		public string ParameterName { get; private set; }
	}
}
