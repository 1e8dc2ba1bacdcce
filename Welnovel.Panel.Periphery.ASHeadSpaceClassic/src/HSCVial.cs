using System.IO;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpaceClassic
{
	/// <summary>
	/// Vial of the classic headspace sequence: its volume and analysis time are the sample's, and
	/// changes of them are raised as Volume and AnalyseTime (HSCModel checks both against the method).
	/// </summary>
	public class HSCVial : ASVial
	{
		private bool _isEnabled = true;
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				_isEnabled = value;
				OnPropertyChanged("IsEnabled");
			}
		}

		public double Volume
		{
			get { return SampleInfo == null ? 0 : SampleInfo.SampleVolume; }
		}

		public double AnalyseTime
		{
			get { return SampleInfo == null ? 0 : SampleInfo.AnalysisTime; }
		}

		protected override void OnSampleInfoChanged(string propertyName)
		{
			if (propertyName == "SampleVolume")
				OnPropertyChanged("Volume");
			else if (propertyName == "AnalysisTime")
				OnPropertyChanged("AnalyseTime");
			base.OnSampleInfoChanged(propertyName);
		}

		public override void Save(Stream stream)
		{
			base.Save(stream);
			stream.WriteBool(IsEnabled);
		}

		public override void Load(Stream stream)
		{
			base.Load(stream);
			IsEnabled = stream.ReadBool();
		}
	}
}
