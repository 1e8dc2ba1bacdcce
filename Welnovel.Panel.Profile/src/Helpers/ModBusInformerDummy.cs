/*
 * Implements the informer for a state with no connected device.
 */
using System.ComponentModel;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.ModBus.Interfaces;

namespace Welnovel.Panel.Profile.Helpers
{
	internal class ModBusInformerDummy : IModBusInformer
	{
		/// <summary>
		/// The same four empty sample-info objects are shared by every instance and returned on
		/// each read.
		/// </summary>
		private static readonly IAnalysisSampleInfo[] Info = new IAnalysisSampleInfo[]{new AnalysisSampleInfo(), new AnalysisSampleInfo(), new AnalysisSampleInfo(), new AnalysisSampleInfo()};

		public bool IsConnected
		{
			// The informer always reports that it is disconnected, not ready and not busy, with no
			// methods.
			get { return false; }
		}

		public bool ReadyToWork
		{
			get { return false; }
		}

		public bool IsTaskManagerBusy
		{
			get { return false; }
		}

		public string[] Methods
		{
			get { return new string[0]; }
		}

		/// <summary>
		/// Nothing in this class raises this event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

        public ushort[] ModeCounts
        {
            get
            {
                // A new array of ten zero counts is created on every read.
                return new ushort[10];
            }
        }


		public IAnalysisSampleInfo[] SampleInfo
		{
			get { return Info; }
		}
	}
}
