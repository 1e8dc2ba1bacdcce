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
				int intervalStart = values[0] > 0 ? 0 : -1;
				int intervalEnd = -1;
				for (int i = 1; i < values.Count; i++)
				{
					var dif = values[i] - values[i - 1];
					if (dif > double.Epsilon)// Данные пошли на возрастание
					{
						// A new rise after a fall closes the previous peak.
						if (intervalStart != -1 && intervalStart < intervalEnd)
						{
							yield return new CentroidInterval(intervalStart, intervalEnd);
							intervalStart = intervalEnd = -1;
						}
						// Если нет граничного, определяем его как подписанный только что
						// (минимум протяжённости 2)
						if (intervalStart == -1)
							intervalStart = i - 1;
					}
					else // Данные пошли на убыль
					if (dif < -double.Epsilon)
					{
						intervalEnd = i;
					}
				}
				
				int end = values.Count - 1;
				// A final value above zero extends the last open peak to the end of the list.
				if (values[end] > 0)
				{
					intervalEnd = end;
				}

				if (intervalStart != -1 && intervalStart < intervalEnd)
				{
					yield return new CentroidInterval(intervalStart, intervalEnd);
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
