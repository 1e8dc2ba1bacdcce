/*
 * Carries the path and display name for a new dynamic passport field.
 */
namespace Welnovel.Analytic31.CommonClasses
{
	public class AddUserFieldParam
	{
		public string Path { get; set; }
		public string Name { get; set; }
	}
}
