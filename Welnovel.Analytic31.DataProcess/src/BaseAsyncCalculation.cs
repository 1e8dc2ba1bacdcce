/*
 * Wraps chromatogram calculations, by-sample processing and arbitrary actions in asynchronous runs
 * handed to DataProcessing, and reports their results through abstract callbacks that subclasses
 * implement. Each start call takes a fresh GUID ticket under the shared lock. Completion handlers
 * drop any result whose ticket is not the latest, so only the most recently started operation
 * clears IsCalculated and reaches its callback. Run is the synchronous pipeline that executes the
 * enabled process plugins in order, sharing the Messages list and the cancellation source created
 * by StartCalculation. Cancel and Abort signal a running job through the token and through the
 * CalculationObject flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Manager.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.DataProcess
{
	/// <summary>
	///   Базовый класс для обертки любых расчетов с поддержкой асинхронности.
	///   Необходимо реализовать 3 метода обратного вызова, которые будут вызываться после расчетов, действий и обработки
	/// </summary>
	public abstract class BaseAsyncCalculation : BasePropertyChangedDependency, IProcessEngine
	{
		/// <summary>
		/// Guards the ticket and the state flags; subclasses reach the same lock through
		/// LockObject.
		/// </summary>
		private readonly object _lockObject = new object();
		/// <summary>
		/// Ticket of the most recently started operation; results carrying any other ticket are
		/// ignored.
		/// </summary>
		private string _lastTicket;

		public readonly Messages Messages = new Messages();
		/// <summary>
		/// Created by StartCalculation and cleared by Cancel; Run reads it once to take the token
		/// for the whole run.
		/// </summary>
		private CancellationTokenSource _cancelSource;

		/// <summary>
		/// Static hooks shared by every instance.
		/// </summary>
		private static Action<PluginData, ProjectSettings> _preRunProcess;
		private static Action<PluginData> _preRunReport;

		/// <summary>
		///   Будет вызываться после расчетов
		/// </summary>
		/// <param name="resultAsync">Объект со всей необходимой информацией о результатах расчета</param>
		protected abstract void CalculationComplete(ExecutedChromatogramPackageResultAsync resultAsync);

		/// <summary>
		///   Будет вызываться после обработки документа по образцу
		/// </summary>
		/// <param name="resultAsync">Объект со всей необходимой информацией о результатах расчета</param>
		protected abstract void ProcessBySampleComplete(ExecutedChromatogramPackageResultAsync resultAsync);

		/// <summary>
		///   Будет вызываться после действия
		/// </summary>
		/// <param name="resultAsync">Объект со всей необходимой информацией о результатах расчета</param>
		protected abstract void ActionComplete(ExecutedResultAsync resultAsync);

		protected object LockObject
		{
			get { return _lockObject; }
		}

		protected string LastTicket
		{
			get { return _lastTicket; }
		}

		/// <summary>
		///   Отмена расчетов
		/// </summary>
		public void Cancel()
		{
			// Nothing to cancel when no calculation has started or Cancel has already run.
			if(_cancelSource == null) return;
			lock(_lockObject)
			{
				IsCanceled = true;
			}
			// Cancellation is cooperative: Run checks the token before each process, throwing
			// OperationCanceledException at its next check, and passes the token to plugins
			// through ParallelOptions.
			_cancelSource.Cancel();
			// Clearing the field makes a second Cancel a no-op until the next StartCalculation.
			_cancelSource = null;
		}

		/// <summary>
		///   Очищяет список сообщений
		/// </summary>
		public void ClearMessages()
		{
			Messages.Clear();
		}

		public Messages SoftCloneMessages()
		{
			Messages messages = Messages;
			if(messages == null)
				return null;
			Messages res = new Messages();
			foreach(var message in messages)
			{
				// Each message is rebuilt from its four fields into a new list, so the copy can
				// change without touching this instance's list.
				res.Add(new Message(message.Type, message.Description, message.Source, message.Action));
			}
			return res;
		}

		/// <summary>
		///   Событие о завершении расчета, приема/выполнении команды
		/// </summary>

		public event Action<object, object> OnBackgroundWorkCompleted;

		protected void CallBackgroundworkCompleted(object param)
		{
			// Copying the delegate first keeps an unsubscribe between the check and the call from
			// causing a null invocation.
			var onOnBackgroundWorkCompleted = OnBackgroundWorkCompleted;
			if(onOnBackgroundWorkCompleted != null)
			{
				onOnBackgroundWorkCompleted(this, param);
			}
		}

		protected virtual void CallOnProgress(string message, int curPos, int max)
		{
		}

		/// <summary>
		///   Действия до запуска обработки
		/// </summary>
		public static Action<PluginData, ProjectSettings> PreRunProcess
		{
			get { return _preRunProcess; }
			set
			{
				// Assignment throws once a non-null delegate is stored; assigning null while empty
				// leaves the hook assignable.
				if(_preRunProcess != null)
					throw new Exception("Нельзя задвать делегат повторно PreRunProcess");
				_preRunProcess = value;
			}
		}

		/// <summary>
		///   Действия до запуска отчета
		/// </summary>
		public static Action<PluginData> PreRunReport
		{
			get { return _preRunReport; }
			set
			{
				if(_preRunReport != null)
					throw new Exception("Нельзя задвать делегат повторно PreRunReport");
				_preRunReport = value;
			}
		}

		/// <summary>
		///   Выполняет расчеты данных с помощью плагинов-расчетов
		/// </summary>
		/// <param name="data">Данные на подсчет</param>
		/// <param name="projectSettings">Настройки проекта для использования в плагинах</param>
		/// <param name="clone">Выделяет новый объект данных а значит и пакета</param>
		/// <returns>Ссылка на объект data</returns>
		public PluginData Run(PluginData data, ProjectSettings projectSettings, bool clone)
		{
			// With clone, a shallow copy of data gets its own deep-cloned package, so the
			// calculation does not change the caller's package.
			if(clone)
			{
				data = data.MemberwiseClone();
				data.Package = data.Package.DeepCloneEx();
			}
			var processes = data.Package.Chromatogram.Processes;
			// Runs before the fallback below, so an added formula process is also picked up when
			// data.Processes is taken from the package.
			if(projectSettings.CalculationSettings.ForceFromulaCalculate)
				ProcessesUtils.EnsureFormulaCalcProcess(processes);
			// A non-empty process list already on data takes priority over the package's own
			// processes.
			if(!data.Processes.Any())
				data.Processes = processes;
			data.ProjectSettings = projectSettings;
			ParallelOptions options = new ParallelOptions();
			// Read once: a Cancel during the run nulls the field, but the captured source still
			// carries the cancellation.
			var cancelSource = _cancelSource;
			if(cancelSource != null) options.CancellationToken = cancelSource.Token;
			int progress = 0;

			PreRunProcess(data, projectSettings);
			var preRunReport = PreRunReport;

			var processArray = data.Processes.Where(process => process.IsEnabled).ToArray();
			foreach(var libProcess in processArray)
			{
				// Each process runs on a deep copy, so plugins change the copy's Extras rather
				// than the list entry.
				var enableProcess = libProcess.DeepCloneEx();
				if(cancelSource != null)
					cancelSource.Token.ThrowIfCancellationRequested();
				// Unknown process ids are logged as errors and skipped without advancing progress;
				// with three enabled processes and one missing, progress reports 0, 1 and then the
				// final 3 of 3.
				var procObj = ProcessesUtils.FindProcess(enableProcess.Id);
				if(procObj == null)
				{
					Messages.Source = Resources.Msg_ProcessQueue;
					Messages.Error(string.Format(Resources.Msg_ProcessIsNotFound, enableProcess.Id), null);
					continue;
				}
				CallOnProgress(procObj.Name, progress++, processArray.Length);
				Messages.Source = procObj.Name;
				ProcessesUtils.TryInitSettings(procObj, data, enableProcess.Extras);
				// The report hook runs just before each report process, so it sees data already
				// changed by earlier processes.
				if(ProcessesUtils.IsReportProcess(procObj))
				{
					if(preRunReport != null)
						preRunReport(data);
				}
				procObj.Run(data, enableProcess.Extras, Messages, options);
				// Only cloned runs write the updated Extras back into the process list entry.
				if(clone)
					libProcess.Extras = enableProcess.Extras;
			}
			CallOnProgress(string.Empty, processArray.Length, processArray.Length);
			var chromatogram = data.Package?.Chromatogram;
			chromatogram?.SetLastCalcDateTime(DateTime.Now);
			return data;
		}

		/// <summary>
		/// A new ticket makes every earlier pending result stale.
		/// </summary>
		private string GetTicket()
		{
			string res;
			lock(_lockObject)
			{
				_lastTicket = Guid.NewGuid().ToString();
				res = _lastTicket;
			}
			return res;
		}

		private bool _isCalculated;
		private bool _isAborted;
		private bool _isCanceled;
		private CalculationObject _calculationObject;

		/// <summary>
		///   Признак выполнения расчетов
		/// </summary>
		public bool IsCalculated
		{
			get { return _isCalculated; }
			protected set
			{
				_isCalculated = value;
				OnPropertyChanged("IsCalculated");
			}
		}

		/// <summary>
		///   Признак прерывания расчетов
		/// </summary>
		public bool IsAborted
		{
			get { return _isAborted; }
			set
			{
				_isAborted = value;
				OnPropertyChanged("IsAborted");
			}
		}

		/// <summary>
		///   Признак отмены расчетов
		/// </summary>
		public bool IsCanceled
		{
			get { return _isCanceled; }
			private set
			{
				_isCanceled = value;
				OnPropertyChanged("IsCanceled");
			}
		}

		/// <summary>
		/// Abort only raises flags; an action started by ExeAction must check NeedAbort itself.
		/// ExeCalc and ProcessBySampleAsync create no CalculationObject, so for them Abort sets
		/// IsAborted and, if any, the flag on the last action's object.
		/// </summary>
		public void Abort()
		{
			lock(LockObject)
			{
				IsAborted = true;
			}
			var calculationObject = _calculationObject;
			if(calculationObject != null)
				calculationObject.NeedAbort = true;
		}

		/// <summary>
		/// Starts an action without creating a cancellation source and without resetting
		/// IsCanceled.
		/// </summary>
		protected void ExeAction(Action<object> action, object attachedObject = null)
		{
			lock(LockObject)
			{
				IsCalculated = true;
				IsAborted = false;
			}
			// A new object per action, so an Abort of an earlier action does not carry over.
			_calculationObject = new CalculationObject(attachedObject);
			OnExeAction();
			DataProcessing.ExecuteAsync(action, ExeActionCompleted, GetTicket(), _calculationObject);
		}

		protected virtual void OnExeAction()
		{
		}

		private void ExeActionCompleted(ExecutedResultAsync result)
		{
			lock(_lockObject)
			{
				// A stale ticket means a newer operation has started; its result is dropped and
				// IsCalculated stays true for the newer one.
				if(result.Ticket != _lastTicket) return;
				IsCalculated = false;
			}
			ActionComplete(result);
			CallBackgroundworkCompleted(result);
		}

		/// <summary>
		/// Execute calls the actions in insertion order with the same parameter; an exception stops
		/// the remaining ones.
		/// </summary>
		public class ActionCalcParam
		{
			public List<Action<object>> Actions
			{
				get { return _actions; }
			}

			private readonly List<Action<object>> _actions = new List<Action<object>>();

			public ActionCalcParam(Action<object> action)
			{
				_actions.Add(action);
			}

			public void Execute(object param)
			{
				foreach(var a in _actions)
				{
					a(param);
				}
			}
		}

		/// <summary>
		/// Resets the flags and creates a fresh cancellation source before each calculation or
		/// by-sample run.
		/// </summary>
		private void StartCalculation()
		{
			lock(LockObject)
			{
				_cancelSource = new CancellationTokenSource();
				IsCalculated = true;
				IsAborted = false;
				IsCanceled = false;
			}
		}

		protected void ExeCalc(PluginData pluginData, ProjectSettings projectSettings,
			Action<PluginData> beforeCalc, object attachedObject = null)
		{
			StartCalculation();
			// GetTicket is evaluated after StartCalculation, so the new ticket belongs to this
			// run.
			DataProcessing.ExecuteCalcAsync(this, pluginData, projectSettings, beforeCalc, CalcComplete, GetTicket(), attachedObject);
		}

		protected void ExeCalc(ChromatogramPackage package, ProjectSettings projectSettings,
			Action<PluginData> beforeCalc, object attachedObject = null)
		{
			StartCalculation();
			DataProcessing.ExecuteCalcAsync(this, package, projectSettings, beforeCalc, CalcComplete, GetTicket(), attachedObject);
		}

		/// <summary>
		///   обработка окончания расчетов
		/// </summary>
		/// <param name="result">Результат работы</param>
		private void CalcComplete(ExecutedChromatogramPackageResultAsync result)
		{
			lock(_lockObject)
			{
				if(result.Ticket != _lastTicket) return;
				IsCalculated = false;
			}
			var package = result.ChromatogramPackage;
			// The calculated mark is set only for a successful result that has a package.
			if(result.IsSucces && package != null)
			{
				package.Chromatogram.SetIsCalcExecuted(true);
			}
			// Copies this instance's flag, which Cancel sets and StartCalculation resets.
			result.IsCanceled = IsCanceled;
			CalculationComplete(result);
		}

		/// <summary>
		/// Запускает обработку документа по образцу асинхронно. Средствами BaseAsyncCalculation
		/// </summary>
		protected void ProcessBySampleAsync(ChromatogramPackage samplePackage, ChromatogramPackage destPackage, ProcessBySampleParams processParams,
			object attachedObject = null)
		{
			StartCalculation();
			DataProcessing.ProcessBySampleAsync(samplePackage, destPackage, processParams, ProcCompete, GetTicket(), attachedObject);
		}

		/// <summary>
		/// Обработка окончания обработки по образцу
		/// </summary>
		/// <param name="result">Результат работы</param>
		private void ProcCompete(ExecutedChromatogramPackageResultAsync result)
		{
			lock(_lockObject)
			{
				if(result.Ticket != _lastTicket) return;
				IsCalculated = false;
			}
			// Like CalcComplete, this handler does not raise OnBackgroundWorkCompleted; only
			// ExeActionCompleted does.
			ProcessBySampleComplete(result);
		}
	}
}
