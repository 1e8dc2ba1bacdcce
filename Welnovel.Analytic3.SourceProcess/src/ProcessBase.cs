/*
 * Provides the abstract base for chromatogram processing plugins, plus two converters that turn
 * enum values into text. A subclass declares its parameters through InitSettings or AddValue,
 * which record each key with its default so that the explicit IPluginInitSettings.InitSettings can
 * later replay them onto another Extras collection. GetValue and SetValue store enum parameters as
 * int and restore the enum type on read. The public Run checks cancellation and then calls the
 * subclass Run with a callback that throws once the token is cancelled. Helper methods insert
 * processes by plugin order, write values into chromatogram, peak and report extras, and forward
 * column actions to PluginHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic3.SourceProcess
{
    /// <summary>
    /// 处理处理基类
    /// </summary>
    public abstract class BaseProcess : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit, IPluginInitSettings
    {
        /// <summary>
        /// Set only while the explicit IPluginInitSettings.InitSettings replays _listReinit, so the
        /// replayed InitSettings calls cannot append to the list being enumerated, which would
        /// throw.
        /// </summary>
        private bool _blockReinit;

        /// <summary>
        /// 用户自定义字段
        /// </summary>
        public const string UserField = "Input";

        /// <summary>
        /// 报表自定义字段，组合需要加上处理ID
        /// </summary>
        public const string ViewExtras = "view";

        /// <summary>
        /// Registered settings in first-registration order, one entry per key. Each entry holds the
        /// original default with its enum type intact; it is used for replay and by GetValue to
        /// restore enum values.
        /// </summary>
        private readonly List<ReinitInfo> _listReinit = new List<ReinitInfo>();

        /// <summary>
        /// 处理处理基类
        /// </summary>
        /// <param name="name">处理处理基类名称</param>
        protected BaseProcess(string name)
        {
            // Id comes from the PluginExportAttribute on the concrete type. Without one it is
            // empty, so group names built from Id reduce to their fixed prefix.
            var attr = GetType().GetCustomAttributes(false).OfType<PluginExportAttribute>().FirstOrDefault();
            Id = attr != null ? attr.Id : string.Empty;
            Name = name;
            Use = default(PluginUse);
        }

        public string Id { get; protected set; }

        /// <summary>
        /// 优先级
        /// </summary>
        public int Order { get; protected set; }

        /// <summary>
        /// 作用域
        /// </summary>
        public PluginUse Use { get; protected set; }

        public string Name { get; private set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; protected set; }

        public string Group { get; protected set; }

        public string Description { get; protected set; }

        public void Run(PluginData data, Extras extras, ILog log, ParallelOptions parallel)
        {
            // Checks once before handing work off, so an already cancelled run never enters the
            // subclass.
            parallel.CancellationToken.ThrowIfCancellationRequested();
            // The subclass receives ThrowIfCancellationRequested as a callback; calling it between
            // steps throws OperationCanceledException once the token is cancelled.
            Run(data, extras, log, parallel.CancellationToken.ThrowIfCancellationRequested);
        }


        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settings"></param>
        public virtual void Init(PluginData data, Extras settings)
        {
        }

        /// <summary>
        /// 清理
        /// </summary>
        /// <param name="data"></param>
        public virtual void Clear(PluginData data)
        {
        }

        /// <summary>
        /// 具体处理功能
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settings"></param>
        /// <param name="log"></param>
        /// <param name="checkChancel"></param>
        protected abstract void Run(PluginData data, Extras settings, ILog log, Action checkChancel);

        /// <summary>
        /// 初始化报表参数(重复调用的情况下，类型不一样时会被重新初始化)
        /// </summary>
        /// <param name="settings">参数集合</param>
        /// <param name="key">保存参数时的key</param>
        /// <param name="name">显示时的名字</param>
        /// <param name="defaultValue">默认值</param>
        /// <param name="group">分组</param>
        /// <returns></returns>
        protected Extra InitSettings(Extras settings, string key, string name, object defaultValue, string group = null)
        {
            // Registers the key only the first time it is seen and never during replay, so later
            // calls with a different name or default do not update the stored entry.
            if (!_blockReinit && _listReinit.All(a => a.Key != key))
            {
                // The default is stored before the enum conversion below, so the entry keeps the
                // enum type that GetValue needs.
                _listReinit.Add(new ReinitInfo(key, name, defaultValue));
            }
            if (defaultValue is Enum)
            {
                // Enums are persisted as int; the unboxing cast succeeds only for enums whose
                // underlying type is int.
                defaultValue = (int)defaultValue;
            }
            var extra = settings[key];
            var neednew = false;
            if (extra == null)
            {
                extra = new Extra();
                neednew = true;
            }
            extra.Key = key;
            extra.Name = name;
            // A null or empty group leaves any existing group on the extra untouched.
            if (!string.IsNullOrEmpty(@group))
            {
                extra.Group = @group;
            }
            // An existing value survives only when it has the same runtime type as the default. A
            // saved 5 with default 3 keeps 5, a saved "5" with default 3 becomes 3, and a null on
            // either side always takes the default.
            if (!IsSameType(extra.Value, defaultValue))
            {
                extra.Value = defaultValue;
            }
            // A new extra is added only after it is fully populated.
            if (neednew)
            {
                settings.Add(extra);
            }
            return extra;
        }

        private bool IsSameType(object value1, object value2)
        {
            // Null never counts as a match, so a missing stored value is always replaced.
            if (value1 == null || value2 == null)
            {
                return false;
            }
            return value1.GetType() == value2.GetType();
        }

        void IPluginInitSettings.InitSettings(PluginData data, Extras settings)
        {
            // Replays every registered setting against the supplied collection, restoring names
            // and type-checked defaults. The group is not passed, so groups already on existing
            // extras are kept.
            _blockReinit = true;
            foreach (var reinitInfo in _listReinit)
            {
                InitSettings(settings, reinitInfo.Key, reinitInfo.Name, reinitInfo.Value);
            }
            _blockReinit = false;
        }

        /// <summary>
        /// 获取参数值
        /// </summary>
        /// <param name="extra"></param>
        /// <returns></returns>
        public object GetValue(Extra extra)
        {
            // Only settings registered through InitSettings are found here; for any other key the
            // raw stored value is returned.
            var init = _listReinit.FirstOrDefault(a => extra.Key == a.Key);
            if (init != null && init.Value is Enum)
            {
                // Turns the stored int back into the registered enum type, e.g. a stored 1 yields
                // that enum's member whose value is 1.
                return Enum.ToObject(init.Value.GetType(), extra.Value);
            }
            return extra.Value;
        }

        /// <summary>
        /// 设置参数值
        /// </summary>
        /// <param name="extra"></param>
        /// <param name="value"></param>
        public void SetValue(Extra extra, object value)
        {
            if (value is Enum)
            {
                // Mirrors InitSettings, so enum values are stored in the same int form that
                // GetValue expects.
                value = (int)value;
            }
            extra.Value = value;
        }

        /// <summary>
        /// 是否临时Plugin
        /// </summary>
        /// <returns></returns>
        public bool IsFake()
        {
            return false;
        }

        #region 一些辅助方法

        /// <summary>
        /// 设置指定处理
        /// </summary>
        /// <param name="data"></param>
        /// <param name="id">处理处理id</param>
        protected void AddProcess(PluginData data, string id)
        {
            var processes = data.Package.Chromatogram.Processes;
            if (processes.Any(a => a.Id == id))
            {
                // Duplicate ids are ignored, so each process id is inserted at most once.
                return;
            }
            // Picks the allowed index nearest the front of the list; the end of the list is always
            // allowed, so a step ordered after every existing one goes last.
            var pos = SelectPosition(GetAvailiblePositions(processes, id), 0);
            processes.Insert(pos, new Process(id));
        }

        /// <summary>
        /// 删除指定处理
        /// </summary>
        /// <param name="data"></param>
        /// <param name="id"></param>
        protected void RemoveProcess(PluginData data, string id)
        {
            // Only the first process with the id is removed.
            var p = data.Package.Chromatogram.Processes.FirstOrDefault(a => a.Id == id);
            if (p != null)
            {
                data.Package.Chromatogram.Processes.Remove(p);
            }
        }

        /// <summary>
        /// 选择最佳的位置
        /// </summary>
        /// <param name="positions"></param>
        /// <param name="curPos"></param>
        /// <returns></returns>
        private int SelectPosition(IEnumerable<int> positions, int curPos)
        {
            // With curPos 0 and ascending positions this returns the first position. The strict
            // comparison keeps the earlier index on ties, and an empty sequence would yield 0.
            int result = 0;
            int minDis = Int32.MaxValue;
            foreach (var pos in positions)
            {
                int dis = Math.Abs(curPos - pos);
                if (dis < minDis)
                {
                    minDis = dis;
                    result = pos;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取可以的插入位置
        /// </summary>
        /// <param name="processes"></param>
        /// <param name="processId"></param>
        /// <returns></returns>
        private List<int> GetAvailiblePositions(Processes processes, string processId)
        {
            // Orders are compared by magnitude, so -3 and 3 rank alike.
            var curOreder = Math.Abs(GetOrder(processId));
            var result = new List<int>();
            for (var i = 0; i < processes.Count; i++)
            {
                var processBase = processes[i];
                // An order of 0, including an id with no registered plugin, allows every index, so
                // such a process is inserted at the front.
                if (curOreder == 0)
                {
                    result.Add(i);
                    continue;
                }
                var order = Math.Abs(GetOrder(processBase.Id));
                // Allowed slots sit before any existing process with an equal or larger order.
                // Example: existing orders 1, 5, 7 and a new order 5 give positions 1, 2 and 3
                // (the end), so the new process goes to index 1, ahead of the existing order-5
                // one. Existing processes whose plugin is unknown count as order 0 and never
                // qualify here.
                if (curOreder <= order)
                {
                    result.Add(i);
                }
            }
            // Appending is always allowed, which guarantees the candidate list is never empty.
            result.Add(processes.Count);
            return result;
        }

        /// <summary>
        /// 获取处理的优先级顺序号
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private int GetOrder(string id)
        {
            // Looks up the registered plugin with this id; a missing plugin counts as order 0.
            var processPlugin = PluginFactory.Processes.FirstOrDefault(a => a.Id == id);
            if (processPlugin != null)
            {
                return processPlugin.Order;
            }
            return 0;
        }

        /// <summary>
        /// 自定义数据展示
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        protected void AddValue<T>(PluginData data, string key, string name, T value)
        {
            // Hands the value to PluginHelper for display instead of storing it in a collection
            // here. Its group is "Input" followed by this plugin's Id.
            PluginHelper.DoAction(PluginHelper.ActionType.AddData, new Extra
            {
                Key = key,
                Name = name,
                Value = value,
                Group = UserField + Id
            });
        }

        protected void SetValue<T>(PluginData data, string key, string name, T value)
        {
            // Stored in the chromatogram's extras under group "Input" plus Id, e.g. Id "Smooth"
            // gives "InputSmooth", replacing any earlier value for the key.
            SetValue(data.Package.Chromatogram.Extras, key, name, value, UserField + Id);
        }

        protected void ToReport<T>(PluginData data, string name, T value)
        {
            // Overwrites any object already stored under the same name.
            data.ObjectTables[name] = value;
        }

        /// <summary>
        /// 向报表表格中插入自定义项
        /// </summary>
        /// <param name="peak"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="format"></param>
        protected void ToReportTable<T>(Peak peak, string key, string name, T value, string format = null)
        {
            // The key is prefixed with "view". With format "F2" the group becomes Id +
            // "<format>F2</format>"; without a format the group passed is null, so SetValue uses
            // Id instead.
            SetValue(peak.Extras, ViewExtras + key, name, value,
                string.IsNullOrEmpty(format) ? null : Id + "<format>" + format + "</format>");
        }

        /// <summary>
        /// 设置某一列数据是否显示
        /// </summary>
        /// <param name="bindingPath"></param>
        /// <param name="value"></param>
        protected void SetColumnVisible(string bindingPath, bool value)
        {
            // This and the following column helpers only forward the request to PluginHelper as a
            // key/value pair.
            PluginHelper.DoAction(PluginHelper.ActionType.SetColumnVisible, new KeyValuePair<string, bool>(bindingPath, value));
        }

        /// <summary>
        /// 设置某一列数据名称
        /// </summary>
        /// <param name="bindingPath"></param>
        /// <param name="name"></param>
        protected void SetColumnName(string bindingPath, string name)
        {
            PluginHelper.DoAction(PluginHelper.ActionType.SetColumnName, new KeyValuePair<string, string>(bindingPath, name));
        }

        /// <summary>
        /// 显示报表插入列
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="columnName"></param>
        protected void ShowColumnInReportTable(int tableId, string columnName)
        {
            PluginHelper.DoAction(PluginHelper.ActionType.ShowColumnInReportTable, new KeyValuePair<int, string>(tableId, columnName));
        }

        /// <summary>
        /// 隐藏报表插入列
        /// </summary>
        /// <param name="tableId"></param>
        /// <param name="columnName"></param>
        protected void HideColumnInReportTable(int tableId, string columnName)
        {
            PluginHelper.DoAction(PluginHelper.ActionType.HideColumnInReportTable, new KeyValuePair<int, string>(tableId, columnName));
        }

        /// <summary>
        /// 添加参与保存的参数
        /// </summary>
        /// <param name="extras"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="group"></param>
        protected Extra AddValue<T>(Extras extras, string key, string name, T value, string group = null)
        {
            // Goes through InitSettings, so the key is registered for replay and an existing value
            // of the same type is kept.
            return InitSettings(extras, key, name, value, group);
        }

        /// <summary>
        /// 添加参与数据保存的参数
        /// </summary>
        /// <param name="extras"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="group"></param>
        protected void SetValue<T>(Extras extras, string key, string name, T value, string group = null)
        {
            bool needAdd;
            // Unlike InitSettings, this always overwrites value, name and group, performs no enum
            // conversion and registers nothing for replay. An empty group falls back to Id.
            var extra = SafeGetExtra(extras, key, name, string.IsNullOrEmpty(group) ? Id : group, out needAdd);
            extra.Value = value;
            if (needAdd)
            {
                // The extra is added only after its value is set.
                extras.Add(extra);
            }
        }

        private Extra SafeGetExtra(Extras extras, string key, string name, string group, out bool needAdd)
        {
            // An existing extra is reused. Its name and group are replaced either way, and needAdd
            // tells the caller whether the extra still has to be added.
            var extra = extras[key];
            if (extra == null)
            {
                extra = new Extra { Key = key };
                needAdd = true;
            }
            else
            {
                needAdd = false;
            }
            extra.Name = name;
            extra.Group = @group;
            return extra;
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        protected T GetValue<T>(PluginData data, string key, T defValue)
        {
            return GetValue(data.Package.Chromatogram.Extras, key, defValue);
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="extras"></param>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        protected T GetValue<T>(Extras extras, string key, T defValue)
        {
            var extra = extras[key];
            if (extra == null)
            {
                return defValue;
            }
            // This is a direct cast: a stored value of another type throws InvalidCastException,
            // and a stored null throws when T is a value type.
            return (T)extra.Value;
        }

        /// <summary>
        /// 获取所有通道
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected IEnumerable<Channel> GetChannels(PluginData data)
        {
            return data.Package.Chromatogram.Channels;
        }

        /// <summary>
        /// 获取指定通道
        /// </summary>
        /// <param name="data"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        protected Channel GetChannel(PluginData data, string channelName)
        {
            return data.Package.Chromatogram.Channels.FirstOrDefault(a => a.Name == channelName);
        }

        /// <summary>
        /// 获取正常峰
        /// </summary>
        /// <param name="data"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        protected IEnumerable<Peak> GetPeaks(PluginData data, string channelName)
        {
            var channel = GetChannel(data, channelName);
            if (channel != null)
            {
                return channel.Peaks;
            }
            // A missing channel yields null rather than an empty sequence, so callers must check
            // the result.
            return null;
        }

        /// <summary>
        /// 设置描述
        /// </summary>
        /// <param name="extras"></param>
        /// <param name="description"></param>
        protected void SetDescription(Extras extras, string description)
        {
            // Uses the fixed key "Description"; with a null group the entry is grouped under Id.
            SetValue(extras, "Description",
                "Description", description, null);
        }
        #endregion

    }

    /// <summary>
    /// 资源枚举转换类
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        /// <summary>
        /// Static, so one resource manager serves every ResourceEnumConverter instance.
        /// </summary>
        public static ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Convert value to specified destination type using resource manager.
        /// Default culture used if not explicitly specified.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (ResourceManager == null)
            {
                // Without a resource manager the value is returned unconverted, even when a string
                // was requested.
                return value;
            }

            var result = string.Empty;

            if (value is Enum && destinationType == typeof(string))
            {
                // Looks up "<EnumType>_<Member>" in the requested culture, e.g. "Mode_Fast" for
                // Mode.Fast.
                result = ResourceManager.GetString(
                    String.Format("{0}_{1}", value.GetType().Name, value),
                    culture);
            }

            // A missing or empty resource falls back to the default enum formatting.
            if (!String.IsNullOrEmpty(result))
            {
                return result;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type"></param>
        public ResourceEnumConverter(Type type) : base(type) { }
    }

    /// <summary>
    /// Description Attribute 枚举的自定义转义类
    /// </summary>
    public class DescriptionEnumConverter : EnumConverter
    {
        /// <summary>
        /// Convert value to specified destination type using the member's Description attribute.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var result = string.Empty;

            if (value is Enum && destinationType == typeof(string))
            {
                var type = value.GetType();
                // GetName returns null for values that match no single member, such as combined
                // flags; these use the base conversion.
                var memName = Enum.GetName(type, value);
                if (memName != null)
                {
                    var fieldInfo = type.GetField(memName);
                    if (fieldInfo != null)
                    {
                        var attribute = Attribute.GetCustomAttribute(fieldInfo,
                                                     typeof(DescriptionAttribute))
                                 as DescriptionAttribute;
                        if (attribute != null)
                        {
                            result = attribute.Description;
                        }
                    }
                }
            }

            // An absent or empty Description also falls back to the base conversion.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type"></param>
        public DescriptionEnumConverter(Type type) : base(type) { }
    }
}
