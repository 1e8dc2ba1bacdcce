/*
 * Base for format-specific parts, named "specific" in the element tree. It holds one spare string
 * and ten spare nullable doubles (extra_double_0 to extra_double_9) for format data. Its id is
 * read-only and computed by the subclass through GetId on each read.
 */
namespace Welnovel.Converter.CommonTypes
{
	public abstract class SpecificBase : NativeElementBase 
	{
		protected abstract string GetId();

		protected override string ClassName { get { return "specific"; } }

		[WritableAs("id")]
		public string Id { get { return GetId(); } }

		[Writable("extra_string", "string")]
		public string ExtraString { get; set; }

		[Writable("extra_double_0", "r8")]
		public double? Extradouble0 { get; set; }

		[Writable("extra_double_1", "r8")]
		public double? Extradouble1 { get; set; }

		[Writable("extra_double_2", "r8")]
		public double? Extradouble2 { get; set; }

		[Writable("extra_double_3", "r8")]
		public double? Extradouble3 { get; set; }

		[Writable("extra_double_4", "r8")]
		public double? Extradouble4 { get; set; }

		[Writable("extra_double_5", "r8")]
		public double? Extradouble5 { get; set; }

		[Writable("extra_double_6", "r8")]
		public double? Extradouble6 { get; set; }

		[Writable("extra_double_7", "r8")]
		public double? Extradouble7 { get; set; }

		[Writable("extra_double_8", "r8")]
		public double? Extradouble8 { get; set; }

		[Writable("extra_double_9", "r8")]
		public double? Extradouble9 { get; set; }
	}
}
