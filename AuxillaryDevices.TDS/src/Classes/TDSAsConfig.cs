/*
 * Declares the configurable stages of a device method, the method that groups them, the model that
 * manages vials, a parameter frame and the enums that number them. Each stage class builds its
 * typed parameters in its constructor, and each parameter is tagged with a MethodParamId.
 * TDSMethod files every stage instance under a MethodType while it is being constructed, and
 * setting Type shows only that type's stages. TDSModel keeps vial event subscriptions current,
 * turns a running analysis index into a method and a position within a vial, and checks vial
 * numbers against the configured vial count.
 */
namespace Welnovel.Panel.Periphery.TDS.Classes
{
    using ASCommon;
    using Microsoft.Win32;
    using Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using Welnovel.Common.CadrWrapper;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Specialized;

    #region TDSParameters
    /// <summary>
    /// General stage that holds the temperatures of the line and the crane, the gas choices,
    /// Impermeability and the reserve-tube flag. IsSpecialParams is set on it and on no other stage
    /// here.
    /// </summary>
    public class TDSParameters : TDSStage
    {
        public Parameter<double> LineTemp { get; private set; }
        public Parameter<double> CraneTemp { get; private set; }
        public Parameter<TDSGases> GasCarierType { get; private set; }
        public Parameter<TDSGasesBlowdown> GasBlowdownType { get; private set; }
        public Parameter<double> Impermeability { get; private set; }
        public Parameter<bool> UseReservTube { get; private set; }

        public TDSParameters()
        {
            Init(Properties.Resources.TDSParameters_TDSParameters_Общие_параметры , true, "{11F0ABE9-C2ED-49B6-A93F-66EDBF9B975A}");
            IsSpecialParams = true;
            // In each numeric CreateParameter call in this file, the first number lies between the
            // next two. Here 200.0 sits between 40.0 and LineMaxTemp, and 10.0 sits between 0.0
            // and 200.0 in the next class.
            CraneTemp = CreateParameter( Properties.Resources.TDSParameters_TDSParameters_Температура_крана, 200.0, 40.0, LineMaxTemp).SetId(MethodParamId.CraneTemp);
            LineTemp = CreateParameter( Properties.Resources.TDSParameters_TDSParameters_Температура_линии, 200.0, 40.0, LineMaxTemp).SetId(MethodParamId.LineTemp);
            // Both gas parameters default to He, which has the value 2 in each of the two gas
            // enums.
            GasCarierType = CreateParameter(Properties.Resources.TDSParameters_TDSParameters_Тип_газ_носителя, TDSGases.He).SetId(MethodParamId.GasCarierType);
            GasBlowdownType = CreateParameter(Properties.Resources.TDSParameters_TDSParameters_Тип_продувочного_газа, TDSGasesBlowdown.He).SetId(MethodParamId.GasBlowdownType);
            // Impermeability starts at its own lower value of 1.0, so its range runs from 1.0 to
            // 10.0.
            Impermeability = CreateParameter(Properties.Resources.TDSParameters_TDSParameters_Герметичность, 1.0, 1.0, 10.0).SetId(MethodParamId.Impermeability);
            UseReservTube = CreateParameter(Properties.Resources.TDSParameters_TDSParameters_Резервная_трубка, false).SetId(MethodParamId.UseReservTube);
        }
    }
    #endregion

    #region TDSPrepare
    /// <summary>
    /// Preparation stage with a carrier gas rate and a trap temperature.
    /// </summary>
    public class TDSPrepare : TDSStage
    {
        public Parameter<double> TrapTemp { get; private set; }
        public Parameter<double> GasCarierRate { get; private set; }

        public TDSPrepare()
        {
            Init(Properties.Resources.TDSPrepare_TDSPrepare_Подготовка, true, "{48725C2B-7562-4C9D-826F-71CFC7422437}");
            GasCarierRate = CreateParameter(Properties.Resources.TDSPrepare_TDSPrepare_Расход_газ_носителя__мл_мин, 10.0, 0.0, 200.0).SetId(MethodParamId.PrepareGasCarierRate);
            // Of all the stages this is the only range that goes below zero: the default is -10.0,
            // inside -30.0 to 35.0.
            TrapTemp = CreateParameter(Properties.Resources.TDSPrepare_TDSPrepare_Температура_ловушки, -10.0, -30.0, 35.0).SetId(MethodParamId.PrepareTrapTemp);
        }
    }
    #endregion

    #region TDSBlowdown
    /// <summary>
    /// TDSMethod uses this class twice, once as Blowdown for Analysis and once as
    /// ConditioningBlowdown for Conditioning. The two instances have the same parameter IDs.
    /// </summary>
    public class TDSBlowdown : TDSStage
    {
        public Parameter<double> SorbTemp { get; private set; }
        public Parameter<double> GasCarierRate { get; private set; }
        public Parameter<double> Time { get; private set; }

        public TDSBlowdown()
        {
            Init(Properties.Resources.TDSBlowdown_TDSBlowdown_Продувка, true, "{6D12BC2A-EE59-4614-990D-38B83FB40DAA}");
            // The upper limit comes from TubeMaxTemp, which the base TDSStage provides, so every
            // tube and trap temperature in these stages shares that ceiling.
            SorbTemp = CreateParameter(Properties.Resources.TDSPrepare_TDSPrepare_Температура_сорбционной_трубки, 40.0, 35.0, TubeMaxTemp).SetId(MethodParamId.BlowdownSorbTemp);
            GasCarierRate = CreateParameter(Properties.Resources.TDSCleanEx_TDSCleanEx_Расход_продувочного_газа, 20.0, 0.0, 200.0).SetId(MethodParamId.BlowdownGasCarierRate);
            Time = CreateParameter(Properties.Resources.TDSBlowdown_TDSBlowdown_Время__мин, 1.0, 0.0, 15.0).SetId(MethodParamId.BlowdownTime);
        }
    }
    #endregion

    #region TDSDesorbtion
    /// <summary>
    /// Desorption stage with a sorption tube temperature, a gas rate and a time. Its time can go up
    /// to 99.0, where Blowdown and Analyse allow 15.0.
    /// </summary>
    public class TDSDesorbtion : TDSStage
    {
        public Parameter<double> SorbTemp { get; private set; }
        public Parameter<double> GasCarierRate { get; private set; }
        public Parameter<double> Time { get; private set; }

        public TDSDesorbtion()
        {
            Init(Properties.Resources.TDSDesorbtion_TDSDesorbtion_Десорбция, true, "{6DBB10AB-5D22-414E-B2A5-74F5BC38AA11}");
            SorbTemp = CreateParameter(Properties.Resources.TDSPrepare_TDSPrepare_Температура_сорбционной_трубки, 250.0, 35.0, TubeMaxTemp).SetId(MethodParamId.DesorbtionSorbTemp);
            GasCarierRate = CreateParameter(Properties.Resources.TDSDesorbtion_TDSDesorbtion_Расход_продувочного_газа__мл_мин, 20.0, 0.0, 200.0).SetId(MethodParamId.DesorbtionGasCarierRate);
            Time = CreateParameter(Properties.Resources.TDSBlowdown_TDSBlowdown_Время__мин, 5.0, 0.0, 99.0).SetId(MethodParamId.DesorbtionTime);
        }
    }
    #endregion

    #region TDSAnalyse
    /// <summary>
    /// Analysis stage. FlowDivision is an int parameter, so its default and range are whole numbers
    /// from 0 to 100.
    /// </summary>
    public class TDSAnalyse : TDSStage
    {
        public Parameter<int> FlowDivision { get; private set; }
        public Parameter<double> HeatSpeed { get; private set; }
        public Parameter<double> TrapTemp { get; private set; }
        public Parameter<double> Time { get; private set; }

        public TDSAnalyse()
        {
            Init(Properties.Resources.TDSAnalyse_TDSAnalyse_Анализ, true, "{F610F4DD-6329-4887-8C35-50D29F9C0393}");
            TrapTemp = CreateParameter(Properties.Resources.TDSAnalyse_TDSAnalyse_, 250.0, 35.0, TubeMaxTemp).SetId(MethodParamId.AnalyseTrapTemp);
            // The heat speed ranges from 500.0 to 3000.0. The same setting in TDSTest is capped at
            // 2000.0.
            HeatSpeed = CreateParameter(Properties.Resources.TDSAnalyse_TDSAnalyse_Скорость_нагрева, 2000.0, 500.0, 3000.0).SetId(MethodParamId.AnalyseHeatSpeed);
            Time = CreateParameter(Properties.Resources.TDSBlowdown_TDSBlowdown_Время__мин, 2.0, 0.0, 15.0).SetId(MethodParamId.AnalyseTime);
            FlowDivision = CreateParameter(Properties.Resources.TDSAnalyse_TDSAnalyse_Деление_потока, 0, 0, 100).SetId(MethodParamId.AnalyseFlowDivision);
        }
    }
    #endregion

    #region TDSClean
    /// <summary>
    /// Clean stage of the Analysis method. Its time defaults to 0.0 and is allowed up to 1440.0.
    /// </summary>
    public class TDSClean : TDSStage
    {
        public Parameter<double> SorbTemp { get; private set; }
        public Parameter<double> GasCarierRate { get; private set; }
        public Parameter<double> Time { get; private set; }

        public TDSClean()
        {
            Init(Properties.Resources.TDSClean_TDSClean_Очистка, true, "{80596EAA-D8B8-47DE-8BC7-A11EA82DE038}");
            SorbTemp = CreateParameter(Properties.Resources.TDSPrepare_TDSPrepare_Температура_сорбционной_трубки, 250.0, 35.0, TubeMaxTemp).SetId(MethodParamId.CleanSorbTemp);
            GasCarierRate = CreateParameter(Properties.Resources.TDSDesorbtion_TDSDesorbtion_Расход_продувочного_газа__мл_мин, 50.0, 0.0, 200.0).SetId(MethodParamId.CleanGasCarierRate);
            Time = CreateParameter(Properties.Resources.TDSBlowdown_TDSBlowdown_Время__мин, 0.0, 0.0, 1440.0).SetId(MethodParamId.CleanTime);
        }
    }
    #endregion

    #region TDSCleanEx
    /// <summary>
    /// Trap-cleaning stage, used only by the Clean method type.
    /// </summary>
    public class TDSCleanEx : TDSStage
    {
        public Parameter<double> TrapTemp { get; private set; }
        public Parameter<double> GasBlowdownRate { get; private set; }
        public Parameter<double> Time { get; private set; }

        public TDSCleanEx()
        {
            Init(Properties.Resources.TDSCleanEx_TDSCleanEx_Очистка_ловушки, true, "{BF19E9B1-CFE7-461C-9FBC-B6AC3BA2500F}");
            TrapTemp = CreateParameter(Properties.Resources.TDSCleanEx_TDSCleanEx_Температура_ловушки, 300.0, 35.0, TubeMaxTemp).SetId(MethodParamId.CleanTrapTemp);
            GasBlowdownRate = CreateParameter(Properties.Resources.TDSCleanEx_TDSCleanEx_Расход_продувочного_газа, 30.0, 0.0, 200.0).SetId(MethodParamId.CleanBlowdownRate);
            // This time takes the CleanTime ID, which TDSClean.Time also uses.
            Time = CreateParameter(Properties.Resources.TDSBlowdown_TDSBlowdown_Время__мин, 10.0, 0.0, 1440.0).SetId(MethodParamId.CleanTime);
        }
    }
    #endregion

    #region TDSTest
    /// <summary>
    /// Trap test stage, used only by the TestClean method type. It combines a gas rate, a flow
    /// division, a heat speed, a trap temperature and a time.
    /// </summary>
    public class TDSTest : TDSStage
    {
        public Parameter<double> GasCarierRate { get; private set; }
        public Parameter<double> HeatSpeed { get; private set; }
        public Parameter<double> TrapTemp { get; private set; }
        public Parameter<int> FlowDivision { get; private set; }
        public Parameter<double> Time { get; private set; }

        public TDSTest()
        {
            Init(Properties.Resources.TDSTest_TDSTest_Тест_ловушки, true, "{E0D814E0-1E79-4001-A565-A03D39A0FACF}");
            GasCarierRate = CreateParameter(Properties.Resources.TDSPrepare_TDSPrepare_Расход_газ_носителя__мл_мин, 20.0, 0.0, 200.0).SetId(MethodParamId.TestGasCarierRate);
            FlowDivision = CreateParameter(Properties.Resources.TDSAnalyse_TDSAnalyse_Деление_потока, 0, 0, 100).SetId(MethodParamId.TestFlowDivision);
            // Here the default 2000.0 equals the upper bound, so the value can only be lowered
            // from its default.
            HeatSpeed = CreateParameter(Properties.Resources.TDSAnalyse_TDSAnalyse_Скорость_нагрева, 2000.0, 500.0, 2000.0).SetId(MethodParamId.TestHeatSpeed);
            TrapTemp = CreateParameter(Properties.Resources.TDSPrepare_TDSPrepare_Температура_ловушки, 250.0, 35.0, TubeMaxTemp).SetId(MethodParamId.TestTrapTemp);
            Time = CreateParameter(Properties.Resources.TDSBlowdown_TDSBlowdown_Время__мин, 10.0, 0.0, 1440.0).SetId(MethodParamId.TestTime);
        }
    }
    #endregion

    #region TDSMethod
    /// <summary>
    /// A method holds one set of stages for each MethodType, and at any moment only the set for the
    /// current Type is visible.
    /// </summary>
    public class TDSMethod : ASMethod<TDSStage>
    {
        /// <summary>
        /// When a vial's MethodId is set to this marker, TDSModel creates a new method and assigns
        /// it to that vial.
        /// </summary>
        public const string NewMethodString = "{39C25858-3479-477C-B742-476BFC4ABA2E}";

        public TDSParameters Parameters { get; private set; }
        public TDSParametersShort ConditioningParameters { get; private set; }
        public TDSParametersShort CleanParameters { get; private set; }
        public TDSParametersTest TestCleanParameters { get; private set; }
        public TDSPrepare Prepare { get; private set; }
        public TDSBlowdown Blowdown { get; private set; }
        public TDSBlowdown ConditioningBlowdown { get; private set; }
        public TDSDesorbtion Desorbtion { get; private set; }
        public TDSAnalyse Analyse { get; private set; }
        public TDSClean Clean { get; private set; }
        public TDSCleanEx CleanClean { get; private set; }
        public TDSTest Test { get; private set; }
        private MethodType _type;
        public MethodType Type
        {
            get { return _type; }
            // FillVisibility runs before the change notification, so anything that handles "Type"
            // already sees the new visibility of the stages.
            set
            {
                _type = value;
                FillVisibility();
                OnPropertyChanged("Type");
            }
        }
        /// <summary>
        /// Maps each MethodType to its stages in the order they were registered. The constructor
        /// fills it through AddToDic.
        /// </summary>
        private Dictionary<MethodType, List<TDSStage>> _dic = new Dictionary<MethodType, List<TDSStage>>();
        /// <summary>
        /// The type under which AddToDic files the next stage. It starts as Analysis, so the first
        /// six stages in the constructor belong to Analysis.
        /// </summary>
        private MethodType _dmt = MethodType.Analysis;
        public TDSMethod()
        {
            // Each stage is registered first and then filed under the current _dmt, so _dmt has to
            // be set before each group of stages.
            Parameters = AddToDic(RegisterStage(new TDSParameters()));
            Prepare = AddToDic( RegisterStage(new TDSPrepare()));
            Blowdown = AddToDic( RegisterStage(new TDSBlowdown()));
            Desorbtion = AddToDic( RegisterStage(new TDSDesorbtion()));
            Analyse = AddToDic( RegisterStage(new TDSAnalyse()));
            Clean = AddToDic( RegisterStage(new TDSClean()));

            // Switching _dmt here makes the following two stages Conditioning stages. The Clean
            // and TestClean groups below work the same way.
            _dmt = MethodType.Conditioning;
            ConditioningParameters = AddToDic(RegisterStage(new TDSParametersShort()));
            ConditioningBlowdown = AddToDic(RegisterStage(new TDSBlowdown()));

            _dmt = MethodType.Clean;
            CleanParameters = AddToDic(RegisterStage(new TDSParametersShort()));
            CleanClean = AddToDic(RegisterStage(new TDSCleanEx()));

            _dmt = MethodType.TestClean;
            TestCleanParameters = AddToDic(RegisterStage(new TDSParametersTest()));
            Test = AddToDic(RegisterStage(new TDSTest()));

            // FillOrder receives this array of eight stages in the order listed.
            FillOrder(new TDSStage[] { Parameters, ConditioningParameters, CleanParameters, Prepare, Blowdown, Desorbtion, Analyse, Clean});
        }
        /// <summary>
        /// Creates the list for _dmt the first time it is needed and appends the stage to it. It
        /// returns the stage with its own type, so the constructor can assign it straight to a
        /// typed property.
        /// </summary>
        private T AddToDic<T>(T value) where T : TDSStage
        {
            List<TDSStage> list;
            if (!_dic.TryGetValue(_dmt, out list))
            {
                list = new List<TDSStage>();
                _dic[_dmt] = list;
            }
            list.Add(value);
            return value;
        }
        /// <summary>
        /// The constructor fills a list for all four MethodType values, so a lookup fails only if
        /// Type holds a value outside the enum.
        /// </summary>
        public List<TDSStage> GetStages()
        {
            return _dic[Type];
        }
        /// <summary>
        /// Example: with Type = Clean, CleanParameters and CleanClean become visible and every
        /// stage under the other three types is hidden. Until Type is first set, the stages keep
        /// whatever visibility they started with.
        /// </summary>
        private void FillVisibility()
        {
            var c = Type;
            foreach (var kv in _dic)
            {
                var v = kv.Key == c;
                foreach (var p in kv.Value)
                {
                    p.IsVisible = v;
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format(Properties.Resources.TDSMethod_ToString__Имя_режима___0_, Name));
            // Walks the base Stages, not just the visible ones, and leaves out any stage whose
            // text is null or empty.
            foreach (var stage in Stages)
            {
                var s = stage.ToString();
                if (!string.IsNullOrEmpty(s))
                {
                    sb.AppendLine(s);
                }
            }
            return ASStatic.ToString(sb);
        }
    }
    #endregion

    #region TDSCollection
    /// <summary>
    /// Model of methods and vials, built from factories for TDSMethod and TDSVial.
    /// </summary>
    public class TDSModel : ASModel<TDSMethod, TDSVial , TDSStage>
    {
        public TDSModel() : base(() => new TDSMethod() , () => new TDSVial() , "{6138CBF4-8DAE-4FC9-BC3F-6A10CB44E4B9}")
        {
            // Removing the handler before adding it keeps the handler to a single subscription.
            // The same pattern is used for each vial and in Vials_CollectionChanged.
            Vials.CollectionChanged -= Vials_CollectionChanged;
            Vials.CollectionChanged += Vials_CollectionChanged;
            foreach (var vial in Vials)
            {
                vial.PropertyChanged -= As2MVialPropertyChanged;
                vial.PropertyChanged += As2MVialPropertyChanged;
            }
        }

        /// <summary>
        /// Only Add actions subscribe new vials to As2MVialPropertyChanged.
        /// </summary>
        private void Vials_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var nvial in e.NewItems)
                {
                    var vial = nvial as ASMethodVial;
                    if (vial == null) { return; }
                    vial.PropertyChanged -= As2MVialPropertyChanged;
                    vial.PropertyChanged += As2MVialPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Reacts only to changes of "MethodId" and ignores every other property.
        /// </summary>
        private void As2MVialPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MethodId")
            {
                ASMethodVial vial = sender as ASMethodVial;
                if (vial == null) { return; }
                // The NewMethodString marker asks for a new method instead of naming an existing
                // one.
                if (vial.MethodId == TDSMethod.NewMethodString)
                {
                    // The work is queued on the dispatcher, so it runs after the current MethodId
                    // change has finished notifying.
                    ASStatic.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ((PluginCommand)TDSCommands.AddMode).Execute(null);
                        // Takes the last method, which assumes that executing AddMode has just
                        // appended a new one.
                        var method = Methods.Last();
                        // Setting MethodId again raises this handler once more. The new ID is no
                        // longer the marker, so nothing else happens.
                        vial.MethodId = method.Id;
                        TDSCommands.Mode.Method = method;
                        TDSCommands.Mode.IsActive = true;

                    }));
                }
            }
        }

        #region Samples
        /// <summary>
        /// Adds a vial that copies the last vial's method, sample information, vial numbers and
        /// reserve number. If the list is empty, it adds a vial with new sample information and the
        /// first method, if there is one.
        /// </summary>
        public void AddNewVial()
        {
            TDSVial vial = Vials.LastOrDefault();
            TDSVial newVial = new TDSVial();
            if (vial == null)
            {
                newVial.SampleInfo = ASStatic.NewSampleInfoEx(ASStatic.Host, null);
                var method = Methods.FirstOrDefault();
                if (method != null)
                {
                    newVial.MethodId = method.Id;
                }
            }
            else
            {
                newVial.MethodId = vial.MethodId;
                newVial.SampleInfo = ASStatic.NewSampleInfoEx(ASStatic.Host, vial.SampleInfo);
                newVial.SetVialNumbers(vial.VialNumbers);
                newVial.VialNumberReserv = vial.VialNumberReserv;
            }
            Vials.Add(newVial);
        }

        public override void ResetAllVialsState(bool interrupt)
        {
            // Cancellation marks an interrupted run, and NotStarted resets the vials for a new
            // run.
            var newState = interrupt ? ASVial.ProcessingState.Cancellation : ASVial.ProcessingState.NotStarted;
            foreach (var vial in Vials)
            {
                vial.State = newState;
                // -1 marks a vial with no current analysis position. GetMethod later sets a real
                // position on the current vial.
                vial.CurrentPosition = -1;
            }
        }

        public override IEnumerable<ISample> GetSamples()
        {
            return Vials;
        }

        /// <summary>
        /// Возващает метод анализа по номеру текущего выполняемого метода.
        /// </summary>
        public override ASMethod<TDSStage> GetMethod(int currentAnalyse)
        {
            // Subtracts each vial's AnalyseCount from the index until the remainder fits inside a
            // vial. Example: with counts 2 and 3 and currentAnalyse 3, the first vial leaves c = 1
            // and i = 1, and the second vial stops the loop. The result is method index 1 at
            // position 1.
            int i = 0;
            int c = currentAnalyse;
            foreach (var vial in Vials)
            {
                var count = vial.AnalyseCount;
                // A vial with AnalyseCount 0 never stops the loop, so analysis numbers skip over
                // it.
                if (c < count)
                {
                    break;
                }
                c -= count;
                i++;
            }
            // i is the index of the vial whose analyses contain currentAnalyse. CurrentPosition is
            // set on CurrentVial after base.GetMethod(i) has run.
            var ret = base.GetMethod(i);
            CurrentVial.CurrentPosition = c;
            return ret;
        }

        /// <summary>
        /// Считает кол-во анализов для всех пробирок.
        /// </summary>
        public override int GetCountAnalyses()
        {
            // Gives 0 when there are no vials.
            return Vials.Sum(as2MVial => as2MVial.AnalyseCount);
        }

        /// <summary>
        /// Есть ли ошибка в номерах пробирок?
        /// </summary>
        public override bool HaveVialNumberError
        {
            get
            {
                // An empty vial list counts as an error. Otherwise any vial number outside
                // 1..CountVials is an error: with 32 vials, 0 and 33 both fail. A vial with no
                // numbers adds no error.
                return Vials.Count == 0 ? true : Vials.Any(a => a.VialNumbers.Any(b => b <= 0 || b > ASStatic.Config.CountVials));
            }
        }
        #endregion
    }
    #endregion

    #region TDSCadr
    /// <summary>
    /// Frame of device parameters. The fields are added in the same order as the TDSParams values 1
    /// to 18.
    /// </summary>
    public class TDSParameterCadr : Cadr
    {
        public TDSParameterCadr()
        {
            // All fifteen ShortDoubleParameter fields share this factor of 10.0. The Number, State
            // and Ready fields are byte parameters and take no factor.
            double sk = 10.0;
            Add(new BytePrameter(TDSParams.Number));
            Add(new ShortDoubleParameter(TDSParams.TempTrap, sk));
            Add(new ShortDoubleParameter(TDSParams.TempCrane, sk));
            Add(new ShortDoubleParameter(TDSParams.TempTransferLine, sk));
            Add(new ShortDoubleParameter(TDSParams.TempSorbTube, sk));
            Add(new ShortDoubleParameter(TDSParams.TempExternal, sk));
            Add(new ShortDoubleParameter(TDSParams.TempBarb, sk));
            Add(new ShortDoubleParameter(TDSParams.TempVial, sk));
            Add(new ShortDoubleParameter(TDSParams.TempReserv, sk));
            Add(new ShortDoubleParameter(TDSParams.GasCarierFlow, sk));
            Add(new ShortDoubleParameter(TDSParams.VoltageCarierClapan, sk));
            Add(new ShortDoubleParameter(TDSParams.GasBlowdownFlow, sk));
            Add(new ShortDoubleParameter(TDSParams.VoltageBlowdownClapan, sk));
            Add(new ShortDoubleParameter(TDSParams.GasTrashFlow, sk));
            Add(new ShortDoubleParameter(TDSParams.VoltageTrashClapan, sk));
            Add(new ShortDoubleParameter(TDSParams.PressureTrash, sk));
            Add(new BytePrameter(TDSParams.State));
            Add(new BytePrameter(TDSParams.Ready));
        }
    }
    #endregion

    #region TDSEnums
    /// <summary>
    /// The values are numbered in order from 1, so inserting a member in the middle changes the ID
    /// of every later member and of every parameter tagged with one through SetId.
    /// </summary>
    public enum MethodParamId
    {
        MethodName = 1,
        VialNumber,
        VialNumberReserv,
        VialId,
        PrepareTubeTemp,
        PrepareTrapTemp,
        PrepareGasCarierRate,
        BlowdownSorbTemp,
        BlowdownGasCarierRate,
        BlowdownTime,
        DesorbtionSorbTemp,
        DesorbtionGasCarierRate,
        DesorbtionTime,
        AnalyseFlowDivision,
        AnalyseHeatSpeed,
        AnalyseTrapTemp,
        AnalyseTime,
        CleanSorbTemp,
        CleanGasCarierRate,
        CleanTime,
        CraneTemp,
        LineTemp,
        ChromAnalyseTime,
        Impermeability,
        GasCarierType,
        GasBlowdownType,
        UseReservTube,
        Signal,
        CadrType,
        CleanHeatSpeed,
        CleanTrapTemp,
        CleanBlowdownRate,
        /// <summary>
        /// These five Test values follow CleanBlowdownRate (32), so they are numbered 33 to 37.
        /// </summary>
        TestGasCarierRate,TestHeatSpeed,TestTrapTemp,TestFlowDivision,TestTime
    }

    /// <summary>
    /// Analysis is the default value 0, which is also the starting value of Type and _dmt in
    /// TDSMethod.
    /// </summary>
    public enum MethodType
    {
        Analysis,
        Conditioning,
        Clean,
        TestClean
    }
    /// <summary>
    /// Газы.
    /// </summary>
    /// <remarks>
    /// Значения не менять! Это не просто номера газов.
    /// </remarks>
    public enum TDSGases
    {
        /// <summary>
        /// Numbered from N2 = 0 to H2 = 3.
        /// </summary>
        N2,
        Ar,
        He,
        H2
    }

    /// <summary>
    /// A separate enum for the blowdown gas, with the same members and numbers as TDSGases.
    /// </summary>
    public enum TDSGasesBlowdown
    {
        N2,
        Ar,
        He,
        H2
    }
    /// <summary>
    /// Параметры термодесорбера.
    /// </summary>
    public enum TDSParams
    {
        /// <summary>
        /// Starts at 1, which matches the order in which TDSParameterCadr adds its fields.
        /// </summary>
        Number = 1,
        TempTrap,
        TempCrane,
        TempTransferLine,
        TempSorbTube,
        TempExternal,
        TempBarb,
        TempVial,
        TempReserv,
        GasCarierFlow,
        VoltageCarierClapan,
        GasBlowdownFlow,
        VoltageBlowdownClapan,
        GasTrashFlow,
        VoltageTrashClapan,
        PressureTrash,
        State,
        Ready
    }
    #endregion
}
