using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Analytic31.CommonClasses;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Welnovel.PeripheryPlugin.Common.Properties;

namespace Welnovel.PeripheryPlugin.Common
{

    public abstract class BasePeripheryMethod : BasePropertyChanged
    {
        #region Names

        private string _id;

         public const string NameStr = "Name";


        #endregion

        /// <summary>
        /// Holds getter/setter pairs keyed by name; saving and loading cover only what has been
        /// registered here.
        /// </summary>
        private readonly UniversalStorage _storage = new UniversalStorage();
        protected readonly List<Rule> _rules = new List<Rule>();
        public event Action<object, List<StateParameterInfo>> ParametersIsChecked;

        public event Action<BasePeripheryMethod> OnMethodChanged;
        private string _name;

        public event Action<BasePeripheryMethod> OnInit;

        protected BasePeripheryMethod()
        {
            Stages = new ObservableCollection<Stage>();
            // Every new instance gets a fresh GUID in braced "B" format as its Id. Loading stored
            // data can overwrite it through the "Id" entry registered below.
            Id = Guid.NewGuid().ToString("B");
            // GetBaseMethodName is called here, in the base constructor, so an override runs
            // before the derived constructor has set its own fields.
            _storage.Register(NameStr, () => Name, a => Name = a as string, GetBaseMethodName());
            _storage.Register("Id", () => Id, a => Id = a as string, null);
        }


        /// <summary>
        /// Получить название для настроек методики
        /// </summary>
        protected virtual string GetBaseMethodName()
        {
            return "Метод";
        }

        /// <summary>
        /// Produces ids in the same braced GUID format that the constructor uses.
        /// </summary>
        public static string CreateID()
        {
            return Guid.NewGuid().ToString("B");
        }


        [DataMember]
        public string Id
        {
            get { return _id; }
            set
            {
                // The event is raised on every assignment, even when the value is unchanged.
                _id = value;
                OnPropertyChanged("Id");
            }
        }

       [DataMember]
        public string Name
        {
            // The getter maps null to empty, but the setter compares against the raw field. So
            // setting "" while the field is null still counts as a change and raises the event.
            get { return _name ?? string.Empty; }
            set
            {
                if (_name == value) return;
                var new_value = value;
                var old_value = _name;
                _name = value;
                // Both the old and new values are passed to the BasePropertyChanged overload, with
                // old possibly null.
                OnPropertyChanged(NameStr, old_value, new_value);
            }
        }

        /// <summary>
        /// Для обратной совместимости
        /// </summary>
        protected List<Stage> StageList { get; set; }

        [DataMember]
        public ObservableCollection<Stage> Stages { get; protected set; }

        protected virtual void AddArrayType(Type type)
        {
            _storage.AddArrayType(type);
        }

        protected void AddStorageItem(string name, Func<object> getter, Action<object> setter, object defaultValue = null)
        {
            _storage.Register(name, getter, setter, defaultValue);
        }

        public string ToBase64String()
        {
            // Serializes all registered items through the storage's string form; FromBase64String
            // reads that same form back.
            return _storage.SaveToString();
        }

        public void FromBase64String(string value)
        {
            _storage.LoadFromString(value);
        }

        public MemoryStream ToMemoryStream()
        {
            // The caller owns the returned stream. Its position is not reset here after
            // SaveToStream, so rewind it before reading if needed.
            var stream = new MemoryStream();
            _storage.SaveToStream(stream);
            return stream;
        }
        public byte[] ToArray()
        {
            return _storage.SaveToArray(new string[0]);
        }

        public void FromArray(byte[] ar)
        {
            _storage.LoadFromArray(ar);
        }

        public void FromStream(Stream stream)
        {
            _storage.LoadFromStream(stream,true);
        }

        /// <summary>
        /// Throws PeripheryException when at least one rule on an active stage reports Error. Rules
        /// whose info is null are skipped: non-property rules, rules whose object is not a Stage,
        /// and rules on inactive stages. Other states pass.
        /// </summary>
        public virtual void CheckRules()
        {
            var errors = new StringBuilder();
            foreach (var rule in _rules)
            {
                var parameterInfo = rule.GetStateParameterInfo(false);
                if (parameterInfo == null) continue;
                if (parameterInfo.State != ParameterInfoStates.Error) continue;
                // Uses the rule's tooltip, or the state name when the tooltip is empty.
                errors.AppendLine(string.IsNullOrEmpty(parameterInfo.ToolTip) ? parameterInfo.State.ToString() : parameterInfo.ToolTip);
            }

            if (errors.Length != 0)
            {
                throw new PeripheryException(Resources.Method_CheckRules_Incorrect_sampler_method);
            }
        }

        protected void ClearRules()
        {
            _rules.Clear();
        }


        protected T AddToStages<T>(T stage, int? position = null) where T : Stage
        {
            // The stage Id is the count before adding, and it also keys the stage in storage, so
            // the same order of AddToStages calls gives the same keys. With a position the Id can
            // differ from the list index. Example: stages with Ids 0 and 1, then one inserted at
            // position 0, gets Id 2 at index 0.
            stage.Id= Stages.Count;
            _storage.RegisterObject(stage, stage.Id.ToString());
            // A position equal to Count appends, and a position greater than Count falls back to
            // Add. A negative position reaches Insert as is.
            if (position != null && position.Value <= Stages.Count)
            {
                Stages.Insert(position.Value, Subscribe(stage));
            }
            else
            {
                Stages.Add(Subscribe(stage));
            }

            return stage;
        }

        protected T Subscribe<T>(T obj) where T : INotifyPropertyChanged
        {
            // Removing the handler before adding it keeps a twice-subscribed object from firing
            // the handler twice.
            obj.PropertyChanged -= OnSubObjectPropertyChanged;
            obj.PropertyChanged += OnSubObjectPropertyChanged;
            return obj;
        }

        protected void AddRule(Rule rule)
        {
            _rules.Add(rule);
        }

        public override string ToString()
        {
            return Name;
        }

        protected void AddAutoCorrectMinMaxRule<T>(object obj, string propertyName, Func<T> min, Func<T> max, Func<bool> isInvalidConfig) where T : IComparable
        {
            // The rule gets no tooltip and is flagged AutoCorrect, so CheckAutoCorrectParameters
            // will run it.
            var rule = new MinMaxRule<T>(obj.GetType().GetProperty(propertyName), obj, min, max, isInvalidConfig, null)
            {
                AutoCorrect = true
            };

            AddRule(rule);
        }

        protected void AddMinMaxRule<T>(object obj, string propertyName, Func<T> min, Func<T> max, Func<bool> isInvalidConfig, Func<string> toolTip = null) where T : IComparable
        {
            // GetProperty returns null when no public property has this name, and that null is
            // passed to the rule as is.
            var property = obj.GetType().GetProperty(propertyName);

            // The default tooltip is a lambda, so min and max are read each time the tooltip is
            // built, not when the rule is added.
            toolTip = toolTip ?? (() => string.Format(Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, min(), max()));

            AddRule(new MinMaxRule<T>(property, obj, min, max, isInvalidConfig, toolTip));
        }

        protected void AddMinMaxRuleEx<T>(object obj, string propertyName, Func<T> value, Func<T> min, Func<T> max, Func<bool> isInvalidConfig, Func<string> toolTip = null) where T : IComparable
        {
            var property = obj.GetType().GetProperty(propertyName);
            AddRule(new MinMaxRuleEx<T>(property, obj, value, min, max, isInvalidConfig, toolTip));
        }

        protected void AddLimitRule<T>(object obj, string propertyName, ParameterInfoStates state, Func<T, bool> limit, Func<bool> isInvalidConfig, Func<string> toolTip = null)
        {
            var property = obj.GetType().GetProperty(propertyName);
            AddRule(new LimitRule<T>(property, obj, state, limit, isInvalidConfig, toolTip));
        }

        protected void AddValueRule<T>(object obj, string propertyName, ParameterInfoStates state, Func<T, T> value, Func<bool> isInvalidConfig, bool autoCorrect = false, Func<string> toolTip = null)
        {
            var property = obj.GetType().GetProperty(propertyName);
            AddRule(new ValueRule<T>(property, obj, state, value, isInvalidConfig, toolTip) { AutoCorrect = autoCorrect });
        }

        protected void AddListRule<T>(object obj, string propertyName, Func<T[]> list, Func<bool> isInvalidConfig, Func<string> toolTip = null)
        {
            var property = obj.GetType().GetProperty(propertyName);
            AddRule(new ListRule<T>(property, obj, list, isInvalidConfig, toolTip));
        }

        protected void AddConditionRule(object obj, string propertyName, Func<bool> condition, Func<bool> isInvalidConfig, Func<string> toolTip = null)
        {
            var property = obj.GetType().GetProperty(propertyName);
            AddRule(new ConditionRule(property, obj, condition, isInvalidConfig, toolTip));
        }

        protected void CheckAutoCorrectParameters()
        {
            // Only rules flagged AutoCorrect are checked. ToArray takes a snapshot before the
            // loop, so the loop runs over the rules present at that moment.
            var rules = _rules.Where(a => a.AutoCorrect);
            foreach (var rule in rules.ToArray())
            {
                rule.Check();
            }
        }

        public List<StateParameterInfo> CheckParameters(bool all)
        {
            // Takes a snapshot of the rules and drops null infos; with all false, that includes
            // rules on inactive stages. Subscribers receive the same list that is returned.
            var parameterInfos = _rules.ToArray().Select(rule => rule.GetStateParameterInfo(all)).Where(info => info != null).ToList();
            OnParametersIsChecked(parameterInfos);
            return parameterInfos;
        }

        protected void CorrectAll()
        {
            // Passing true also includes inactive stages. Every returned info goes to Correct,
            // whatever its state.
            var infos = CheckParameters(true);
            foreach (var info in infos)
            {
                Correct(info);
            }
        }

        /// <summary>
        /// Empty by default; derived methods override it.
        /// </summary>
        public virtual void CheckAllAndCorrect()
        {
            
        }

        void OnParametersIsChecked(List<StateParameterInfo> parameterInfos)
        {
            var handler = ParametersIsChecked;
            if (handler != null)
            {
                handler(this, parameterInfos);
            }
        }

        private void OnSubObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // OnMethodChanged is raised before the virtual hook, with the method itself as
            // argument rather than the changed stage.
            var handler = OnMethodChanged;
            if (handler != null) handler(this);
            SubObjectPropertyChanged(sender, e);
        }

        protected void CallOnInit()
        {
            var handler = OnInit;
            if (handler != null) handler(this);
        }
        protected virtual void SubObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public void Correct(ParameterInfo parameterInfo)
        {
            // Each PropertyRule that IsBelong matches is corrected, so more than one rule may act
            // on the same parameter.
            var rules = _rules.Where(a => a is PropertyRule).Cast<PropertyRule>();
            foreach (var rule in rules)
            {
                if (rule.IsBelong(parameterInfo))
                {
                    rule.Correct();
                }
            }
        }
    }
}
