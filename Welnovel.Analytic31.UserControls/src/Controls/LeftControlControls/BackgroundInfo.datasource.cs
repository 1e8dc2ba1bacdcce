using Welnovel.Analytic31.CommonClasses;
using System;

namespace Welnovel.Analytic31.UserControls.Controls.LeftControlControls
{
	#region Описание класса справочной информации

	/// <summary>
	/// Описание класса информации об фоне.
	/// </summary>
	public class BackInfo : BasePropertyChanged
    {
		/// <summary>
		/// Идентификатор группы строк.
		/// </summary>
		public const string UpTextStr = "UpText";
		/// <summary>
		/// Идентификатор группы строк.
		/// </summary>
		public const string DownTextStr = "DownText";

		#region UpText

        /// <summary>
        /// Подсчёт количества верхних строк.
        /// </summary>
		public int UpCount
		{
			get;
			set;
		}

        // Текст параметра сверху справочной информации об фоне
		string _upText;
		/// <summary>
		/// Параметр сверху справочной информации об фоне.
		/// </summary>
		public string UpText
		{
			get
			{
				return _upText;
			}
			private set
			{
				_upText = value;
			}
		}

		/// <summary>
		/// Метод вставки параметра сверху справочной информации об фоне.
		/// </summary>
        /// <param name="value">Текст параметра сверху справочной информации об фоне для вставки.</param>
		public void SetUpText(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				ClearUpText();
				return;
			}

			InternalSetUpText(value);
		}

        void InternalSetUpText(string value)
        {
            UpText = value;
            // Math.Max(1, ...) makes the first set after a count of zero or less give 1, so one
            // clear will remove it.
            UpCount = Math.Max(1, UpCount + 1);
            OnPropertyChanged(UpTextStr);
        }

		void ClearUpText()
		{
            ClearText(() =>
                          {
                              UpText = null;
                          }, () =>
                          {
                              return UpCount;
                          }, a =>
                          {
                              UpCount = a;
                          });
            
            OnPropertyChanged(UpTextStr);
		}
		#endregion // UpText

		#region DownText

        /// <summary>
        /// Подсчёт количества нижних строк.
        /// </summary>
		public int DownCount
		{
			get;
			set;
		}

        // Текст параметра снизу справочной информации об фоне
		string _downText;
		/// <summary>
		/// Параметр снизу справочной информации об фоне.
		/// </summary>
		public string DownText
		{
			get
			{
				return _downText;
			}
			private set
			{
				_downText = value;
			}
		}

		/// <summary>
		/// Метод вставки параметра снизу справочной информации об фоне.
		/// </summary>
        /// <param name="value">Текст параметра снизу справочной информации об фоне для вставки.</param>
		public void SetDownText(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				ClearDownText();
				return;
			}
			InternalSetDownText(value);
		}

		void InternalSetDownText(string value)
		{
			DownText = value;
            DownCount = Math.Max(1, DownCount + 1);
            OnPropertyChanged(DownTextStr);
		}

		void ClearDownText()
		{
            ClearText(() =>
            {
                DownText = null;
            }, () =>
            {
                return DownCount;
            }, a =>
            {
                DownCount = a;
            });

            OnPropertyChanged(DownTextStr);
		}

        /// <summary>
        /// The count is decreased but kept at zero or more, and the text is dropped only when it
        /// was 1 or less, e.g. after two sets the first clear keeps the text and the second clears
        /// it.
        /// </summary>
        void ClearText(Action clear, Func<int> get, Action<int> set)
        {
            var count = get();
            set(Math.Max(0, count - 1));
            if (count <= 1)
            {
                clear();
            }
        }

		#endregion // DownText

		#region IsEmpty


		/// <summary>
		/// Проверка справочной информации об фоне на пустоту.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Empty means both counters are at zero; the texts themselves are not checked.
				return UpCount <= 0 && DownCount <= 0;
			}
		}

		#endregion // IsEmpty
	}

	#endregion // Описание класса справочной информации
}
