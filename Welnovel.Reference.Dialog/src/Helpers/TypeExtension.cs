/*
 * Walks a type's base chain and returns the first generic type, starting with the type itself, or
 * null if there is none.
 */
using System;

namespace Welnovel.Reference.Dialog.Helpers
{
	internal static class TypeExtension
	{
		public static Type GetGenericBase(this Type type)
		{
			if (type.IsGenericType)
			{
				return type;
			}
			var baseType = type.BaseType;
			if (baseType == null)
			{
				return null;
			}
			if (baseType.IsGenericType)
			{
				return baseType;
			}
			return GetGenericBase(baseType);
		}
	}
}
