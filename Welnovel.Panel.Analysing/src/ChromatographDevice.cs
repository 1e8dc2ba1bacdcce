/*
 * Groups the parameters that belong to one chromatograph device and derives the device's name,
 * number, status flags and comments from them. AddParam and RemoveParam are the only paths that
 * change the set. Each one updates the keyed store, the role references (main, name qualifier,
 * start channel, not-connected, group and info group), the comment processors and the unknowns
 * counter, then raises notifications for the indexer and the derived properties. Handlers attached
 * to each parameter re-raise those notifications when the parameter changes, so bound views stay
 * current. Dispose runs RemoveParam for every entry to detach those handlers.
 */
#region using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Common.Primitives.Helpers;
using System.Collections.Concurrent;
using System.Diagnostics;
#endregion

namespace Welnovel.Panel.Analysing
{
	[DebuggerDisplay("{ProtocolName} - {FullName}")]
	public class ChromatographDevice : NotifyPropertyChanged, IDisposable, IComparable, IDeviceInfo
	{
		private const string IndexerName = "Item[]";
		/// <summary>
		/// Keyed by ParamId, so adding a second parameter with the same ParamId replaces the first
		/// one in the store.
		/// </summary>
		private readonly ConcurrentDictionary<string, Param> _params = new ConcurrentDictionary<string, Param>();
		private readonly Extras _extras = new Extras();
		private readonly SeparatedChannelsParams _separatedChannelsParams = new SeparatedChannelsParams();
		private Param _param;
		private string _protocolName;
		private DeviceCategory _deviceCategory;
		private int _index;
		private Param _groupParam;
		private Param _ncParam;
		private Param _nameQualifierParam;
		private bool _containsUnknowns;
		private int _unknownsCount;
		private Param _infoGroupParam;
		private string _comment;
		private CommentProcessor _commentProcessor;
		/// <summary>
		/// One processor for each parameter that has its own comment template, keyed by that
		/// parameter; each processor writes that parameter's Comment from the values of its sibling
		/// parameters.
		/// </summary>
		private ConcurrentDictionary<Param, CommentProcessor> _paramCommentProcessors = new ConcurrentDictionary<Welnovel.Panel.Common.Param, CommentProcessor>();
		private Param _startChannelParam;

		public ChromatographDevice(Param param)
		{
			SetMainParam(param);
		}

		/// <summary>
		/// Points the device identity (number, category, protocol name) at the given parameter. The
		/// device comment processor is created only once, from the first main parameter whose
		/// device info has a comment; later main parameters do not replace it.
		/// </summary>
		private void SetMainParam(Param param)
		{
			_param = param;
			if (_commentProcessor == null && param.Info.Device.Comment != null)
			{
				_commentProcessor = new CommentProcessor(param.Info.Device.Comment, s => Comment = s);
			}
			_index = param.Id.DeviceNumber;
			_deviceCategory = param.Info.Device.Category;
			_protocolName = param.Id.DeviceId;
			RaisePropertyChanged("Name", "FullName");
		}

		public bool ContainsUnknowns
		{
			get { return _containsUnknowns; }
			private set { SetProperty(ref _containsUnknowns, value); }
		}

		public string Comment
		{
			get { return _comment; }
			private set { SetProperty(ref _comment, value); }
		}

		public Param Param => _param;

		public string Name
		{
			get
			{
				if (_nameQualifierParam == null)
				{
					return _param == null ? "null" : _param.Info.Device.Name;
				}
				// Once a name-qualifier parameter is attached, its assigned value names the device
				// instead of the static device name.
				return GetQualDevName(_nameQualifierParam);
			}
		}

		private string GetQualDevName(Param param)
		{
			var o = param.Assigned;
			if (o == null)
			{
				return param.Info.Device.Name;
			}
			var e = param.Info as EnumInfo;
			if (e == null)
			{
				return o.ToString();
			}
			// Enum values past the end are clamped to the last name: with three names and an
			// assigned value of 7, Math.Min(7, 2) picks Names[2].
			return e.Names[Math.Min(Convert.ToInt32(o), e.Names.Count - 1)];
		}

		public int Index
		{
			get
			{
				// A qualifier parameter with its own device number overrides the number taken from
				// the main parameter.
				if (_nameQualifierParam?.DeviceNumberEx != null)
                {
					return _nameQualifierParam.DeviceNumberEx ?? 555;
                }
				return _index;
			}
		}

		public virtual string FullName => Name + " - " + Index;

		public string ProtocolName => _protocolName;

		public DeviceCategory DeviceCategory => _deviceCategory;

		/// <summary>
		/// True as soon as any single parameter is flagged Wrong; the check runs over a snapshot of
		/// the values.
		/// </summary>
		public bool IsOutOfNorm => _params.Values.ToArray().Any(p => p != null && p.Wrong);

		public bool IsNotConnected => _ncParam != null && _ncParam.Wrong;

		public IEnumerable<Param> Params => _params.Values;

		public Param this[string index]
		{
			get
			{
				Param param;
				if (!_params.TryGetValue(index, out param))
				{
					return null;
				}
				return param;
			}
		}

		public int ParamsCount => _params.Count;

		public void RemoveParam(string paramId)
		{
			Param param;
			_params.TryGetValue(paramId, out param);
			if (param != null)
			{
				CommentProcessor paramCommentProcessor;
				// Each role reference held for this parameter is cleared, so the device no longer
				// reports through a parameter it does not own.
				if (param == GroupParam)
				{
					GroupParam = null;
				}
				param.Tag = null;
				param.PropertyChanged -= ParamWrongChanged;
				if (param == _nameQualifierParam)
				{
					param.PropertyChanged -= NameQualifierChanged;
					_nameQualifierParam = null;
					RaisePropertyChanged("Name", "FullName", "Index");
				}
				Param removed;
				_params.TryRemove(paramId, out removed);
				if (param == _startChannelParam)
				{
					param.PropertyChanged -= StartChannelParamChanged;
					_startChannelParam = null;
				}
				// When the main parameter leaves, the first remaining entry becomes the main one;
				// if no entries remain, the main reference is left as it was.
				if (_param == param)
				{
					var firstParam = _params.FirstOrDefault();
					if (firstParam.Value != null)
					{
						SetMainParam(firstParam.Value);
					}
				}
				if (param == _ncParam)
				{
					_ncParam = null;
					RaisePropertyChanged("IsNotConnected");
				}
				if (_commentProcessor != null)
				{
					_commentProcessor.RemoveParam(param);
				}
				// Mirrors the increment in AddParam, so ContainsUnknowns turns false after the
				// last synthetic parameter is removed.
				if (param.Info.IsSyntetic)
				{
					_unknownsCount--;
					ContainsUnknowns = _unknownsCount > 0;
				}
				_paramCommentProcessors.ToArray().ProcessAll(cp => cp.Value.RemoveParam(param));
				// The removed parameter's own processor drops every remaining parameter, which
				// detaches the handlers it put on them.
				if (_paramCommentProcessors.TryGetValue(param, out paramCommentProcessor))
				{
					_params.ToArray().ProcessAll(p => paramCommentProcessor.RemoveParam(p.Value));
				}
			}
			// Raised even when the id was not found.
			RaisePropertyChanged(IndexerName, "IsOutOfNorm", "ParamsCount");
		}

		public void AddParam(Param param)
		{
			// A real parameter takes the main role from a synthetic one, so the name and number
			// come from real device info.
			if (_param != null && _param.Info.IsSyntetic && !param.Info.IsSyntetic)
			{
				SetMainParam(param);
			}
			// ChannelNameHelper reads this tag back as the owning device.
			param.Tag = this;
			if (param.Info.DeviceNameQualifier)
			{
				_nameQualifierParam = param;
				param.PropertyChanged += NameQualifierChanged;
				RaisePropertyChanged("Name", "FullName");
			}
			if (param.Id.ParamId == "Channel")
			{
				_startChannelParam = param;
				param.PropertyChanged += StartChannelParamChanged;
				RaisePropertyChanged("StartChannel");
			}
			if (param.Info.Category.HasFlag(ParamCategory.VisibleAlways) && param.Info.Category.HasFlag(ParamCategory.GroupMaster))
			{
				GroupParam = param;
			}
			if (param.Info.Category.HasFlag(ParamCategory.VisibleAlways) && param.Info.Category.HasFlag(ParamCategory.InfoIndicator))
			{
				InfoGroupParam = param;
			}
			if (param.Id.ParamId == "NC")
			{
				_ncParam = param;
				RaisePropertyChanged("IsNotConnected");
			}
			param.PropertyChanged += ParamWrongChanged;
			// Stored before the comment processors run, so the new parameter's own processor,
			// built below, also finds the new parameter among the values it reads.
			_params[param.Id.ParamId] = param;
			_separatedChannelsParams.UpdateParams(param);
			if (_commentProcessor != null)
			{
				_commentProcessor.AddParam(param);
			}
			_paramCommentProcessors.ToArray().ProcessAll(cp => cp.Value.AddParam(param));
			if (param.Info.Comment != null)
			{
				var c = new CommentProcessor(param.Info.Comment, s => param.Comment = s);
				// Binds the new template to every parameter already on the device, including the
				// new one.
				_params.ProcessAll(p => c.AddParam(p.Value));
				_paramCommentProcessors[param] = c;
			}
			if (param.Info.IsSyntetic)
			{
				_unknownsCount++;
				ContainsUnknowns = _unknownsCount > 0;
			}
			RaisePropertyChanged(IndexerName, "IsOutOfNorm", "ParamsCount");
		}

		private void StartChannelParamChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged("StartChannel");
		}

		private void NameQualifierChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged("Name", "FullName", "Index");
		}

		private void ParamWrongChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Wrong")
			{
				RaisePropertyChanged("IsOutOfNorm", "IsNotConnected");
			}
		}

		public void Dispose()
		{
			_params.ProcessAll(p => RemoveParam(p.Value.Id.ParamId));
		}

		public Param GroupParam
		{
			get { return _groupParam; }
			set { SetProperty(ref _groupParam, value); }
		}

		public Param InfoGroupParam
		{
			get { return _infoGroupParam; }
			set { SetProperty(ref _infoGroupParam, value); }
		}

		public SeparatedChannelsParams ChannelParams => _separatedChannelsParams;

		public Extras Extras => _extras;

		public int StartChannel
		{
			get
			{
				if (_startChannelParam != null)
				{
					return _startChannelParam.GetValue<int>(param => param.Assigned);
				}
				// -1 means the device has no Channel parameter.
				return -1;
			}
		}

        /// <summary>
        /// Devices of different types are ordered by OrderNumber; equal OrderNumbers, and devices
        /// of the same type, are ordered by Index. For example, two devices of one type numbered 3
        /// and 1 sort as 1, 3. Any object that is not a ChromatographDevice compares as -1.
        /// </summary>
        public int CompareTo(object other)
        {
            var otherDevice = other as ChromatographDevice;
            if (otherDevice == null)
            {
                return -1;
            }
            var result = 0;
            if (Param.Id.DeviceId != otherDevice.Param.Id.DeviceId)
                result = Param.Info.OrderNumber.CompareTo(otherDevice.Param.Info.OrderNumber);
            if (result == 0)
            {
                result = Index.CompareTo(otherDevice.Index);
            }
            return result;
        }
    }
}
