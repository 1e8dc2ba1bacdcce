/*
 * Pairs a peak with its ion channel; ToString needs IonoChannel and Peak.Points to be set.
 */
using System;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.MSD
{
	public class PeakChannel
	{
		public Peak Peak;
		public IonoChannel IonoChannel;

		public PeakChannel(Peak peak, IonoChannel ionoChannel)
		{
			Peak = peak;
			IonoChannel = ionoChannel;
		}

		[Localizable(false)]
		public override string ToString()
		{
			return String.Format("Mass = {0}, Time={1}", IonoChannel.Mass, Peak.Points.Top.Time);
		}
	}
}
