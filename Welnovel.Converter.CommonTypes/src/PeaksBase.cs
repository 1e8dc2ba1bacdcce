/*
 * Collection element named "peaks" in the element tree.
 */
namespace Welnovel.Converter.CommonTypes {
	public abstract class PeaksBase : CollectionElementBase
	{
		protected override string ClassName { get { return "peaks"; } }
	}
}
