/*
 * ILog implementation whose Error, Warn and Info calls do nothing; the single instance is created
 * on first access.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.MSD
{
	class Log : ILog
	{
		#region Static Properties

		private static Log _instance;

		public static Log Instance
		{
			get { return _instance ?? (_instance = new Log()); }
		}

		#endregion

		#region Methods

		public void Error(string description, Action action = null)
		{
		}

		public void Warn(string description, Action action = null)
		{
		}

		public void Info(string description, Action action = null)
		{
		}

		#endregion
	}
}
