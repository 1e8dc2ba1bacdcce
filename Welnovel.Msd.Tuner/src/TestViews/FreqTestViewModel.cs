/*
 * Three view models, each owning one test model that is created with it and exposed through Model,
 * with queue behaviour inherited from QueueViewModel.
 */
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using System.Windows;

namespace Welnovel.Msd.Tuner.TestViews
{
	class FreqTestViewModel : QueueViewModel
	{
		/// <summary>
		/// Readonly and set at construction, so anything bound to Model always sees the same
		/// instance.
		/// </summary>
		readonly FreqTest _model = new FreqTest();
		public FreqTest Model { get { return _model; } }

		//------------------------------------------------------------------------------
		public FreqTestViewModel()
		{
		}
	}

	class LeakTestViewModel : QueueViewModel
	{
		readonly LeakTest _model = new LeakTest();
		public LeakTest Model { get { return _model; } }

		//------------------------------------------------------------------------------
		public LeakTestViewModel()
		{
		}
	}

	class RodTestViewModel : QueueViewModel
	{
		readonly RodTest _model = new RodTest();
		public RodTest Model { get { return _model; } }

		//------------------------------------------------------------------------------
		public RodTestViewModel()
		{
		}
	}
}
