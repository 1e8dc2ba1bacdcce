/*
 * Keeps an observable list of chromatograph devices in step with a shared parameter list, grouping
 * parameters by device id and device number. The constructor loads the current parameters and then
 * subscribes to the list's change events. Added parameters create or extend devices, removed ones
 * shrink them, and a reset disposes and drops every device. A dictionary keyed by the id followed
 * by the number backs the two-argument indexer that each path uses for lookups.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Analysing.Helpers
{
	public class GcDevices : ObservableCollection<ChromatographDevice>
	{
		private readonly Dictionary<string, ChromatographDevice> _cachedDevices = new Dictionary<string, ChromatographDevice>();

		/// <summary>
		/// The list passed in must also implement INotifyCollectionChanged, otherwise the cast
		/// throws InvalidCastException.
		/// </summary>
		public GcDevices(IList<Param> parameters)
		{
			AddParams(parameters);
			((INotifyCollectionChanged)parameters).CollectionChanged += ParamsCollectionChanged;
		}

		private void ParamsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				AddParams(e.NewItems.OfType<Param>());
			}

			if (e.OldItems != null)
			{
				RemoveParams(e.OldItems.OfType<Param>());
			}

			// A reset carries no old items, so the devices are disposed and both the list and the
			// dictionary are cleared inside PanelThreadHelper.Invoke.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				PanelThreadHelper.Invoke(delegate
				{
					EnumerableHelper.ProcessAll<ChromatographDevice>(
						this,
						delegate(ChromatographDevice d)
						{
							d.Dispose();
						});
					Clear();
					_cachedDevices.Clear();
				});
			}
		}

		private void AddParams(IEnumerable<Param> parameters)
		{
			// ToList takes a snapshot of the incoming parameters before iterating.
			foreach (var param in parameters.ToList())
			{
				var device = this[param.Id.DeviceId, param.Id.DeviceNumber];
				if (device == null)
				{
					// The key is DeviceId followed by DeviceNumber, e.g. id "Pump" with number 2
					// gives "Pump2"; the indexer builds its key the same way.
					_cachedDevices[param.Id.DeviceId + param.Id.DeviceNumber] = device = new ChromatographDevice(param);
					base.Add(device);
				}
				if (device.Name == param.Id.DeviceId)
				{
					foreach (Param p in device.Params)
					{
						p.Info.Device.Name = device.Name;
					}
				}
				device.AddParam(param);
			}
		}

		private void RemoveParams(IEnumerable<Param> parameters)
		{
			foreach(var param in parameters)
			{
				var device = this[param.Id.DeviceId, param.Id.DeviceNumber];
				if (device != null)
				{
					device.RemoveParam(param.Id.ParamId);
					// A device is dropped from the list and the dictionary once its last parameter
					// is removed.
					if (device.ParamsCount == 0)
					{
						_cachedDevices.Remove(device.ProtocolName + device.Index);
						Remove(device);
					}
				}
			}
		}

		public ChromatographDevice this[string name, int index]
		{
			get
			{
				ChromatographDevice _device;
				if (!_cachedDevices.TryGetValue(name + index, out _device))
				{
					return null;
				}
				return _device;
			}
		}
	}
}
