using System.IO;
using System.Text;

namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Класс-обертка для чтения данных из библиотек компонентов.
	/// </summary>
	public class LibBinaryReader : BinaryReader
	{
		/// <summary>
		/// Инициализирует экземпляр класса <see cref="LibBinaryReader"/>.
		/// </summary>
		/// <param name="stream">Поток чтения данных библиотеки компонентов.</param>
		public LibBinaryReader(Stream stream)
			: base(stream, Encoding.UTF8)
		{ }

		/// <summary>
		/// Освобождает ресурсы текущего <see cref="LibBinaryReader"/>, не закрывая подлежащий ему поток.
		/// </summary>
		/// <param name="disposing">Не используется.</param>
		protected override void Dispose(bool disposing)
		{
			// Passing false skips closing the stream, so the header reader can be disposed while
			// decompression goes on reading the same stream.
			base.Dispose(false);
		}
	}
}
