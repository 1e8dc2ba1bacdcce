/*
 * Stands in for a calculation extension, using metadata from the extension cache and loading the
 * real ICalculation only when a member needs it. Id, Name, Group, Icon and CalcInView come from
 * the stored ExtensionCache without touching the assembly. The other members forward to Instance
 * and trigger the load. Once the instance is loaded, OnInit hands over any pending host view and
 * relays the instance's events, so subscribers attached to this proxy before loading still receive
 * them.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;

namespace Welnovel.Analytic31.Calculation.Classes
{


    public class CacheCalculation : CacheBase<ICalculation> , ICacheCalculation
    {

        private readonly ExtensionCache _cache;
        private IAnalytic31View _view;

        public CacheCalculation(ExtensionCache cache) : base(cache.FileNameExtension)
        {
            _cache = cache;
        }

        protected override bool Check(Type type)
        {
            // SaveMetadata records the extension's runtime type FullName, so only that exact type
            // is created.
            return type.FullName == _cache.ExtensionTypeName;
        }

        public string Id { get { return _cache.Id; } }
        public string Icon { get { return _cache.Icon; } }
        public string Name { get { return _cache.Name; } }
        public string Group { get { return _cache.Group; } }

        public object Result { get { return Instance.Result; } }
        public object ReportResult { get { return Instance.ReportResult;  } }

        /// <summary>
        /// IsInit is tested first, so polling IsCalculated or Progress before loading returns false
        /// or 0 instead of loading the assembly.
        /// </summary>
        public bool IsCalculated { get { return IsInit && Instance.IsCalculated; } }
        public bool IsAborted { get { return Instance.IsAborted; } }

        public string State { get { return Instance.State; } }

        public double Progress { get { return IsInit ? Instance.Progress : 0; } }
        public bool IsPlannerCalc { get { return Instance.IsPlannerCalc; } }

        public BaseSettings CreateSettings() { return Instance.CreateSettings(); }
        public PlanerResult PlannerCalc(BaseSettings settings,  CalculationObject param) 
        {
            return Instance.PlannerCalc(settings, param); 
        }

        public BaseSettings GetSettings() { return Instance.GetSettings(); }

        public void Calculate() { Instance.Calculate(); }

        public void Calculate(CalculationObject param) { Instance.Calculate(param); }

        public void AsyncCalculate(object param) { Instance.AsyncCalculate(param); }

        public void Abort() { Instance.Abort(); }

        public IEnumerable<CalculationEvent> GetEvents() { return Instance.GetEvents(); }

        public void SetHost(IAnalytic31View view)
        {
            // The view is kept until the instance exists; if loading has not happened yet, OnInit
            // calls SetupHost later and passes the view then.
            _view = view;
            SetupHost();
        }

        private void SetupHost()
        {
            var view = _view;

            if (!IsInit || view == null)
                return;

            Instance.SetHost(view);

            // Cleared once handed over, so the view reaches the instance only once even though
            // both SetHost and OnInit call SetupHost.
            _view = null;
        }



        public event Action<object, object> OnBackgroundWorkCompleted;
        public event Action<object, CalculationEventArgs> OnCalculationEvent;
        public event Action<object, object> OnPartCalc;
        public event PropertyChangedEventHandler PropertyChanged;

        protected override void OnInit()
        {
            var instance = Instance;

            // A failed load leaves Instance null, and then no events are wired.
            if (instance == null)
                return;

            SetupHost();

            var inpc = instance as INotifyPropertyChanged;

            if (inpc != null)
            {
                inpc.PropertyChanged += InstancePropertyChanged;
            }

            instance.OnBackgroundWorkCompleted += instance_OnBackgroundWorkCompleted;
            instance.OnCalculationEvent += instance_OnCalculationEvent;
            instance.OnPartCalc += instance_OnPartCalc;
        }

        void instance_OnPartCalc(object arg1, object arg2)
        {
            var re = OnPartCalc;

            if (re != null)
                re(arg1, arg2);
        }

        void instance_OnCalculationEvent(object arg1, CalculationEventArgs arg2)
        {
            var re = OnCalculationEvent;

            if (re != null)
                re(arg1, arg2);
        }

        void instance_OnBackgroundWorkCompleted(object arg1, object arg2)
        {
            var re = OnBackgroundWorkCompleted;

            if (re != null)
                re(arg1, arg2);
        }

        private void InstancePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var re = PropertyChanged;

            // Raised with this proxy as sender, while the three other relayed events keep the
            // sender supplied by the instance.
            if (re != null)
                re(this, e);
        }

        public bool CalcInView
        {
            get { return _cache.CalcInView; }
        }
    }
}
