using System.IO;
using System.Text;

namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Класс-обертка для записи данных в библиотеки компонентов.
	/// </summary>
	public class LibBinaryWriter : BinaryWriter
	{
		/// <summary>
		/// Инициализирует экземпляр класса <see cref="LibBinaryWriter"/>.
		/// </summary>
		/// <param name="stream">Поток для записи данных библиотеки компонентов.</param>
		public LibBinaryWriter(Stream stream)
			: base(stream, Encoding.UTF8)
		{ }

		/// <summary>
		/// Сбрасывает буфер подлежащего потока, не закрывая его.
		/// </summary>
		/// <param name="disposing">Значение <see langword="true"/> позволяет сбросить буфер потока,
		/// подлежащего объекту <see cref="LibBinaryWriter"/>.</param>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				return;

			// Base Dispose is never called, so the stream stays open for the compressed body
			// written after the header. Only buffered bytes are pushed out.
			OutStream.Flush();
		}
	}
}
