/*
 * Exposes selected instrument parameters as typed properties and events. As a TdsDirectParamsSet
 * it admits parameters in the Special or Observe category, plus the idle, progress and version
 * parameters. It uses each original parameter itself rather than a copy and reads and writes its
 * Measured value directly. Each property change on an admitted parameter is dispatched by
 * parameter id to a typed event such as StageChanged or ProgressChanged. The change is also raised
 * as PropertyChanged when a property of the same name exists.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Periphery.TDS2
{
    public class TdsState : TdsDirectParamsSet
    {
        public TdsState()
        {
            // Names of the public properties of the runtime type, used to forward only those
            // parameter changes whose id matches a property.
            _props = GetType().GetProperties().Select(p => p.Name).ToArray();
        }

        protected override bool ParamsFilter(Param param)
        {
            return param.Info.Category.HasFlag(ParamCategory.Special) ||
                   param.Info.Category.HasFlag(ParamCategory.Observe) ||
                   param.Id.ParamId == TdsState.IdleParam ||
                   param.Id.ParamId == TdsState.ProgressParam ||
                   param.Id.ParamId == TdsState.VersionParam;
        }

        /// <summary>
        /// Returning the original makes this set share the instrument's parameter objects, so the
        /// getters and setters act on live values.
        /// </summary>
        protected override Param CreateParam(Param originalParam)
        {
            return originalParam;
        }

        protected override void OnParamAdded(Param param, Param originalParam)
        {
            base.OnParamAdded(param, originalParam);
            // Subscribes on the original, which is the same object CreateParam returned, so the
            // changes arrive from the instrument's own parameter.
            originalParam.PropertyChanged += ParamPropertyChanged;
        }

        protected override Func<object> GetGetter(Param param, Param originalParam)
        {
            return () => originalParam.Measured;
        }

        protected override Action<object> GetSetter(Param param, Param originalParam)
        {
            return o => originalParam.Measured = o;
        }

        private readonly string[] _props;

        /// <summary>
        /// Reacts to any property change on the parameter, not only Measured, and reads the current
        /// value through the typed property before raising the matching event.
        /// </summary>
        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var p = sender as Param;
            if (p == null)
                return;

            switch (p.Id.ParamId)
            {
                case StageParam:
                    RaiseStageChanged(Stage, p);
                    break;

                case ArmOperParam:
                    RaiseArmOperChnaged(ArmOper, p);
                    break;

                case IdleParam:
                    RaiseIdleChanged(Idle);
                    break;

                case ProgressParam:
                    RaiseProgressChanged(PRGP);
                    break;

                case StageTimeParam:
                    RaiseStageTimeChanged(CST);
                    break;
                case VersionParam:
                    RaiseVersionChanged(Version);
                    break;
            }

            // PropertyChanged is raised only for ids that match a property name, such as Stage or
            // CST; exceptions from its listeners are swallowed so they do not escape this handler.
            if (_props.Any(property => property == p.Id.ParamId))
            {
                try
                {
                    RaisePropertyChanged(p.Id.ParamId);
                }
                catch
                {
                }
            }
        }

        private const string ProgressParam = "PRGP";
        private const string StageParam = "Stage";
        private const string StageTimeParam = "CST";
        private const string ArmOperParam = "ArmOper";
        private const string IdleParam = "Idle";
        private const string VersionParam = "Version";

        /// <summary>
        /// Turn enum values into their text form for the event arguments.
        /// </summary>
        private static readonly TypeConverter StageConverter = TypeDescriptor.GetConverter(typeof(TdsInstrumentStage));
        private static readonly TypeConverter ArmOperConverter = TypeDescriptor.GetConverter(typeof(ArmOper));

        public int PRGP
        {
            get { return GetValue<int>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        /// <summary>
        /// Stored as an int and cast on read and write; ArmOper is held the same way.
        /// </summary>
        public TdsInstrumentStage Stage
        {
            get { return (TdsInstrumentStage) GetValue<int>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), (int) value); }
        }

        public double CST
        {
            get { return GetValue<double>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public ArmOper ArmOper
        {
            get { return (ArmOper)GetValue<int>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), (int)value); }
        }

        public int ArmState
        {
            get { return GetValue<int>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public bool Idle
        {
            // The stored flag is the opposite of Idle: a stored true reads as not idle, and
            // setting Idle to true stores false.
            get { return !GetValue<bool>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), !value); }
        }

        public string Version
        {
            get { return GetValue<string>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public int Model
        {
            get { return GetValue<int>(MethodBase.GetCurrentMethod()); }
            set { SetValue(MethodBase.GetCurrentMethod(), value); }
        }

        public event Action<TdsState, TdsInstrumentStage, string, Param> StageChanged;

        /// <summary>
        /// Passes the enum, its text from StageConverter and the parameter itself, from which
        /// TdsDevice reads the measured text.
        /// </summary>
        protected virtual void RaiseStageChanged(TdsInstrumentStage stage, Param param)
        {
            var handler = StageChanged;
            if (null != handler)
                handler(this, stage, StageConverter.ConvertToString(stage), param);
        }

        public event Action<TdsState, double> StageTimeChanged;
        public event Action<TdsState, ArmOper, string, Param> ArmOperChnaged;

        protected virtual void RaiseArmOperChnaged(ArmOper armOper, Param param)
        {
            var handler = ArmOperChnaged;
            if(handler != null)
                handler(this, armOper, ArmOperConverter.ConvertToString(armOper), param);
        }

        public event Action<TdsState, bool> IdleChanged;

        protected virtual void RaiseIdleChanged(bool idle)
        {
            var handler = IdleChanged;
            if (null != handler)
                handler(this, idle);
        }

        public event Action<TdsState, int> ProgressChanged;

        protected virtual void RaiseProgressChanged(int arg2)
        {
            var handler = ProgressChanged;
            if (null != handler)
                handler(this, arg2);
        }

        protected virtual void RaiseStageTimeChanged(double arg2)
        {
            var handler = StageTimeChanged;
            if (null != handler)
                handler(this, arg2);
        }

        public event Action<TdsState, string> VersionChanged;

        protected virtual void RaiseVersionChanged(string version)
        {
            var handler = VersionChanged;
            if (null != handler)
                handler(this, version);
        }
    }
}
