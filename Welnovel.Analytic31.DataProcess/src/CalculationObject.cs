/*
 * Pairs an action's attached object with the NeedAbort flag that Abort raises.
 */
using System;

namespace Welnovel.Analytic31.DataProcess
{
	public class CalculationObject
	{
		public CalculationObject(Object attachedObject)
		{
			AttachedObject = attachedObject;
		}

		public Object AttachedObject { get; private set; }

		public bool NeedAbort { get; set; }
	}
}
