using System;

namespace Welnovel.Analytic31.CommonClasses
{
	/// <summary>
	/// Данные о периферии
	/// </summary>
	public class PeripheryData : BasePropertyChanged
	{
		/// <summary>
		/// Created lazily with no locking, so concurrent first access may build two instances.
		/// </summary>
		private static PeripheryData _empty;
		/// <summary>
		/// Пустое значение
		/// </summary>
		public static PeripheryData Empty { get { return _empty ?? (_empty = new PeripheryData("ПУСТО", "")); } }

		public PeripheryData(string name, string icon)
		{
			Name = name;
			Icon = icon;
		}

		/// <summary>
		/// Имя периферии - МСД, ГИД и т. п.
		/// </summary>
		public string Name { get; private set; }

		private string _part;
		/// <summary>
		/// Этап
		/// </summary>
		public string Part
		{
			get { return _part; }
			set
			{
				_part = value;
				OnPropertyChanged("Part");
			}
		}

		private string _analysisNum;
		/// <summary>
		/// Номер анализа
		/// </summary>
		public string AnalysisNum
		{
			get { return _analysisNum; }
			set
			{
				_analysisNum = value;
				OnPropertyChanged("AnalysisNum");
			}
		}

		private string _countAnalysis;
		/// <summary>
		/// Количество анализов
		/// </summary>
		public string CountAnalysis
		{
			get { return _countAnalysis; }
			set
			{
				_countAnalysis = value;
				OnPropertyChanged("CountAnalysis");
			}
		}

		/// <summary>
		/// Оповещения об изменения прогресса
		/// </summary>
		public void RefreshProgress()
		{
			// Progress is computed from Part, AnalysisNum and CountAnalysis, and their setters do
			// not raise its change, so callers must call this.
			OnPropertyChanged("Progress");
		}

		/// <summary>
		/// Текущий прогресс обработки
		/// </summary>
		public string Progress
		{
			get
			{
				// Example: Part "Heating", AnalysisNum "2", CountAnalysis "5" gives "Heating,
				// <Анализ> 2 <из> 5"; empty parts are skipped.
				var result = Part ?? string.Empty;
				string analysisNum = AnalysisNum;
				if(!string.IsNullOrEmpty(analysisNum)) result += string.Format(", {0} {1}", Properties.Resources.PeripheryData_Progress_Анализ, analysisNum);
				string countAnalysis = CountAnalysis;
				if(!string.IsNullOrEmpty(countAnalysis)) result += string.Format(" {0} {1}", Properties.Resources.PeripheryData_Progress_из, countAnalysis);
				return result;
			}
		}

		/// <summary>
		/// Устанавливает состояние планировщика
		/// </summary>
		/// <param name="state">Строковое представление состояния</param>
		public void SetPlannerState(string state)
		{
			if (string.IsNullOrEmpty(state)) return;
			// State format is "part/number/count"; pieces after the third are ignored, and missing
			// ones leave the old values unchanged.
			var sp = state.Split('/');
			int i = 0;
			foreach (var word in sp)
			{
				switch (i++)
				{
					case 0:
						Part = word; break;
					case 1:
						AnalysisNum = word; break;
					case 2:
						CountAnalysis = word; break;
				}
			}
		}

		/// <summary>
		/// Иконка улучшенная для периферии, возможно указание более точное для конкретной системы
		/// </summary>
		public string Icon { get; private set; }

		/// <summary>
		/// Сравнение двух объектов
		/// </summary>
		/// <param name="val1">1-й элемент</param>
		/// <param name="val2">2-й элемент</param>
		/// <returns>Признак равенства true - равно</returns>
		public static bool IsSame(PeripheryData val1, PeripheryData val2)
		{
			// Reference check first, so two nulls count as equal.
			if (val1 == val2) return true;

			if ((val1 == null) || (val2 == null)) return false;
			// Only Name and Icon count; the progress fields are not compared.
			return (val1.Name == val2.Name) && (val1.Icon == val2.Icon);
		}
	}
}
