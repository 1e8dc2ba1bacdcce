/*
 * Predicate over a current element string and a candidate string.
 */
namespace Welnovel.Reference.Dialog
{
	public delegate bool FilterPredicate(string currentElement, string candidate);
}
