/*
 * Owns a project's chromatogram list and loads it lazily. The first read of Chromatograms creates
 * an empty synchronized collection and starts a Worker that runs the subclass's FirstInit on
 * another thread. FirstInitCompleted then clears the progress state, signals Initialized and
 * raises OnFirstInitCompleted through the GUI dispatcher. ChromatogramsExt waits on Initialized.
 * Close and ResetChromatograms cancel the load and drop the list so the next read reloads it.
 * ReceiveChromatograms imports chromatograms either by copying files or by converting through XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Welnovel.Chromatogram.Model.General;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.CommonTypes {
	public abstract class ProjectBase : INotifyPropertyChanged {
		#region Private fields

		/// <summary>
		/// Worker of the most recent load; Close cancels it and waits on it.
		/// </summary>
		private Worker _newWorker;
		private double _loadPercents;
		protected SynchronizedObservableCollection<ChromatogramBase> _chromatograms;
		private bool _isThreadWorks;
		private ManualResetEvent _initialized;

		#endregion

		#region Abstract members

		public abstract int ProjectTypeId { get; }

		public abstract string ProjectId { get; set; }

		protected abstract void FirstInit (object sender, ref bool isCancelled);
		protected abstract void DeleteChromatogram(string path);
		protected abstract string GetProjectId();

		public abstract ChromatogramBase GetNewChromatogram();
		public virtual string CreateChromatogram(string chromatogramName, bool isMethod) { return null; }

		public abstract ExternalMenu ExternalMenu { get; }
		public abstract IEnumerable<string> GetChannelsNames(string chrmatogram);

		#endregion

		#region Public properties

		/// <summary>
		/// Created unsignaled. It is reset whenever a load starts and set when FirstInit completes.
		/// </summary>
		public ManualResetEvent  Initialized { get { return _initialized ?? (_initialized = new ManualResetEvent(false)); } }

		/// <summary>
		/// Close waits for the worker's Finished event before closing chromatograms. Because
		/// _chromatograms is non-null at that point, the read of Chromatograms below returns the
		/// field and does not start a new load.
		/// </summary>
		public virtual void Close() {
			if (_newWorker != null) {
				_newWorker.Cancel();
				_newWorker.Finished.WaitOne();
			}

			if (_chromatograms == null)
				return;

			foreach (var chromatogram in Chromatograms)
				chromatogram.Close();
			_chromatograms = null;
		}

		/// <summary>
		/// Возвращает все хроматограммы проекта.
		/// ATTENTION: При первом обращении запускает процесс чтения проекта в др. потоке.
		/// Если не требуется ожидания завершения загрузки, то рекомендуется использовать ChromatogramsExt
		/// </summary>
		protected SynchronizedObservableCollection<ChromatogramBase>  Chromatograms
		{
			get {
				if (_chromatograms != null)
					return _chromatograms;

				// The collection is returned at once and filled by FirstInit in the background.
				// LoadPercents 1 and IsThreadWorks true mark the load as running until
				// FirstInitCompleted resets them.
				Initialized.Reset();
				_chromatograms = new SynchronizedObservableCollection<ChromatogramBase>();
				IsThreadWorks = true;
				LoadPercents = 1;

				_newWorker = new Worker();
				_newWorker.Work += FirstInit;
				_newWorker.WorkCompleted += FirstInitCompleted;
				_newWorker.Start();

				return _chromatograms;
			}
		}

		/// <summary>
		/// Возвращает все хроматограммы проекта.
		/// ATTENTION: При первом обращении запускает процесс чтения проекта в др. потоке.
		/// </summary>
		public SynchronizedObservableCollection<ChromatogramBase> ChromatogramsExt
		{
			get 
			{
				var result = Chromatograms;
				// Blocks the caller until FirstInitCompleted signals, so the returned list is
				// fully loaded.
				Initialized.WaitOne();
				return result; 
			}
		}

		/// <summary>
		/// Runs on the worker thread, because Worker raises WorkCompleted there.
		/// </summary>
		protected void FirstInitCompleted(object sender, EventArgs e)
		{
			LoadPercents = 0.0;
			IsThreadWorks = false;

			// Initialized is signaled before the completion event is dispatched, so a GUI thread
			// waiting in ChromatogramsExt resumes and can run the handlers.
			Initialized.Set();
			InvokeOnFirstInitCompleted(this);
			// Handlers are detached so this worker cannot raise them again.
			_newWorker.Work -= FirstInit;
			_newWorker.WorkCompleted -= FirstInitCompleted;
		}

		public bool IsThreadWorks
		{
			get { return _isThreadWorks; }
			set
			{
				_isThreadWorks = value;
				ChangeProperty("IsThreadWorks");
			}
		}

		public string Path { get; protected set; }
		public string ChromatogramPath { get; private set; }

		#endregion

		#region Constructor

		/// <summary>
		/// An existing file path is taken as a chromatogram file, and Path becomes its folder. Any
		/// other path is taken as the project folder itself, and ChromatogramPath is left empty.
		/// </summary>
		protected ProjectBase(string path)
		{
			if (File.Exists(path))
			{
				ChromatogramPath = path;
				var directoryInfo = new FileInfo(path).Directory;
				if (directoryInfo != null) Path = directoryInfo.FullName;
			}
			else
			{
				ChromatogramPath = "";
				Path = path;
			}
		}

		#endregion

		public double LoadPercents 
		{
			get { return _loadPercents; }
			set
			{
				_loadPercents = value;
				ChangeProperty("LoadPercents");
			}
		}

		#region INotifyPropertyChanged 

		public event PropertyChangedEventHandler PropertyChanged;

		protected void ChangeProperty(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region Public methods

		public void DeleteChromatograms(List<ChromatogramBase> cromatogramsToDelete)
		{
			foreach (var chromatogram in cromatogramsToDelete)
			{
				chromatogram.Close();
				DeleteChromatogram(chromatogram.Path);
			}
			// The cached list is dropped so the next read reloads it without the deleted items.
			ResetChromatograms();
		}

		public string Id
		{
			// Recomputed by GetProjectId on every read.
			get { return GetProjectId(); }
		}

		/// <summary>
		/// Путь к папке проекта по умолчанию.
		/// </summary>
		public virtual string ChromatogramsPath { get { return Path; } }
		public virtual string MethodsPath { get { return Path; } }

		/// <summary>
		/// Each entry that succeeds is set to null, so after the call the non-null entries are
		/// those that failed, were skipped or were left after a cancel or break. Errors are logged
		/// per item, and the loop goes on.
		/// </summary>
		public virtual void ReceiveChromatograms(IList<ChromatogramBase> chromatograms, IsCanceled isCanceled)
		{
			for (var i = 0; i < chromatograms.Count; i++)
			{
				var chromatogram = chromatograms[i];
				try
				{
					// Same format and a path with an extension: every file in the source folder
					// sharing the base name is copied, with no conversion. For example, "run1.*"
					// matches run1 with any extension. File.Copy throws if the target exists, and
					// the catch below logs that.
					if ((chromatogram.FormatId == Id) && !String.IsNullOrEmpty(System.IO.Path.GetExtension(chromatogram.Path)))
					{
						InvokeOnChromatogramBeginConvert(chromatogram);
						var ff = System.IO.Path.GetFileNameWithoutExtension(chromatogram.Path);
						foreach (var file in Directory.GetFiles(System.IO.Path.GetDirectoryName(chromatogram.Path), String.Format("{0}.*", ff)))
							File.Copy(file, System.IO.Path.Combine(chromatogram.IsMethod ? MethodsPath : ChromatogramsPath, System.IO.Path.GetFileName(file) ?? ""));
						InvokeOnChromatogramConverted(chromatogram);
						chromatogram.ToLigthMode();
						chromatograms[i] = null;
						continue;
					}

					InvokeOnChromatogramBeginConvert(chromatogram);

					// Cancellation is checked only on the conversion path, after BeginConvert has
					// been raised. Breaking leaves the rest of the list untouched.
					if (isCanceled != null && isCanceled())
						break;

					var xe = chromatogram.ToXml();

					var newChromatogram = GetNewChromatogram();
					if (newChromatogram == null)
						break;

					newChromatogram.FromXml(xe);
					// The new number is the source passport number as invariant-culture text, so
					// 12 becomes "12" whatever the current culture.
					newChromatogram.Number = new ChromatogramNumber
						{
							Value = chromatogram.Passport.Number.ToString(CultureInfo.InvariantCulture)
						};
					newChromatogram.Date = newChromatogram.Passport.Date;
					newChromatogram.Sample = newChromatogram.Passport.Sample;
					// The project folder reaches the native writer through ProjectDataPack.
					newChromatogram.ToNative(new ProjectDataPack {ProjectPath = Path});
					InvokeOnChromatogramConverted(newChromatogram);

					newChromatogram.ToLigthMode();
					chromatogram.ToLigthMode();
					chromatograms[i] = null;
				}
				catch (Exception err)
				{
					EventsLogger.Error(this, err, "Ошибка конвертирования");
				}
			}
		}

		public event EventHandler OnChromatogramConverted;
		protected void InvokeOnChromatogramConverted(ChromatogramBase chromatogram)
		{
			if (OnChromatogramConverted != null)
				OnChromatogramConverted.Invoke(chromatogram, new EventArgs());
		}

		public event EventHandler OnChromatogramBeginConvert;
		public void InvokeOnChromatogramBeginConvert(ChromatogramBase chromatogram)
		{
			var handler = OnChromatogramBeginConvert;
			if (handler != null) handler.Invoke(chromatogram, new EventArgs());
		}

		public event EventHandler OnFirstInitCompleted;
		protected void InvokeOnFirstInitCompleted(ProjectBase project)
		{
			if (OnFirstInitCompleted == null)
				return;
			 
			// Handlers run through GuiDispatcher, not on the worker thread that calls this.
			Action action = () => OnFirstInitCompleted.Invoke(project, new EventArgs());
			GuiDispatcher.Invoke(action, DispatcherPriority.Normal);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Close cancels any running load. Clearing the field and notifying "ChromatogramsExt"
		/// makes bound views read the property again, which starts a new load.
		/// </summary>
		public virtual void ResetChromatograms()
		{
			Close();
			_chromatograms = null;
			ChangeProperty("ChromatogramsExt");
		}

		#endregion
	}
}
