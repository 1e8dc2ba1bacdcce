/*
 * Holds the options of the build-calibration action, and each setter raises a change notification
 * through SetProperty. The group action reads GraduationControl, AnalyticExtensionId,
 * ExtensionSettings, CalculationErrorAction and ContinueCalibration.
 */
using System;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.GroupActions.Calibration
{
	public class CalibrationActionSettings : NotifyPropertyChanged
	{
		private bool _graduationControl;

		/// <summary>
		/// Method creation is on by default; the other fields start at their type's default value.
		/// </summary>
		private bool _createMethod = true;

		private string _analyticExtensionId;

		private string _extensionSettings;

		private CalibrationUnacceptableActions _calibrationUnacceptedAction;

		/// <summary>
		/// ConfirmCompletion uses this both for a result with rejected chromatograms and for the
		/// listed extension error codes.
		/// </summary>
		private CalibrationUnacceptableActions _calculationErrorAction;

		private bool _oneTaskCalibration;

		private const uint MinCalibrationsCount = 3u;

		/// <summary>
		/// Starts at the minimum of three.
		/// </summary>
		private uint _oneTaskCalibrationsCount = 3u;

		private bool _continueCalibration;

		/// <summary>
		/// A public instance field, not a constant, that holds the name ContinueCalibration passes
		/// when it notifies.
		/// </summary>
		public string ContinueCalibrationPropertyName = "ContinueCalibration";

		public bool GraduationControl
		{
			get
			{
				return _graduationControl;
			}
			set
			{
				SetProperty(ref _graduationControl, value, "GraduationControl");
			}
		}

		public bool CreateMethod
		{
			get
			{
				return _createMethod;
			}
			set
			{
				SetProperty(ref _createMethod, value, "CreateMethod");
			}
		}

		public string AnalyticExtensionId
		{
			get
			{
				return _analyticExtensionId;
			}
			set
			{
				SetProperty(ref _analyticExtensionId, value, "AnalyticExtensionId");
			}
		}

		public string ExtensionSettings
		{
			get
			{
				return _extensionSettings;
			}
			set
			{
				SetProperty(ref _extensionSettings, value, "ExtensionSettings");
			}
		}

		public CalibrationUnacceptableActions CalibrationUnacceptedAction
		{
			get
			{
				return _calibrationUnacceptedAction;
			}
			set
			{
				SetProperty(ref _calibrationUnacceptedAction, value, "CalibrationUnacceptedAction");
			}
		}

		public CalibrationUnacceptableActions CalculationErrorAction
		{
			get
			{
				return _calculationErrorAction;
			}
			set
			{
				SetProperty(ref _calculationErrorAction, value, "CalculationErrorAction");
			}
		}

		public bool OneTaskCalibration
		{
			get
			{
				return _oneTaskCalibration;
			}
			set
			{
				SetProperty(ref _oneTaskCalibration, value, "OneTaskCalibration");
			}
		}

		public uint OneTaskCalibrationsCount
		{
			get
			{
				return _oneTaskCalibrationsCount;
			}
			set
			{
				// Values below three are raised to three, so setting 1 stores 3 and setting 5
				// stores 5.
				SetProperty(ref _oneTaskCalibrationsCount, Math.Max(value, 3u), "OneTaskCalibrationsCount");
			}
		}

		public bool ContinueCalibration
		{
			get
			{
				return _continueCalibration;
			}
			set
			{
				SetProperty(ref _continueCalibration, value, ContinueCalibrationPropertyName);
			}
		}
	}
}
