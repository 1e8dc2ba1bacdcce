using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Calculation.Classes
{
    /// <summary>
    /// Chromatograms loaded for a calculation, with the provider string each came from.
    /// </summary>
    public class LoadedResult
    {
        public LoadedResult()
        {
            PackagesEx = new List<ChromatogramPackageEx>();
        }

        public List<ChromatogramPackageEx> PackagesEx { get; private set; }

        public IEnumerable<Chromatogram.Model.Chromatogram> Chromatograms
        {
            get { return PackagesEx.Select(a => a.Package.Chromatogram); }
        }
    }

    /// <summary>
    /// The common base of the calculation extensions: state, progress, results and events of a run
    /// on the BaseAsyncCalculation engine, and loading of the chromatograms the settings select.
    /// </summary>
    public abstract class DefaultCalculation : BaseAsyncCalculation, ICalculation
    {
        private readonly List<CalculationEvent> _events = new List<CalculationEvent>();
        private object _result;
        private object _reportResult;
        private string _state;
        private double _progress;

        public abstract string Id { get; }

        public abstract string Name { get; }

        public virtual string Icon
        {
            get { return null; }
        }

        public virtual string Group
        {
            get { return null; }
        }

        public object Result
        {
            get { return _result; }
            protected set
            {
                _result = value;
                OnPropertyChanged("Result");
            }
        }

        public object ReportResult
        {
            get { return _reportResult; }
            protected set
            {
                _reportResult = value;
                OnPropertyChanged("ReportResult");
            }
        }

        public string State
        {
            get { return _state; }
            protected set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Percent done; above 100 the length of the step is not known (the progress bar runs
        /// indeterminate, ProgressToBool).
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            protected set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public virtual bool IsPlannerCalc
        {
            get { return false; }
        }

        /// <summary>
        /// The view the calculation was started from (SetHost).
        /// </summary>
        protected IAnalytic31View View { get; private set; }

        /// <summary>
        /// Loads chromatograms without taking the file mutex (DataProviderArgsEx.NoMutexGenerator).
        /// </summary>
        protected bool NoMutexGenerator { get; set; }

        public virtual BaseSettings CreateSettings()
        {
            return (BaseSettings)Activator.CreateInstance(GetSettings().GetType());
        }

        public abstract BaseSettings GetSettings();

        /// <summary>
        /// Runs the calculation with the given settings and returns its results (planner, console).
        /// </summary>
        public virtual PlanerResult PlannerCalc(BaseSettings settings, CalculationObject param)
        {
            return null;
        }

        public void Calculate()
        {
            Calculate(new CalculationObject(null));
        }

        public abstract void Calculate(CalculationObject param);

        /// <summary>
        /// Runs Calculate in the background; OnBackgroundWorkCompleted follows its end.
        /// </summary>
        public void AsyncCalculate(object param)
        {
            ClearEvents();
            ExeAction(a => Calculate((CalculationObject)a), param);
        }

        public IEnumerable<CalculationEvent> GetEvents()
        {
            lock (_events)
            {
                return _events.ToArray();
            }
        }

        public void SetHost(IAnalytic31View view)
        {
            View = view;
        }

        public event Action<object, CalculationEventArgs> OnCalculationEvent;

        public event Action<object, object> OnPartCalc;

        protected override void CalculationComplete(ExecutedChromatogramPackageResultAsync resultAsync)
        {
        }

        protected override void ProcessBySampleComplete(ExecutedChromatogramPackageResultAsync resultAsync)
        {
        }

        protected override void ActionComplete(ExecutedResultAsync resultAsync)
        {
            if (resultAsync.Exception != null)
            {
                AddEvent(resultAsync.Exception, resultAsync.Exception.Message);
            }
        }

        protected void CallOnPartCalc(object partResult)
        {
            var handler = OnPartCalc;
            if (handler != null)
                handler(this, partResult);
        }

        protected void SetInfinityProgress()
        {
            Progress = 101;
        }

        protected void ClearEvents()
        {
            lock (_events)
            {
                _events.Clear();
            }
            RaiseCalculationEvent(null);
        }

        protected void AddEvent(CalculationEvent calculationEvent)
        {
            lock (_events)
            {
                _events.Add(calculationEvent);
            }
            RaiseCalculationEvent(calculationEvent);
        }

        protected void AddEvent(string text)
        {
            AddEvent(new CalculationEvent(CalculationEventType.Warning, text));
        }

        protected void AddEvent(Exception exception, string format, params object[] args)
        {
            StaticLog.Log(exception);
            AddEvent(new CalculationEvent(CalculationEventType.Error, args.Length == 0 ? format : String.Format(format, args), exception));
        }

        private void RaiseCalculationEvent(CalculationEvent calculationEvent)
        {
            var handler = OnCalculationEvent;
            if (handler != null)
                handler(this, new CalculationEventArgs(calculationEvent));
        }

        /// <summary>
        /// Loads one chromatogram from the store; counter and count (when count is positive) set the
        /// progress. A failed load is recorded as an event and gives null.
        /// </summary>
        protected ChromatogramPackageEx LoadChromatogram(IDataStore store, string providerString, LoadOptions options, double counter, double count)
        {
            if (count > 0)
            {
                Progress = 100 * counter / count;
            }
            State = providerString;
            try
            {
                var args = new DataProviderArgsEx(this, options) { NoMutexGenerator = NoMutexGenerator };
                var loaded = store.DataProvider.Load(providerString, args);
                if (!loaded.IsSuccessful || loaded.ChromatogramPackage == null)
                {
                    AddEvent(loaded.Exception ?? new Analytic31Exception(providerString), providerString);
                    return null;
                }
                return new ChromatogramPackageEx(providerString, loaded.ChromatogramPackage, loaded.MSDData);
            }
            catch (Exception ex)
            {
                AddEvent(ex, providerString);
                return null;
            }
        }

        protected ChromatogramPackageEx LoadChromatogram(string providerString, LoadOptions options)
        {
            return LoadChromatogram(Common.CreateStore(providerString), providerString, options, -1, -1);
        }

        /// <summary>
        /// Saves a chromatogram back to its file in the store; a failed save is recorded as an
        /// event.
        /// </summary>
        protected void SaveChromatogram(IDataStore store, string providerString, ChromatogramPackageEx dest)
        {
            var saved = store.DataProvider.Save(dest.Package, null, new SaveParam(providerString));
            if (!saved.IsSuccessful || saved.Name == null)
            {
                AddEvent(saved.Exception ?? new Analytic31Exception(providerString), providerString);
            }
        }

        protected void SaveChromatogram(IDataStore store, ChromatogramPackageEx packageEx)
        {
            SaveChromatogram(store, packageEx.ProviderString, packageEx);
        }

        /// <summary>
        /// Saves a package as a method of the store's project under the given name and gives the
        /// name it was saved under (null, with an event, when the save failed).
        /// </summary>
        protected string SaveMethod(IDataStore store, ChromatogramPackage method, string methodName)
        {
            var providerString = store.ProjectProvider.CreateMethodDataProviderString(methodName);
            method.Chromatogram.IsMethod = true;
            var saved = store.DataProvider.Save(method, null, new SaveParam(providerString));
            if (!saved.IsSuccessful || saved.Name == null)
            {
                AddEvent(saved.Exception ?? new Analytic31Exception(providerString), providerString);
                return null;
            }
            return saved.Name;
        }

        /// <summary>
        /// Loads the chromatograms of one group from the store, until an abort is asked for.
        /// </summary>
        protected LoadedResult LoadChromatograms(CalculationObject param, IDataStore store, GroupChromatogramInfo group, LoadOptions options)
        {
            var result = new LoadedResult();
            AddChromatograms(result, param, store, group, options);
            return result;
        }

        /// <summary>
        /// Loads the chromatograms of every group, each group from the store of its project (the
        /// selector sets it), or else of its first chromatogram.
        /// </summary>
        protected LoadedResult LoadChromatograms(CalculationObject param, IEnumerable<GroupChromatogramInfo> groups, LoadOptions options = default(LoadOptions))
        {
            var result = new LoadedResult();
            foreach (var group in groups)
            {
                if (param.NeedAbort)
                    break;
                var first = group.Chromatograms.FirstOrDefault();
                if (first == null)
                    continue;
                AddChromatograms(result, param, Common.CreateStore(string.IsNullOrEmpty(group.Project) ? first : group.Project), group, options);
            }
            return result;
        }

        private void AddChromatograms(LoadedResult result, CalculationObject param, IDataStore store, GroupChromatogramInfo group, LoadOptions options)
        {
            var count = group.Chromatograms.Count;
            var counter = 0;
            ChromatogramPackageEx last = null;
            foreach (var providerString in group.Chromatograms)
            {
                if (param.NeedAbort)
                    break;
                counter++;
                var packageEx = LoadChromatogram(store, providerString, options, counter, count);
                if (packageEx == null)
                    continue;
                result.PackagesEx.Add(packageEx);
                last = packageEx;
            }
            if (last != null)
            {
                last.IsLastInGroup = true;
            }
        }
    }
}
