/*
 * Attributes that mark serializable properties. Writable gives a field name and type tag.
 * WritableDoubleArray keeps the same data in a separate type so array properties can be told
 * apart. WritableAs names an id-like attribute. WritableClass marks a property holding a nested
 * element.
 */
using System;

namespace Welnovel.Converter.CommonTypes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class Writable:Attribute
	{
		public Writable(string propName, string type)
		{
			Name = propName;
			DataType = type;
		}

		public string DataType { get; set; }

		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class WritableDoubleArray : Writable
	{
		public WritableDoubleArray(string propName, string type):base(propName, type)
		{}
	}

	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class WritableAsAttribute : Attribute
	{
		public WritableAsAttribute(string attributeName)
		{
			AttributeName = attributeName;
		}

		public string AttributeName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class WritableClass : Attribute
	{
	}
}
