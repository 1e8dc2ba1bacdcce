/*
 * Runs the autosampler plugin for the AS2M, AS2M classic, AS3D and AS3DU device types. The
 * constructor creates the Sequence, Mode and Settings controls and publishes the first two to
 * AS2MCommands. SetName derives the display name and settings visibility from the configured type,
 * both on Init and again whenever the device reports its configuration through
 * ProcessDataFromPeriphery. For each analysis, Compile(model, out vial) prepares the current vial
 * with the host and turns the selected method into bytes through Compiler. Pausing is shared
 * state: Pause and Resume flip IsPaused, which ProcessPause polls on the running thread and which
 * the stop handler clears.
 */
using Welnovel.Controls.Common;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.UserControls;
using Welnovel.Panel.Periphery.Common;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Welnovel.Panel.Periphery.AS2M.Properties;
using Settings = Welnovel.Panel.Periphery.AS2M.UserControls.Settings;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace Welnovel.Panel.Periphery.AS2M
{
    // Inside Welnovel.* the bare name Logger binds to the namespace Welnovel.Logger; the plugin logs through ASCommon's Logger.
    using Logger = Welnovel.Panel.Periphery.ASCommon.Logger;
    public class AS2MPlugin : ASCommonPlugin<AS2Model, AS2MStage>, IPauseablePeripheryPlugin, INotifyPropertyChanged
    {
        private readonly Settings _settings;
        private bool _isSettingsVisible;

        /// <summary>
        /// Any failure while building the controls is logged and rethrown, so construction fails
        /// instead of returning a plugin without its controls.
        /// </summary>
        public AS2MPlugin()
            : base(() => new AS2Model(), "Mulder", "AS2M")
        {
            try
            {
                Enums.AddResourceManager(Properties.Resources.ResourceManager);

                AS2MCommands.Sequence = new Sequence();
                AS2MCommands.Mode = new Mode();
                _settings = new Settings();

                Controls.Add(AS2MCommands.Sequence);
                Controls.Add(AS2MCommands.Mode);
                Controls.Add(_settings);
                AutoNextAnalyse = true;
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "public AS2MPlugin()");
                throw;
            }
        }

        #region Test

        public void BuildTextMethod(AS2Model model)
        {
            // Test helper: it always uses the first method and vial number "1".
            var method = model.GetMethod(0);
            Clipboard.SetText(GetText((AS2MMethod)method, "1"));
        }

        public string GetText(AS2MMethod method, string vialNumber)
        {
            // The text is built synchronously on the UI dispatcher thread, so a caller on a worker
            // thread, such as Compile(model, out vial), waits until it is ready. For vial "1" the
            // first line is the plugin Name in square brackets, followed by the syringe line, the
            // vial line and the method's own text.
            return Application.Current.Dispatcher.Invoke(
                new Func<string>(() =>
                {
                    var sb = new StringBuilder();
                    sb.AppendLine(string.Format("[{0}]", Name));
                    sb.AppendLine(string.Format(Resources.AS2MPlugin_GetText__Шприц___0_, method.Parameters.Syringe.Name));

                    sb.AppendLine(string.Format(Resources.AS2MPlugin_GetText__Виала___0_, vialNumber));
                    sb.AppendLine(method.ToString());
                    return ASStatic.ToString(sb);
                })) as string;
        }

        #endregion Test

        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Init()
        {
            try
            {
                SetName();
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "public override void Init()");
                throw;
            }
        }

        [Localizable(false)]
        private void SetName()
        {
            try
            {
                // AS2M and AS2MClassic hide the settings panel, while AS3D and AS3DU show it; that
                // flag later decides whether the model's own start channel is used. Types not
                // listed here keep the previous Name and settings flag.
                switch (ASStatic.Config.ASType)
                {
                    case ASType.AS2M:
                        Name = Resources.ASType_AS2M;
                        SetSettingsVisibility(Visibility.Collapsed);
                        break;

                    case ASType.AS2MClassic:
                        // The classic name includes the vial count, which the device can update
                        // through ProcessDataFromPeriphery before SetName runs again.
                        Name = String.Format(Resources.ASType_AS2M18,ASStatic.Config.CountVials);
                        SetSettingsVisibility(Visibility.Collapsed);
                        break;

                    case ASType.AS3D:
                        Name = Resources.ASType_AS3D;
                        SetSettingsVisibility(Visibility.Visible);
                        break;

                    case ASType.AS3DU:
                        Name = Resources.ASType_AS3DU;
                        SetSettingsVisibility(Visibility.Visible);
                        break;
                }

                // The mode title is the default title, a space and the name just chosen, so it
                // follows every rename.
                AS2MCommands.Mode.Title = string.Format(string.Format("{0} {1}", Mode.DefTitle, Name));
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "private void SetName()");
                throw;
            }
        }
        private void SetSettingsVisibility(Visibility visibility)
        {
            // The flag changes at once on the calling thread, while the control's Visibility is
            // queued to the dispatcher, so the start-channel logic sees the new value before the
            // UI does.
            _isSettingsVisible = visibility == Visibility.Visible;

            ASStatic.Dispatcher.BeginInvoke((Action)(() =>
            {
                _settings.Visibility = visibility;
            }));
        }

        /// <summary>
        /// Обработка команды стоп
        /// </summary>
        /// <param name="intern">Внутреннняя команда системы</param>
        protected override void ProcessStopSequence(bool intern)
        {
            try
            {
                // A stop that does not come from inside the system also sends the default stop
                // command to the device.
                if (!intern)
                {
                    SendDefaultStop();

                }
                // Clearing the pause lets a ProcessPause loop on the running thread exit.
                IsPaused = false;
                if (_runningModel == null)
                    return;
                // Vial states are reset only when a model is running; the flag passed is true for
                // stops that did not come from inside the system.
                _runningModel.ResetAllVialsState(!intern);
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "protected override void ProcessStopSequence(bool intern)");
                throw;
            }
        }

        /// <summary>
        /// Получение номера стартового канала
        /// </summary>
        /// <param name="startChannel"></param>
        /// <returns></returns>
        protected override int GetStartChannel(int startChannel)
        {
            return GetStartChannel(startChannel, _runningModel);
        }

        /// <summary>
        /// Получение номера стартового канала для модели
        /// </summary>
        /// <param name="startChannel"></param>
        /// <returns></returns>
        protected int GetStartChannel(int startChannel, AS2Model model)
        {
            // Only when the settings panel is shown (AS3D, AS3DU) is the start channel taken from
            // the model. Example: a passed value of 2 with model.ChannelStart 3 gives 3 on AS3D
            // but 2 on AS2M.
            if (!_isSettingsVisible || model == null)
                return startChannel;
            return model.ChannelStart;
        }

        /// <summary>
        /// Компиляция из каждого конкретного плагина
        /// </summary>
        /// <returns></returns>
        public byte[] Compile()
        {
            // Sets the sample vial to 1 and compiles the first method of the edited Model from
            // channel 1, whatever the current vial is.
            ASStatic.SampleVial = 1;
            return Compiler.CompileToByteArray((AS2MMethod)Model.Methods.First(), true,  1);
        }

        protected override byte[] Compile(AS2Model model, out ASVial vial)
        {
            try
            {
                // The method is chosen by CurrentAnalysis and the vial is the model's current one;
                // the out parameter is assigned before any early return.
                var method = model.GetMethod(CurrentAnalysis) as AS2MMethod;
                var currentVial = model.CurrentVial;
                vial = currentVial;
                // A disabled vial, or a refusal from the host's PrepareAnalysis, returns null
                // instead of bytes.
                if (!currentVial.IsEnabled)
                    return null;
                // The start channel computed here goes only to PrepareAnalysis; the byte code
                // itself is compiled with model.ChannelStart.
                var startChannel = GetStartChannel(StartChannel, model);
                var numberVial = currentVial.VialNumber.ToString(CultureInfo.InvariantCulture);
                var text = GetText(method, numberVial);
                var vialNumber = new VialInfo { Number = numberVial, ModeText = text };
                if (!ASStatic.Host.PrepareAnalysis(this, currentVial.SampleInfo, startChannel, vialNumber, true, null))
                    return null;

                // The vial numbers are stored as bytes in shared static state before the method is
                // compiled, in the same order that Compile() uses.
                ASStatic.SampleVial = (byte)vial.VialNumber;
                ASStatic.SampleVial2 = (byte)model.CurrentVial.VialNumber2;

                return Compiler.CompileToByteArray(method, true, model.ChannelStart);
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "protected override byte[] Compile(AS2Model model, out ASVial vial)");
                throw;
            }
        }

        protected override StartChannels GetStartChannels()
        {
            // Without the settings panel the base class decides; otherwise the running model's
            // start channel is converted.
            if (!_isSettingsVisible)
                return base.GetStartChannels();
            return ConvertStartChannel(_runningModel.ChannelStart);
        }

        protected override void BeforeSendStart()
        {
            var sType = ASStatic.Config.ASType;
            // For AS2M and AS2M classic the calling thread is blocked for a fixed 10706 ms before
            // the start is sent; the other types continue at once.
            if (sType == ASType.AS2MClassic || sType == ASType.AS2M)
                Thread.Sleep(10706);
        }

        #region Pause

        protected override void ProcessPause(AS2Model model)
        {
            try
            {
                var method = model.GetMethod(CurrentAnalysis) as AS2MMethod;
                // The current vial is marked Paused only when the method resolves to an AS2MMethod
                // and a pause is actually requested.
                if (method != null)
                {
                    var vial = model.CurrentVial;
                    if (vial != null && IsPaused)
                        vial.State = ASVial.ProcessingState.Paused;
                }

                // Polls every 100 ms, blocking this thread until Resume or ProcessStopSequence
                // clears IsPaused.
                while (IsPaused)
                {
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "protected override void ProcessPause(AS2Model model)");
                throw;
            }
        }

        private bool _isPaused;

        public bool IsPaused
        {
            get { return _isPaused; }
            private set
            {
                _isPaused = value;
                // Each change is pushed to every control that implements IPausedControl; other
                // controls are skipped.
                ProcessAllControls(con =>
                {
                    var paused = con as IPausedControl;
                    if (paused == null)
                        return;
                    paused.IsPaused = _isPaused;
                }, false);
            }
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            try
            {
                IsPaused = false;
                // The pause is cleared even when no model is running; that case is only logged.
                if (_runningModel == null)
                {
                    Logger.ErrWrite("Resume без старта", "public void Resume()");
                    return;
                }
                // On resume the analysis count is recomputed from the running model.
                AnalysesCount = _runningModel.GetCountAnalyses();
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, " public void Resume()");
                throw;
            }
        }

        #endregion Pause

        #region PP3

        protected override void ProcessDataFromPeriphery(byte[] data)
        {
            try
            {
                // Packet layout as read here: byte 0 must be 1 and byte 1 is the sub-number. Bytes
                // 2 and 3 are read only when at least 4 bytes arrive and give the vial count and
                // the maximum vial depth. Byte 4 gives CountSlivVials, and bytes 5 and 6 form PP3
                // only when at least 7 bytes arrive.
                if (!data.Any())
                    return;

                var config = ASStatic.Config;

                if (data[0] == 1 && data.Length > 1)
                {
                    config.SetSubNumber(data[1]);

                    if (data.Length > 3)
                    {
                        config.CountVials = data[2];
                        config.MaxVialDepth = data[3];

                        if (data.Length > 4)
                        {
                            config.CountSlivVials = data[4];
                            if (data.Length > 6)
                            {
                                // PP3 is a little-endian 16-bit value, with byte 6 as the high
                                // byte, divided by 10000. Example: byte 5 = 0x10 and byte 6 = 0x27
                                // give 0x2710 = 10000, so PP3 = 1.0.
                                ASStatic.PP3 = ((data[6] << 8) | (data[5])) / 10000.0;
                            }
                        }
                    }

                    // The special-edition flag is true only for AS2MClassic with 19 to 23 vials.
                    // It is recomputed on every packet that starts with 1, even when the packet
                    // carries no vial count.
                    config.IsSpecialEdition2M = (config.ASType == ASType.AS2MClassic) && (config.CountVials > 18) && (config.CountVials < 24);

                    // Renaming here lets the classic display name pick up the newly reported vial
                    // count.
                    SetName();
                }
            }
            catch (Exception ex)
            {
                // Parse errors are logged with a hex dump of the packet and are not rethrown,
                // unlike the other handlers in this class.
                Logger.ErrWrite(String.Format("Ошибка разбора [{0}],{1} ", ASStatic.ToHex(data), ex), "protected override void ProcessDataFromPeriphery(byte[] data)");
            }
        }

        #endregion PP3

        [Localizable(false)]
        public override bool CheckSupport(string id)
        {
            // Support is an exact match against four identifier strings.
            return id == "10 4" || id == "10 1" || id == "10 5" || id == "10 11";
        }

        public override bool CanStartSequence(string state)
        {
            try
            {
                // A null state checks the model being edited; any other state text is decoded into
                // a fresh model, and that model is checked.
                if (state == null)
                    return CanStartSequence(Model);

                var model = new AS2Model();
                model.LoadFromBase64String(state);
                return CanStartSequence(model);
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "public override bool CanStartSequence(string state)");
                throw;
            }
        }

        private bool CanStartSequence(AS2Model model)
        {
            try
            {
                // A model can start only when it reports no errors.
                var res = !model.HaveAnyErrors;

                return res;
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "private bool CanStartSequence(AS2Model model)");
                throw;
            }
        }
    }

    /// <summary>
    /// Turns enum values into display text by looking up the resource key TypeName_Value; for
    /// example, ASType.AS2M becomes the key ASType_AS2M. If the value is not an enum, the target is
    /// not string, or the resource is missing or empty, the base EnumConverter result is returned.
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        public ResourceEnumConverter(Type type)
            : base(type)
        {
        }

        [Localizable(false)]
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string result = string.Empty;

            if (value is Enum && destinationType == typeof(string))
            {
                result = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}", value.GetType().Name, value));
            }

            if (!string.IsNullOrEmpty(result))
                return result;

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
