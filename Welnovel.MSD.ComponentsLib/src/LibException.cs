using System;

namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Представляет исключение, возникшее при работе с файлами библиотек компонентов.
	/// </summary>
	public class LibException : Exception
	{
		/// <summary>
		/// Создает новый экземпляр класса.
		/// </summary>
		/// <param name="text">Сообщение об ошибке.</param>
		public LibException(string text)
			: base(text) { }
	}
}
