using System.Collections.Generic;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Интерфейс объекта с идентификатором
	/// </summary>
	public interface IIdObject
	{
		/// <summary>
		/// Id
		/// </summary>
		string Id { get; }
	}

	/// <summary>
	/// Объект с иерархией.
	/// </summary>
// ReSharper disable once InconsistentNaming
	public interface IIdTreeObject<T> : IIdObject
	{
		/// <summary>
		/// Root
		/// </summary>
		IIdTreeObject<T> Root { get; set; }

		/// <summary>
		/// NextItems
		/// </summary>
		List<T> NextItems { get; }
	}
}
