using System.IO;
using System.IO.Compression;

namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Представляет класс, реализующий запись GZip-библиотек компонентов с учетом пароля.
	/// </summary>
	public class LibZip : GZipStream
	{
		/// <summary>
		/// Пароль для библиотек компонентов.
		/// </summary>
		public static readonly byte[] Password = new byte[] 
		{
			0x50, 0x4C, 0x41, 0x43, 0x45, 0x48, 0x4F, 0x4C, 0x44, 0x45, 0x52,
		};

		/// <summary>
		/// This counts every byte passed through in either direction. Writer and reader both start
		/// at 0, so bytes must be read in the order written.
		/// </summary>
		private int passpos = 0;

		/// <summary>
		/// Инициализирует новый экземпляр класса.
		/// </summary>
		/// <param name="stream">Исходный поток.</param>
		/// <param name="compressionMode">Режим работы сжатия.</param>
		public LibZip(Stream stream, CompressionMode compressionMode)
			: base(stream, compressionMode) { }

		/// <summary>
		/// Записывает блок данных в поток сжатия.
		/// </summary>
		/// <param name="array">Массив, в котором содержится сжатый блок данных.</param>
		/// <param name="offset">Смещение в массиве.</param>
		/// <param name="count">Количество извлекаемых байтов.</param>
		public override void Write(byte[] array, int offset, int count)
		{
			int limit = offset + count;
			// XOR goes into a copy so the caller's array is not altered. Masking happens before
			// compression.
			byte[] buffer = new byte[count];
			for (int i = offset; i < limit; i++)
			{
				buffer[i - offset] = (byte)(array[i] ^ this.GetByte());
			}

			base.Write(buffer, 0, count);
		}

		/// <summary>
		/// Возвращает очередной шифрующий байт.
		/// </summary>
		/// <returns>Шифрующий байт.</returns>
		private byte GetByte()
		{
			// The post-increment runs first, so byte n (from 0) uses Password[n % length] ^ (n +
			// 1). The first byte uses Password[0] ^ 1 and the second Password[1] ^ 2.
			return (byte)(Password[passpos++ % Password.Length] ^ passpos);
		}

		/// <summary>
		/// Записывает байт в поток сжатия.
		/// </summary>
		/// <param name="value">Записываемый байт.</param>
		public override void WriteByte(byte value)
		{
			value ^= GetByte();

			base.WriteByte(value);
		}

		/// <summary>
		/// Извлекает из потока сжатого блока определенное количество байтов, их записывает в кодируемый массив.
		/// </summary>
		/// <param name="array">Массив кодируемых данных, в котором записываются байты потока сжатых данных.</param>
		/// <param name="offset">Смещение в массиве, в котором записываются декомпрессированные байты.</param>
		/// <param name="count">Количество извлекаемых байтов.</param>
		/// <returns>Количество считанных байтов.</returns>
		public override int Read(byte[] array, int offset, int count)
		{
			// Only the bytes actually returned are unmasked, which keeps the counter in step with
			// the data.
			int result = base.Read(array, offset, count);

			int limit = offset + result;
			for (int i = offset; i < limit; i++)
			{
				array[i] ^= this.GetByte();
			}

			return result;
		}

		/// <summary>
		/// Извлекает байт из потока сжатого блока.
		/// </summary>
		/// <returns>Считанный байт или -1 в конце потока.</returns>
		public override int ReadByte()
		{
			int value = base.ReadByte();

			// End of stream does not advance the counter.
			if (value != -1)
				value ^= this.GetByte();

			return value;
		}
	}
}
