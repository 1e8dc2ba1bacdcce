using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Представляет функции загрузки и сохранения библиотеки компонентов.
	/// </summary>
	public static class LibUtils
	{
		/// <summary>
		/// An int is written little-endian, so the file starts with the bytes 'R', 'I', 'B', '1'.
		/// </summary>
		private const int Header = (((int)'R') << 0) | (((int)'I') << 8) | (((int)'B') << 16) | (((int)'1') << 24);

		/// <summary>
		/// The version is stored as one byte, and files with a higher version are rejected on load.
		/// </summary>
		private const int Version = 1;

		/// <summary>
		/// Загружает библиотеку компонентов.
		/// </summary>
		/// <param name="fileName">Полное имя файла библиотеки.</param>
		/// <returns>Загруженная библиотека компонентов.</returns>
		public static Library LoadFromFile(string fileName)
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				return LoadFromStream(fileStream);
			}
		}

		/// <summary>
		/// Сохраняет библиотеку компонентов.
		/// </summary>
		/// <param name="lib">Библиотека компонентов, подлежащая сохранению.</param>
		/// <param name="fileName">Полное имя файла для сохранения библиотеки компонентов.</param>
		public static void SaveToFile(Library lib, string fileName)
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
				SaveToStream(lib, fileStream);
			}
		}

		/// <summary>
		/// Сохраняет библиотеку компонентов в указанном потоке.
		/// </summary>
		/// <param name="lib">Библиотека компонентов, подлежащая сохранению.</param>
		/// <param name="stream">Поток для сохранения библиотеки.</param>
		public static void SaveToStream(Library lib, Stream stream)
		{
			// запись заголовка
			WriteHeader(stream);

			// сохранение данных
			using (Stream writeStream = new LibZip(stream, CompressionMode.Compress).GetBuffer())
			using (BinaryWriter writer = new BinaryWriter(writeStream, Encoding.UTF8))
			{
				// Disposing the writer flushes the buffer and closes LibZip, which ends the gzip
				// data and also closes the passed stream.
				writer.WriteArray(lib.Components, a => WriteComponent(a, writer));
			}
		}

		private static void WriteComponent(LibComponent component, BinaryWriter writer)
		{
			// Field order must match ReadComponent exactly. Source comes before MW here, unlike in
			// the text columns.
			writer.WriteString(component.Name);
			writer.Write(component.CasNo);
			writer.WriteString(component.Group);
			writer.WriteString(component.Source);
			writer.Write(component.MW);
			writer.WriteArray(component.Ions, writer.Write);
		}

		private static LibComponent ReadComponent(BinaryReader reader)
		{
			return new LibComponent()
			{
				Name = reader.ReadString(),
				CasNo = reader.ReadUInt32(),
				Group = reader.ReadString(),
				Source = reader.ReadString(),
				MW = reader.ReadDouble(),

				Ions = reader.ReadArray(reader.ReadDouble),
			};
		}

		/// <summary>
		/// Записывает заголовок в библиотеку.
		/// </summary>
		/// <param name="stream">Поток для записи заголовка.</param>
		private static void WriteHeader(Stream stream)
		{
			// The header goes out uncompressed. This writer leaves the stream open, so the
			// compressed body follows directly.
			using (BinaryWriter binWriter = stream.GetWriter())
			{
				binWriter.WriteMark(Header);
				binWriter.WriteEnum(Version);
			}
		}

		/// <summary>
		/// Проверяет корректность заголовка и версию библиотеки.
		/// </summary>
		/// <param name="stream">Поток для проверки.</param>
		/// <returns><see langword="true"/>, если версия поддерживается системой, иначе <see langword="false"/>.</returns>
		private static bool ReadHeader(Stream stream)
		{
			using (BinaryReader binReader = stream.GetReader())
			{
				// Exactly five bytes are read, so decompression starts right after them. A wrong
				// mark throws LibException.
				binReader.CheckMark(Header);
				// Any version up to the current one is accepted.
				return binReader.ReadEnum() <= Version;
			}
		}

		/// <summary>
		/// Загружает библиотеку компонентов из указанного потока.
		/// </summary>
		/// <param name="stream">Поток, содержащий библиотеку.</param>
		/// <returns>Загруженная библиотека компонентов.</returns>
		public static Library LoadFromStream(Stream stream)
		{
			bool supportedVersion = ReadHeader(stream); // читаем и проверяем соответствие заголовка и версии

			// проверяем соответствие версии. не соответствуют - значит ошибка
			if (supportedVersion)
			{
				using (Stream readStream = new LibZip(stream, CompressionMode.Decompress).GetBuffer())
				using (BinaryReader reader = readStream.GetReader())
				{
					var library = new Library();

					library.Components = reader.ReadArray(() => ReadComponent(reader));

					return library;
				}
			}
			else
			{
				throw new LibException("Версия не поддерживается");
			}
		}
	}
}
