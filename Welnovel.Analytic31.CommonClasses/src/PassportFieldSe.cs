/*
 * Flat snapshot of a passport field, which InfoFields and PassportFields serialize to Base64 for
 * storage.
 */
namespace Welnovel.Analytic31.CommonClasses
{
	public class PassportFieldSE
	{
		public string Path { get; set; }
		public string Name { get; set; }
		public bool IsVisible { get; set; }
		public object DefaultValue { get; set; }
		public int Order { get; set; }
		public PassportValueType ValueType { get; set; }
	}
}
