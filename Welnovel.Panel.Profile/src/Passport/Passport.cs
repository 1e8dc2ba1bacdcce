/*
 * Holds the sample details of a chromatogram, such as analyst, sampling place, volume, dilution,
 * name and date, as bindable properties. Each setter goes through SetProperty with its own
 * property name. Every property is marked XmlIgnore, so XML serialization writes none of them; the
 * static language flag is shared by all instances and is not serialized either.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.Profile.Passport
{
	[Serializable]
	public class Passport : NotifyPropertyChanged
	{
		private bool _isGuiActive;
		private ChromatogramPurpose _purpose;
		private string _analyst;
		private string _samplingPlace;
		/// <summary>
		/// New passports start with a volume and dilution of 1 and the sample name "#".
		/// </summary>
		private double _sampleVolume = 1;
		private double _sampleDilution = 1;
		private string _sampleName = "#";
		/// <summary>
		/// The sampling date defaults to the moment the passport is created, not to when the sample
		/// was taken.
		/// </summary>
		private DateTime _samplingDate = DateTime.Now;
		public static bool IsEnglishVersion;

		[XmlIgnore]
		public bool IsGuiActive
		{
			get { return _isGuiActive; }
			set { SetProperty(ref _isGuiActive , value , "IsGuiActive"); }
		}

		[XmlIgnore]
		public ChromatogramPurpose Purpose
		{
			get { return _purpose; }
			set { SetProperty(ref _purpose , value , "Purpose"); }
		}

		[XmlIgnore]
		public string Analyst
		{
			get { return _analyst; }
			set { SetProperty(ref _analyst , value , "Analyst"); }
		}

		[XmlIgnore]
		public string SamplingPlace
		{
			get { return _samplingPlace; }
			set { SetProperty(ref _samplingPlace , value , "SamplingPlace"); }
		}

		[XmlIgnore]
		public double SampleVolume
		{
			get { return _sampleVolume; }
			set { SetProperty(ref _sampleVolume , value , "SampleVolume"); }
		}
		
		[XmlIgnore]
		public double SampleDilution
		{
			get { return _sampleDilution; }
			set { SetProperty(ref _sampleDilution , value , "SampleDilution"); }
		}

		[XmlIgnore]
		public string SampleName
		{
			get { return _sampleName; }
			set { SetProperty(ref _sampleName , value , "SampleName"); }
		}

		[XmlIgnore]
		public DateTime SamplingDate
		{
			get { return _samplingDate; }
			set { SetProperty(ref _samplingDate , value , "SamplingDate"); }
		}
	}
}
