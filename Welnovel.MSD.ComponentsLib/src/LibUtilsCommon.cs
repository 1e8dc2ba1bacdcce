using System;
using System.IO;

namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Представляет методы расширения библиотеки компонентов.
	/// </summary>
	public static class LibUtilsCommon
	{
		/// <summary>
		/// Создает <see cref="BinaryWriter"/> для указаного потока.
		/// </summary>
		/// <param name="stream">Поток, для которого следует создать <see cref="BinaryWriter"/>.</param>
		/// <returns>Инициализированный <see cref="BinaryWriter"/>.</returns>
		public static BinaryWriter GetWriter(this Stream stream)
		{
			// The returned writer only flushes on dispose and leaves the stream open.
			return new LibBinaryWriter(stream);
		}

		/// <summary>
		/// Создает <see cref="BinaryReader"/> для указаного потока.
		/// </summary>
		/// <param name="stream">Поток, для которого следует создать <see cref="BinaryReader"/>.</param>
		/// <returns>Инициализированный <see cref="BinaryReader"/>.</returns>
		public static BinaryReader GetReader(this Stream stream)
		{
			// Disposing the returned reader leaves the stream open.
			return new LibBinaryReader(stream);
		}

		/// <summary>
		/// Создает буферизированный <see cref="Stream"/> для указаного потока.
		/// </summary>
		/// <param name="stream">Поток, для которого следует создать буферизированный <see cref="Stream"/>.</param>
		/// <returns>Инициализированный буферизированный <see cref="Stream"/>.</returns>
		public static Stream GetBuffer(this Stream stream)
		{
			// This is a 65536-byte buffer between the binary writer or reader and the compression
			// stream.
			return new BufferedStream(stream, 65536);
		}

		/// <summary>
		/// Записывает метку формата в методику.
		/// </summary>
		/// <param name="binWriter">Объект-писатель, используемый для записи метки.</param>
		/// <param name="value">Записываемое значение.</param>
		public static void WriteMark(this BinaryWriter binWriter, int value)
		{
			binWriter.Write(value);
		}

		/// <summary>
		/// Проверяет метку формата методики.
		/// </summary>
		/// <param name="binReader">Объект-читатель, используемый для чтения метки методики.</param>
		/// <param name="value">Эталонное значение метки методики.</param>
		public static void CheckMark(this BinaryReader binReader, int value)
		{
			// The mark is a raw Int32, and any mismatch throws LibException.
			if (binReader.ReadInt32() != value)
			{
				throw new LibException("Некорректная метка методики");
			}
		}

		/// <summary>
		/// Записывает массив в методику.
		/// </summary>
		/// <typeparam name="T">Тип элементов массива.</typeparam>
		/// <param name="binWriter">Объект-писатель, используемый для записи массива.</param>
		/// <param name="values">Записываемый массив.</param>
		/// <param name="actionSave">Метод, используемый для записи элемента.</param>
		/// <returns><paramref name="values"/>, в случае <see langword="null"/> возвращается пустой массив.</returns>
		public static T[] WriteArray<T>(this BinaryWriter binWriter, T[] values, Action<T> actionSave)
		{
			// A null array is written as zero items, so it reads back as an empty array, not null.
			T[] array = values ?? new T[] { };
			WriteCount(binWriter, array.Length);

			foreach (var item in array) // Запись массива
			{
				actionSave(item);
			}

			return array;
		}

		/// <summary>
		/// Считывает массив из методики.
		/// </summary>
		/// <typeparam name="T">Тип элементов массива.</typeparam>
		/// <param name="binReader">Объект-читатель, используемый для считывания массива.</param>
		/// <param name="funcLoad">Метод, используемый для считывания элемента.</param>
		/// <returns>Считанный массив.</returns>
		public static T[] ReadArray<T>(this BinaryReader binReader, Func<T> funcLoad)
		{
			// The count is a UInt16, so there are at most 65535 items, read back in the order they
			// were written.
			var count = ReadCount(binReader);
			var values = new T[count];

			for (int i = 0; i < count; i++)
			{
				// Each call must consume exactly the bytes one element took on write, or every
				// later field is misread.
				values[i] = funcLoad();
			}

			return values;
		}

		/// <summary>
		/// Записывает строку в методику.
		/// </summary>
		/// <param name="binWriter">Объект-писатель, используемый для записи строки.</param>
		/// <param name="value">Записываемая строка.</param>
		public static void WriteString(this BinaryWriter binWriter, string value)
		{
			// BinaryWriter prefixes the string with its encoded byte length. Null is stored as ""
			// and reads back as empty.
			binWriter.Write(value ?? "");
		}

		/// <summary>
		/// Записывает значение перечисления в методику.
		/// </summary>
		/// <param name="binWriter">Объект-писатель, используемый для записи значения.</param>
		/// <param name="value">Записываемое значение.</param>
		public static void WriteEnum(this BinaryWriter binWriter, int value)
		{
			// Only one byte is stored, so values must stay within 0..255 to read back unchanged.
			binWriter.Write((byte)value);
		}

		/// <summary>
		/// Считывает значение перечисления из методики.
		/// </summary>
		/// <param name="binReader">Объект-читатель, используемый для считывания значения.</param>
		/// <returns>Считанное значение.</returns>
		public static byte ReadEnum(this BinaryReader binReader)
		{
			return binReader.ReadByte();
		}

		/// <summary>
		/// Записывает <see cref="double"/> в методику.
		/// </summary>
		/// <param name="binWriter">Объект-писатель, используемый для записи значения.</param>
		/// <param name="value">Записываемое значение, в случае <see langword="null"/> будет записано <see cref="double.NaN"/>.</param>
		public static void WriteDoubleQ(this BinaryWriter binWriter, double? value)
		{
			// Null and NaN share one encoding, so a stored NaN reads back as null.
			binWriter.Write(value.HasValue ? value.Value : Double.NaN);
		}

		/// <summary>
		/// Считывает <see cref="double"/> из методики.
		/// </summary>
		/// <param name="binReader">Объект-читатель, используемый для считывания значения.</param>
		/// <returns>Считанное значение.</returns>
		public static double? ReadDoubleQ(this BinaryReader binReader)
		{
			double value = binReader.ReadDouble();
			return Double.IsNaN(value) ? null : (double?)value;
		}

		/// <summary>
		/// Записывает количество элементов массива.
		/// </summary>
		/// <param name="binWriter">Объект-писатель, используемый для записи.</param>
		/// <param name="value">Записываемое количество.</param>
		public static void WriteCount(this BinaryWriter binWriter, int value)
		{
			// The checked cast throws OverflowException for a negative count or one above 65535,
			// before anything is written.
			binWriter.Write(checked((ushort)value));
		}

		/// <summary>
		/// Считывает количество элементов массива.
		/// </summary>
		/// <param name="binReader">Объект-читатель, используемый для считывания количества.</param>
		/// <returns>Количство элементов массива.</returns>
		public static ushort ReadCount(this BinaryReader binReader)
		{
			return binReader.ReadUInt16();
		}
	}
}
