using System.Collections.Generic;

namespace Welnovel.A4MSD.Data.MassCalculation
{
	///<summary>
	/// Диапазоны нашлись
	/// </summary>
	public struct CentroidInterval
	{
		/// <summary>
		/// Разделение данных на пики
		/// !!!Занулённые массы должны быть отделены друг от друга минимум одним ненулевым значением и граничить они ТОЛЬКО с ненулевыми.!!!
		/// </summary>
		public static IEnumerable<CentroidInterval> Split(IList<double> values)
		{
			if (values.Count > 1)
			{
				// -1 means no interval start is open yet.
				int num = values[0] > 0 ? 0 : -1;
				int m2 = -1;
				for (int i = 1; i < values.Count; i++)
				{
					var dif = values[i] - values[i - 1];
					if (dif > double.Epsilon)// Данные пошли на возрастание
					{
						// A new rise after a fall closes the previous peak.
						if (num != -1 && num < m2)
						{
							yield return new CentroidInterval(num, m2);
							num = m2 = -1;
						}
						// Если нет граничного, определяем его как подписанный только что
						// (минимум протяжённости 2)
						if (num == -1)
							num = i - 1;
					}
					else // Данные пошли на убыль
					if (dif < -double.Epsilon)
					{
						m2 = i;
					}
				}
				
				int end = values.Count - 1;
				// A final value above zero extends the last open peak to the end of the list.
				if (values[end] > 0)
				{
					m2 = end;
				}

				if (num != -1 && num < m2)
				{
					yield return new CentroidInterval(num, m2);
				}
			}
		}

		public readonly int Index1;
		public readonly int Index2;

		private CentroidInterval(int index1, int index2)
		{
			Index1 = index1;
			Index2 = index2;
		}
	}
}
