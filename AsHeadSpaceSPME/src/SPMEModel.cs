/*
 * Defines the data model for the SPME method editor: a vial type with an evaporator number, five
 * stage types with bounded parameters, a method that registers those stages in order, and the
 * model that ties vials to methods. The model watches each vial's MethodId. When a vial picks the
 * new-method sentinel, it creates a mode through SPMECommands and assigns that mode back to the
 * vial. It also maps a running analysis index to a vial and a position within it.
 */
using System;
using System.Linq;
using Welnovel.Panel.Periphery.ASCommon;
using AsHeadSpaceSPME.Properties;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Welnovel.Panel.Periphery.Common;
using System.Text;
using System.Windows;

namespace AsHeadSpaceSPME
{
    #region SPMEVial

    /// <summary>
    /// Adds the evaporator number to a vial; the compiler casts it to a byte for MoveToEvaporator,
    /// and it defaults to 1.
    /// </summary>
    public class SPMEVial : ASMethodVialEx
    {
        private int _evaporatorNumber = 1;
        public int EvaporatorNumber
        {
            get { return _evaporatorNumber; }
            set
            {
                _evaporatorNumber = value;
                OnPropertyChanged("EvaporatorNumber");
            }
        }
    }

    #endregion

    #region Thermostat

    /// <summary>
    /// Thermostat stage; each CreateParameter call gives a label followed by default, lower and
    /// upper bound, e.g. 40 within 0..170.
    /// </summary>
    public class Thermostat : ASStage
    {
        #region Properties: Public

        public Parameter<double> Temperature { get; private set; }

        public Parameter<double> Time { get; private set; }

        #endregion

        #region Constructors

        public Thermostat()
        {
            Init(Resources.Thermostat_Thermostat_Термостат_виал, true, "{5B51FD47-19C1-4779-AAD0-9EBFD0FED745}");
            Temperature = CreateParameter(Resources.Thermostat_Thermostat_Температура, 40d, 0d, 170d);
            Time = CreateParameter(Resources.Thermostat_Thermostat_Время__мин, 5d, 0d, 999d);
        }

        #endregion
    }

    #endregion

    #region Shaker

    /// <summary>
    /// Shaker stage; a TimeOn of 0 makes the compiler skip shaking entirely.
    /// </summary>
    public class Shaker : ASStage
    {
        #region Properties: Public

        public Parameter<double> TimeOn { get; private set; }

        public Parameter<double> TimeOff { get; private set; }

        public Parameter<double> Frequency { get; private set; }

        #endregion

        #region Constructors

        public Shaker()
        {
            Init(Resources.Shaker_Shaker_Шейкер, true, "{60172B42-3AC5-4379-B69C-31204A61E03D}");
            TimeOn = CreateParameter(Resources.Shaker_Shaker_Время_работы_шейкера__с, 10d, 0d, 99d);
            TimeOff = CreateParameter(Resources.Shaker_Shaker_Время_простоя_шейкера__с, 20d, 0d, 99d);
            Frequency = CreateParameter(Resources.Shaker_Shaker_Частота__об_мин, 250d, 200d, 600d);
        }

        #endregion
    }

    #endregion

    #region Extraction

    public class Extraction : ASStage
    {
        #region PPoperties: Public

        /// <summary>
        /// Unlike the time values this depth is an integer parameter, limited to 22..31 with
        /// default 22.
        /// </summary>
        public Parameter<int> VialDepth { get; private set; }

        public Parameter<double> Time { get; private set; }

        #endregion

        #region Constructors

        public Extraction()
        {
            Init(Resources.Extraction_Extraction_Экстракция, true, "{66B64427-4439-4EEC-AA8A-072A56AF8786}");
            VialDepth = CreateParameter(Resources.Extraction_Extraction_Глубина_погружения_в_виалу__мм, 22, 22, 31);
            // Reuses the thermostat's minutes label; the lower bound of 0.1 keeps extraction time
            // from being 0.
            Time = CreateParameter(Resources.Thermostat_Thermostat_Время__мин, 20, 0.1, 999);
        }

        #endregion
    }

    #endregion

    #region Desorbtion

    public class Desorbtion : ASStage
    {
        #region Properties: Public

        public Parameter<double> Time { get; private set; }

        public Parameter<int> EvaporatorDepth { get; private set; }

        #endregion

        #region Constructors

        public Desorbtion()
        {
            Init(Resources.Desorbtion_Desorbtion_Десорбция, true, "{9AB74F90-384E-416C-94A2-2D0E697007F5}");
            Time = CreateParameter(Resources.Thermostat_Thermostat_Время__мин, 5, 0.1, 999);
            // Integer depth 35..50; the compiler subtracts the fixed 23 carriage depth from it.
            EvaporatorDepth = CreateParameter(Resources.Desorbtion_Desorbtion_Глубина_погружения_в_испаритель__мм, 42, 35, 50);
        }

        #endregion
    }

    #endregion

    #region Clean

    public class Clean : ASStage
    {
        #region Properties: Public

        public Parameter<double> Temperature { get; private set; }

        public Parameter<double> Time { get; private set; }

        #endregion

        #region Constructors

        public Clean()
        {
            Init(Resources.Clean_Clean_Очистка_волокна, true, "{8389D2CC-3B2F-41DA-A5BC-8E9D93F55770}");
            Temperature = CreateParameter(Resources.Thermostat_Thermostat_Температура, 250d, 50d, 350d);
            // Hidden from the editor but still used by the compiler as the needle temperature, so
            // its default of 250 applies unless changed elsewhere.
            Temperature.IsVisible = false;
            // A time of 0 tells the compiler to omit cleaning.
            Time = CreateParameter(Resources.Thermostat_Thermostat_Время__мин, 5d, 0d, 999d);
        }

        #endregion
    }

    #endregion

    #region SPMEMethod

    /// <summary>
    /// Method made of the five SPME stages; FillOrder fixes the order Thermostat, Shaker,
    /// Extraction, Desorbtion, Clean used when iterating Stages.
    /// </summary>
    public class SPMEMethod : ASMethod<ASStage>
    {
        #region Properties: Public

        public Thermostat Thermostat { get; private set; }

        public Shaker Shaker { get; private set; }

        public Extraction Extraction { get; private set; }

        public Desorbtion Desorbtion { get; private set; }

        public Clean Clean { get; private set; }

        #endregion

        #region Constructors

        public SPMEMethod()
        {
            Thermostat = RegisterStage(new Thermostat());
            Shaker = RegisterStage(new Shaker());
            Extraction = RegisterStage(new Extraction());
            Desorbtion = RegisterStage(new Desorbtion());
            Clean = RegisterStage(new Clean());
            FillOrder(Thermostat, Shaker, Extraction, Desorbtion, Clean);
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(String.Format(Resources.SPMEMethod_ToString__Имя_режима___0_, Name));
            foreach (var i in Stages)
            {
                var s = i.ToString();
                // Stages that return an empty description are left out of the text.
                if (!String.IsNullOrEmpty(s))
                    sb.AppendLine(s);
            }
            return ASStatic.ToString(sb);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Sentinel MethodId: a vial set to this value triggers creation of a new mode instead of
        /// naming an existing method.
        /// </summary>
        public const string NewMethodString = "{72C7DF84-F28D-4AA4-9629-3FDD7DB93AE9}";

        #endregion
    }

    #endregion

    #region SPMEModel

    public class SPMEModel : ASModel<SPMEMethod, SPMEVial, ASStage>
    {
        #region Constructors

        public SPMEModel() : base(() => new SPMEMethod(), () => new SPMEVial(), "{ECF6A25C-D64E-4A05-8B79-E84E7E5CE3D4}")
        {
            // Existing vials are hooked here and later additions in Vials_CollectionChanged;
            // removing before adding keeps each vial at a single subscription.
            Vials.CollectionChanged += Vials_CollectionChanged;
            foreach (SPMEVial vial in Vials)
            {
                var par = (BasePropertyChanged)vial;
                par.PropertyChanged -= As2MVialPropertyChanged;
                par.PropertyChanged += As2MVialPropertyChanged;
            }
        }

        /// <summary>
        /// Reacts only when a vial's MethodId becomes the new-method sentinel; other properties and
        /// ids return at once.
        /// </summary>
        private void As2MVialPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "MethodId")
                return;
            var vial = sender as ASMethodVial;
            if (vial == null)
                return;
            if (vial.MethodId != SPMEMethod.NewMethodString)
                return;
            // Deferred through the dispatcher so the vial's MethodId is rewritten after the
            // current change notification has finished; the rewrite raises this handler again but
            // no longer matches the sentinel.
            ASStatic.Dispatcher.BeginInvoke(new Action(() =>
            {
                SPMECommands.AddMode.Execute(null);
                // The last method in the list is taken as the one AddMode just created, then it is
                // opened in the Mode control.
                var mode = Methods.Last();
                vial.MethodId = mode.Id;
                SPMECommands.Mode.Method = mode;
                SPMECommands.Mode.IsActive = true;
            }));
        }

        private void Vials_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only additions are handled; other collection actions change no subscriptions.
                case NotifyCollectionChangedAction.Add:
                    PropertyChangedEventHandler p = As2MVialPropertyChanged;
                    foreach (var item in e.NewItems)
                    {
                        var vial = item as ASMethodVial;
                        // An item that is not an ASMethodVial ends the handler, so later items in
                        // the same batch are not hooked.
                        if (vial == null)
                            return;
                        var par = (BasePropertyChanged)vial;
                        par.PropertyChanged -= p;
                        par.PropertyChanged += p;
                    }
                    break;
            }
        }

        #endregion

        #region Overrides

        public override bool HaveVialNumberError
        {
            // True when there are no vials or any vial number falls outside 1..CountVials.
            get { return Vials.Count == 0 || Vials.Any(a => a.VialNumbers.Any(b => b <= 0 || b > ASStatic.Config.CountVials)); }
        }

        /// <summary>
        /// Walks the vials subtracting each AnalyseCount until the remainder fits: with counts 2
        /// and 3, analysis 3 skips vial 0 (remainder 1) and stops at vial 1, position 1.
        /// </summary>
        public override ASMethod<ASStage> GetMethod(int currentAnalyse)
        {
            var id = 0;
            var analysis = currentAnalyse;
            foreach (SPMEVial vial in Vials)
            {
                var cnt = vial.AnalyseCount;
                if (analysis < cnt)
                    break;
                analysis -= cnt;
                id++;
            }
            var method = base.GetMethod(id);
            CurrentVial.CurrentPosition = analysis;
            return method;
        }

        public override IEnumerable<ISample> GetSamples()
        {
            return Vials;
        }

        public override void ResetAllVialsState(bool interrupt)
        {
            // An interrupted stop marks every vial InterruptBySerialPort, otherwise Waiting; a
            // position of -1 clears progress.
            var state = interrupt ? ASVial.ProcessingState.InterruptBySerialPort : ASVial.ProcessingState.Waiting;
            foreach (SPMEVial vial in Vials)
            {
                vial.State = state;
                vial.CurrentPosition = -1;
            }
        }

        #endregion
    }

    #endregion
}
