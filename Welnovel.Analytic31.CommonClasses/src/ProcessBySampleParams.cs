/*
 * Holds the switches that decide which parts of a sample are copied when a sample is filled, as a
 * serializable object that reports its changes. Each public property wraps one private field. Its
 * setter stores the value before calling OnPropertyChanged with the property's own name, so a
 * handler that reads the getter sees the new value.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
	/// <summary>Параметры копирования при заполнении образца</summary>
	[Serializable]
	public class ProcessBySampleParams:BasePropertyChanged
	{
		#region Приватные поля
		/// <summary>
		/// A new instance leaves every field at the bool default of false, so each option starts
		/// off until a caller or the deserializer sets it.
		/// </summary>
		private bool _copyUserFields;
		private bool _copyUserFieldsValues;
		private bool _copyPassport;
		private bool _copyVolumeWithDilution;
		private bool _copyComponents;
		private bool _copyPurpose;
		private bool _graduationAccumulation;
		private bool _copyProcess;
		private bool _copyCache;
		private bool _copyOnlyConcentration;
		private bool _zeroConcentration;
		private bool _storeUserCorrectedPeakMark;
		private bool _saveStandartConcentration;
		private bool _clearChannelSamples;
		private bool _saveLink;
		private bool _useClone; 
		#endregion

		#region Публичные свойства

		/// <summary>Копирование пользовательских полей без значений пользовательских полей</summary>
		public bool CopyUserFields
		{
			get { return _copyUserFields; }
			// The notification is raised on every assignment, even when the value does not change.
			set
			{
				_copyUserFields = value;
				// The name is passed as a string literal, so it has to be renamed together with
				// the property.
				OnPropertyChanged("CopyUserFields");
			}
		}

		/// <summary>Копирование пользовательских полей c значениями пользовательских полей</summary>
		public bool CopyUserFieldsValues
		{
			// CopyUserFields and CopyUserFieldsValues are separate fields, and setting one leaves
			// the other as it was, so a caller choosing between them sets both.
			get { return _copyUserFieldsValues; }
			set
			{
				_copyUserFieldsValues = value;
				OnPropertyChanged("CopyUserFieldsValues");
			}
		}

		/// <summary>Копирование паспорта</summary>
		public bool CopyPassport
		{
			get { return _copyPassport; }
			set
			{
				_copyPassport = value;
				OnPropertyChanged("CopyPassport");
			}
		}

		/// <summary>Копирование объема ввода пробы</summary>
		public bool CopyVolumeWithDilution
		{
			get { return _copyVolumeWithDilution; }
			set
			{
				_copyVolumeWithDilution = value;
				OnPropertyChanged("CopyVolumeWithDilution");
			}
		}

		/// <summary>Копирование компонентов</summary>
		public bool CopyComponents
		{
			get { return _copyComponents; }
			set
			{
				_copyComponents = value;
				OnPropertyChanged("CopyComponents");
			}
		}

		/// <summary>Копирование назначения</summary>
		public bool CopyPurpose
		{
			get { return _copyPurpose; }
			set
			{
				_copyPurpose = value;
				OnPropertyChanged("CopyPurpose");
			}
		}

		/// <summary>Использовать накопления из градуировок</summary>
		public bool GraduationAccumulation
		{
			get { return _graduationAccumulation; }
			set
			{
				_graduationAccumulation = value;
				OnPropertyChanged("GraduationAccumulation");
			}
		}

		/// <summary>Копирование процесса</summary>
		public bool CopyProcess
		{
			get { return _copyProcess; }
			set
			{
				_copyProcess = value;
				OnPropertyChanged("CopyProcess");
			}
		}

		/// <summary>Копирование кеша</summary>
		public bool CopyCache
		{
			get { return _copyCache; }
			set
			{
				_copyCache = value;
				OnPropertyChanged("CopyCache");
			}
		}

		/// <summary>Копирование только концентраций(для параметрических градуировок концентрации констант)</summary>
		public bool CopyOnlyConcentration
		{
			get { return _copyOnlyConcentration; }
			set
			{
				_copyOnlyConcentration = value;
				// No setter here checks or clears another flag, so CopyOnlyConcentration and
				// ZeroConcentration can both be true at once. Any precedence among the flags is
				// left to the code that reads them.
				OnPropertyChanged("CopyOnlyConcentration");
			}
		}

		/// <summary>Очищать концентрации в образце</summary>
		public bool ZeroConcentration
		{
			get { return _zeroConcentration; }
			set
			{
				_zeroConcentration = value;
				OnPropertyChanged("ZeroConcentration");
			}
		}

		/// <summary>Сохранить пользовательские настройки распознавания пиков</summary>
		public bool StoreUserCorrectedPeakMark
		{
			get { return _storeUserCorrectedPeakMark; }
			set
			{
				_storeUserCorrectedPeakMark = value;
				OnPropertyChanged("StoreUserCorrectedPeakMark");
			}
		}

		/// <summary>Сохранить концентрации новых компонентов как концентрации стандартных образцов</summary>
		public bool SaveStandartConcentration
		{
			get { return _saveStandartConcentration; }
			set
			{
				_saveStandartConcentration = value;
				OnPropertyChanged("SaveStandartConcentration");
			}
		}

		/// <summary>Очищать концентрации для не заполняемого канала</summary>
		public bool ClearChannelSamples
		{
			get { return _clearChannelSamples; }
			set
			{
				_clearChannelSamples = value;
				// Setting this flag does not change any concentration itself; it only stores the
				// choice and notifies listeners.
				OnPropertyChanged("ClearChannelSamples");
			}
		}

		/// <summary>
		/// SaveLink has no summary, but it follows the same store-then-notify pattern under the
		/// name "SaveLink". Having no XmlIgnore, it is written by XML serialization like the flags
		/// above it.
		/// </summary>
		public bool SaveLink
		{
			get { return _saveLink; }
			set
			{
				_saveLink = value;
				OnPropertyChanged("SaveLink");
			}
		}

		
		/// <summary> Создать копию пробы</summary>
		public bool UseClone
		{
			// UseClone is the last serialized flag. The two properties after it are marked
			// XmlIgnore and Browsable(false), so they are skipped by XML serialization, hidden
			// from property grids and raise no change notification.
			get { return _useClone; }
			set
			{
				_useClone = value;
				OnPropertyChanged("UseClone");
			}
		}
		
		#endregion

		#region Не сериализуемые параметры алгоритма копирования
		/// <summary>Переиспользование существующей проб</summary>
		[XmlIgnore, Browsable(false)]
		public bool IsPlanner { get; set; }

		/// <summary>Это образец в стандартный образец</summary>
		[XmlIgnore, Browsable(false)]
		public bool IsStandart { get; set; } 
		#endregion

	}
}
