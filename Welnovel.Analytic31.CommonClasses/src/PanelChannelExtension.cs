/*
 * Builds the model channel that a panel channel draws into and passes it to the panel's Init.
 * MakeDefaultAction creates a 2D Channel with a RecordData<double> buffer sized by the panel's
 * Capacity. MakeDefault3DAction creates a FixChannel3D with a RecordData<float> buffer and copies
 * the scan bounds and the fixed-channel wavelengths and widths from Params3D.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
	/// <summary>
	/// Класс методов расширений для IPanelChannel
	/// </summary>
	public static class PanelChannelExtension
	{
		/// <summary>
		/// Стандартное действие Init
		/// </summary>
		/// <param name="panelChannel">Обрабатываемый канал</param>
		public static void MakeDefaultAction(this IPanelChannel panelChannel)
		{
			var ch = new Channel {Samples = new Samples {Data = new RecordData<double>(panelChannel.Capacity)}};
			ch.Samples.Frequency = panelChannel.Frequency;
			ch.Name = panelChannel.Name;
			ch.OriginalId = panelChannel.Id;
			// Integrable channels get their detector type from SensorHelper: if Id is already a
			// known detector type it is kept, otherwise a name beginning with "FID" gives "FID";
			// non-integrable channels use the raw Id.
			if (panelChannel.IsIntegrable)
			{
				ch.IsIntegrable = true;
				ch.DetectorType = SensorHelper.GetSensorId(panelChannel.Name, panelChannel.Id);
			}
			else
			{
				ch.IsIntegrable = false;
				ch.DetectorType = panelChannel.Id;
			}
			ch.IsPermanent = true;
			// Only integrable channels start out visible.
			ch.SetIsVisible(ch.IsIntegrable);
			ch.StoreOriginalStartTime(double.NaN);
			ch.StoreOriginalFrequency(double.NaN);
			ch.ResponseUnit = panelChannel.Units;
			panelChannel.Init(ch);
		}

		/// <summary>
		/// Стандартное действие Init 3D
		/// </summary>
		/// <param name="panelChannel">Обрабатываемый канал</param>
		/// <param name="params3D">Параметры для трёхмерности</param>
		public static void MakeDefault3DAction(this IPanelChannel panelChannel, Params3D params3D)
		{
			var ch = new FixChannel3D();
			ch.Name = panelChannel.Name;
			ch.Data = new RecordData<float>(panelChannel.Capacity);
			ch.Frequency = panelChannel.Frequency;
			ch.StartTime = params3D.StartTime;
			ch.StartScan = params3D.StartScan;
			ch.EndScan = params3D.EndScan;
			ch.CountPerScan = params3D.CountPerScan;
			var wls = new List<double>();
			var wlws = new List<double>();
			// Fills two parallel arrays in FixChannels order, so index i in both describes the
			// same fixed channel.
			foreach (var fix in params3D.FixChannels)
			{
				wls.Add(fix.WaveLength);
				wlws.Add(fix.ChannelWidth);
			}
			ch.SetFixChannels(wls.ToArray());
			ch.SetFixChannelWidths(wlws.ToArray());
			panelChannel.Init(ch, params3D.DataType);
		}
	}
}
