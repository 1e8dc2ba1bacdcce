using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.MSD.ComponentsLib
{
	/// <summary>
	/// Представляет функции загрузки и сохранения библиотеки компонентов.
	/// </summary>
	public static class LibTextUtils
	{
		/// <summary>
		/// Загружает библиотеку компонентов.
		/// </summary>
		/// <param name="fileName">Полное имя файла библиотеки.</param>
		/// <returns>Загруженная библиотека компонентов.</returns>
		public static Library LoadFromTextFile(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
			{
				List<LibComponent> components = new List<LibComponent>();

				// Only the first line is treated as the header; the flag is cleared after it is
				// checked.
				bool comment = true;

				while (!reader.EndOfStream)
				{
					string line = reader.ReadLine();

					if (comment)
					{
						if (line.First() != '#') // Комментарии
						{
							throw new LibException("Неверная текстовая библиотека");
						}

						comment = false;
					}
					else
					{
						var comp = Parse(line);

						if (comp != null)
							components.Add(comp);
					}
				}

				return new Library() { Components = components.ToArray() };
			}
		}

		private static LibComponent Parse(string line)
		{
			try
			{
				var items = line.Split('\t');

				// Column 0 is never read. A line with fewer than 12 columns throws
				// IndexOutOfRangeException, which the catch turns into a skipped line.
				if (string.IsNullOrEmpty(items[1]))
				{
					return null;
				}

				LibComponent component = new LibComponent();

				component.Name = items[1]; // Name
				// ToUint keeps only the digits, so "50-00-0" becomes 50000; a result of 0 means
				// there was no usable number, and the row is dropped.
				component.CasNo = items[2].ToUint(); // CAS №
				if (component.CasNo == 0)
				{
					return null;
				}

				component.Group = items[3]; // Группа препарата
				// Columns 4 to 9 are read, and empty or unreadable cells are left out, so Ions can
				// hold fewer than six values.
				component.Ions = GetArrayFrom(items, 4, 6); // 6 ионов
				component.MW = items[10].ToDouble(); // M
				component.Source = items[11]; // Источник

				return component;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static double[] GetArrayFrom(string[] lines, int startIndex, int count)
		{
			List<double> result = new List<double>();

			for (int i = startIndex; i < startIndex + count; i++)
			{
				double value = lines[i].ToDouble();

				if (!double.IsNaN(value))
					result.Add(value);
			}

			return result.ToArray();
		}

		private static double ToDouble(this string value)
		{
			try
			{
				if (string.IsNullOrEmpty(value))
				{
					return double.NaN;
				}
				else
				{
					// The comma is replaced so that "12,5" parses as 12.5 under the invariant
					// culture.
					return double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
				return double.NaN;
			}
		}

		private static uint ToUint(this string value)
		{
			var numberValue = new StringBuilder();

			foreach (var ch in value)
			{
				if (char.IsDigit(ch))
				{
					numberValue.Append(ch);
				}
			}

			try
			{
				// An empty string, or digits beyond the range of uint, make Parse throw, and the
				// catch returns 0.
				string number = numberValue.ToString();

				// пустое - возвращается 0, иначе - преобразование
				return uint.Parse(number); 
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}
