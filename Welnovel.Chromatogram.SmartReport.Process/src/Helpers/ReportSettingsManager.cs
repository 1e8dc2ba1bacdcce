/*
 * Builds a SmartReportWrapper from the template selected in the shared settings and keeps that
 * template's serialized configuration in the settings up to date. The constructor starts a build
 * at once, and each TemplateId change restarts a one-second timer whose callback starts a fresh
 * build, so a quick burst of changes leads to one rebuild. Each build runs on its own thread under
 * a static lock: it loads and possibly merges templates, copies the report through a stream,
 * applies stored or default settings, publishes Report and attaches a ChangeTracker whose events
 * write the wrapper back under the template id. Initialized is reset when a build starts and set
 * when it ends or is skipped, so callers can wait on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Wrappers;
using FastReport;
using FastReport.Data;
using FastReport.Utils;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    /// <summary>
    /// Создает и кеширует изменения в объект SmartReportWrapper
    /// </summary>
    public class ReportSettingsManager : NotifyPropertyChanged, IDisposable
    {
        #region Fields
        /// <summary>
        /// Shared settings object supplying TemplateId, the TemplatesManager and the serialized
        /// settings stored per template id.
        /// </summary>
        private readonly SmartReportSettings _settings;
        private SmartReportWrapper _report;
        private ChangeTracker _tracker;
        /// <summary>
        /// Created with no due time, so it fires only after SettingsChanged arms it, and then only
        /// once because its period is zero.
        /// </summary>
        private readonly Timer _changeTimer;
        /// <summary>
        /// Id of the template the current Report was built from; StoreReportSettings writes under
        /// this id rather than the current TemplateId, which may already point at another template.
        /// </summary>
        private string _templateId;
        private Thread _initThread;

        #endregion

        #region Setup
        public ReportSettingsManager(SmartReportSettings settings)
        {
            _settings = settings;
            _settings.PropertyChanged += SettingsChanged;

            InitReport(true);

            // The timer callback always rebuilds with stored settings applied, just like the first
            // build above.
            _changeTimer = new Timer(state => InitReport(true));
        }
        #endregion

        #region Report manipulations
        void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {            
            if (e.PropertyName == "TemplateId")
            {                
                // Re-arming restarts the one-second countdown, so changes 300 ms apart keep
                // postponing the rebuild until a full second passes with no change; other property
                // names are ignored.
                _changeTimer.Change(1000, 0);                
            }
        }

        /// <summary>
        /// Static, so builds from every manager instance run one at a time.
        /// </summary>
        static readonly object LockObj = new object();
        readonly ManualResetEvent _initialized = new ManualResetEvent(false);
        void InitReport(bool loadSettings)
        {
            // Cleared before the template lookup, so anyone waiting blocks until this build or the
            // early return below signals.
            _initialized.Reset();
            var template = _settings.TemplatesManager[_settings.TemplateId];
            // An unknown id signals completion at once and leaves the previous Report in place.
            if (template == null)
            {
                _initialized.Set();
                return;
            }
            // FastReport designer дико глючит при некоторых операциях со шрифтами, по крайней
            // мере клонированием обьектов. Поэтому создаем только модифицированные копии.
            _initThread = new Thread(() =>
                                         {
                                             try
                                             {
                                                 lock (LockObj)
                                                 {
                                                     // The old tracker is detached first so that later
                                                     // edits to the replaced report no longer overwrite
                                                     // the stored settings.
                                                     if (_tracker != null)
                                                     {
                                                         _tracker.Changed -= ReportChanged;
                                                     }
                                                     var rep = new SmartReport<SmartReportSettings> { Settings = _settings };
                                                     rep.AutoFillDataSet = false;
                                                     // Recorded as soon as the build starts, so
                                                     // StoreReportSettings uses the new id from here on.
                                                     _templateId = template.Id;
                                                     SmartReportWrapper wrapper;
                                                     using (var ms = new MemoryStream(template.Data))
                                                     {
                                                         ReportCorrector.SmartLoad(rep, ms);
                                                     }
                                                     rep.IsMaster = template.IsMaster;
                                                     // A master template pulls in every other template
                                                     // known to the manager, compared by reference to the
                                                     // selected one.
                                                     if (template.IsMaster)
                                                     {
                                                         // загружаем все остальные вложенные шаблоны
                                                         ReportMerger.Merge(rep,
                                                                            Settings.TemplatesManager.Templates.Where(
                                                                                t => t != template).ToList());
                                                     }

                                                     // Клонируем репорт через сериализацию.
                                                     // Иначе итоги и их клоны очень хитро взаимодействуют и в результате глюки.
                                                     using (var ms = new MemoryStream())
                                                     {
                                                         rep.Save(ms);
                                                         ms.Position = 0;
                                                         rep = new SmartReport<SmartReportSettings>
                                                                   {
                                                                       Settings = _settings,
                                                                       IsMaster = template.IsMaster
                                                                   };
                                                         rep.Load(ms);
                                                     }

                                                     // The template's default settings are handed to the
                                                     // wrapper together with the freshly loaded copy.
                                                     wrapper = new SmartReportWrapper(rep, template.DefaultSettings);

                                                     if (loadSettings)
                                                     {
                                                         // Stored settings win; a null or empty entry falls
                                                         // back to the template defaults, which is what
                                                         // Reset(false) gets after it clears the entry.
                                                         var serializedSettings = _settings[template.Id];
                                                         if (string.IsNullOrEmpty(serializedSettings))
                                                         {
                                                             serializedSettings = template.DefaultSettings;
                                                         }
                                                         TemplateSerializer.Deserialize(wrapper, serializedSettings);
                                                     }
                                                     // Setting Report raises its change notification on
                                                     // this build thread, not on the caller's thread.
                                                     Report = wrapper;

                                                     if (!Report.OldMode)
                                                     {
                                                         // Runs on the same report instance the wrapper
                                                         // holds, so the added totals are part of Report.
                                                         PrepareTotals(rep);
                                                     }

                                                     // The tracker is attached only after
                                                     // deserialization, so applying stored settings above
                                                     // is not reported as a change and saved back.
                                                     _tracker = new ChangeTracker(Report, null, 50);
                                                     _tracker.Changed += ReportChanged;
                                                 }
                                             }
                                             catch (Exception)
                                             {
                                                 // A template that cannot be built leaves
                                                 // Report as it was.
                                             }
                                             finally
                                             {
                                                 // Signalled even when the build throws, so Reset and
                                                 // other waiters are always released.
                                                 _initialized.Set();
                                             }
                                         });
            _initThread.Start();
        }

        public void Reset(bool total)
        {
            // Clears what is stored for the current template. With total true the rebuild applies
            // no settings at all; with total false it applies the template defaults because the
            // entry is now empty.
            _settings[_settings.TemplateId] = null;
            InitReport(!total);
            // Reset вызывается извне и должен быть синхронным
            Initialized.WaitOne();
        }

        /// <summary>
        /// For each text object whose name holds the clone marker, picks the longest total name
        /// found in its text and points the text at a per-clone total. Example: object
        /// "Cell3_CLONED_2" with text "[SumArea]" and totals "Sum" and "SumArea" picks "SumArea",
        /// rewrites the text to "[SumArea_CLONED_2]" and adds total "SumArea_CLONED_2" whose
        /// evaluator is the data band named after the source evaluator plus "_CLONED_2", or null if
        /// there is none.
        /// </summary>
        static void PrepareTotals(SmartReport<SmartReportSettings> report)
        {
            var databands = report.AllObjects.OfType<DataBand>().ToArray();
            // ToArray takes a snapshot before the loop changes texts and totals.
            foreach (var identTextObject in report.Report.AllObjects.OfType<TextObject>().Where(to => to.Name.Contains("_CLONED_")).ToArray())
            {
                var tempTextObject = identTextObject;
                var tempTotal = report.Report.Dictionary.Totals.OfType<Total>()
                                                .Where(t => !string.IsNullOrEmpty(tempTextObject.Text) && tempTextObject.Text.Contains(t.Name))
                                                .OrderBy(t => t.Name.Length);
                var sourceTotal = tempTotal.LastOrDefault();
                // Totals without an evaluator are left alone and the text keeps referring to the
                // source total.
                if (sourceTotal != null && sourceTotal.Evaluator != null)
                {
                    var cloneId = GetCloneId(identTextObject.Name);
                    identTextObject.Text = identTextObject.Text.Replace(sourceTotal.Name, sourceTotal.Name + cloneId);
                    // Several cloned objects can share one suffix, so the per-clone total is
                    // created only once.
                    if (!report.Report.Dictionary.Totals.OfType<Total>().Any(t => t.Name == sourceTotal.Name + cloneId))
                    {
                        var newTotal = new Total
                        {
                            Name = sourceTotal.Name + cloneId,
                            Expression = sourceTotal.Expression,
                            EvaluateCondition = sourceTotal.EvaluateCondition,
                            Evaluator = databands.FirstOrDefault(b => b.Name == sourceTotal.Evaluator.Name + cloneId),
                        };

                        report.Report.Dictionary.Totals.Add(newTotal);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the name from the marker to its end, e.g. "Cell3_CLONED_2" gives "_CLONED_2";
        /// null or empty names give null.
        /// </summary>
        private static string GetCloneId(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var cloneIndex = name.IndexOf("_CLONED_", StringComparison.InvariantCulture);
            return name.Substring(cloneIndex, name.Length - cloneIndex);
        }

        public void StoreReportSettings()
        {
            // Serializes the whole wrapper under the id of the template it was built from.
            _settings[_templateId] = TemplateSerializer.Serialize(_report);
        }

        /// <summary>
        /// Called by the change tracker, so every tracked edit rewrites the stored entry right
        /// away.
        /// </summary>
        private void ReportChanged(object sender, EventArgs e)
        {
            StoreReportSettings();
        }
        #endregion
        #region Props
        public SmartReportSettings Settings
        {
            get { return _settings; }
        }

        public SmartReportWrapper Report
        {
            get { return _report; }
            private set { SetProperty(ref _report, value, "Report"); }
        }

        #endregion

        #region Report preparation
        /// <summary>
        /// Меняет страницы и т.д. в соответствии с конфигурацией, загруженной в сеттинги.
        /// Не должна быть вызвана на обьекте сеттингов.
        /// </summary>
        public void PrepareReport()
        {            
            // Очищаем главный репорт
            if (Report.OldMode)
            {
                return;
            }
            // Every data band is removed from both ChildObjects and Bands; ToArray is needed
            // because both collections change inside the loop.
            foreach (var band in Report.MainPage.Bands.OfType<DataBand>().ToArray())
            {
                Report.MainPage.ChildObjects.Remove(band);
                Report.MainPage.Bands.Remove(band);
            }

            // Размещаем страницы в главном репорте
            foreach (var pageWrapper in
                Report.Pages.Where(p => p.IsVisible).OrderBy(p => p.Order))
            {
                // Only visible pages are placed, in ascending Order, each through its
                // ParentDataBand.
                Report.MainPage.Bands.Add(pageWrapper.ParentDataBand);

                // Изменяем таблицы
                foreach (var tableBandWrapper in pageWrapper.FlatBands.OfType<TableBandWrapper>())
                {
                    AdjustTable(tableBandWrapper);
                }
            }
            // Изменяем таблицы в отдельных страницах
            foreach (var page in Report.Pages.OfType<TablePageWrapper>())
            {
                // Table pages are adjusted whether or not they are visible.
                AdjustTable(page);
            }
        }

        /// <summary>
        /// Hidden columns lose their header, data and total cells from the layout, while a column
        /// with a hidden total keeps its total cell but draws the text in the fill colour, so the
        /// cell still takes up its space.
        /// </summary>
        private void AdjustTable(ITableElement tableElement)
        {
            // Удаляем из лейаута невидимые колонки
            foreach (var column in tableElement.Columns.Where(c => !c.IsVisible))
            {
                RemoveFromParent(column.Header);
                RemoveFromParent(column.Data);
                RemoveFromParent(column.Total);
            }
            // Делаем невидимыми текстовые колонки итогов
            foreach (var column in tableElement.Columns.Where(c => c.Total != null && !c.TotalIsVisible))
            {
                column.Total.TextColor = column.Total.FillColor;
            }
            foreach (var column in tableElement.Columns.Where(c => c.TotalEx != null && !c.TotalIsVisible))
            {
                column.TotalEx.TextColor = column.TotalEx.FillColor;
            }
        }

        void RemoveFromParent(TextObject text)
        {
            // A missing cell, or one whose parent cannot remove children, is skipped.
            if (text == null) return;
            var parent = text.Parent as IParent;
            if (parent == null) return;
            parent.RemoveChild(text);
        }
        #endregion

        /// <summary>
        /// Signalled when a build finishes or is skipped, and by Dispose; Reset blocks on it.
        /// </summary>
        public ManualResetEvent Initialized
        {
            get { return _initialized; }
        }

        public void Dispose()
        {
            if (_initThread != null && _initThread.IsAlive)
            {
                // A running build thread is stopped before handlers are detached and the report is
                // disposed.
                _initThread.Abort();
            }
            if (_settings != null)
            {
                _settings.PropertyChanged -= SettingsChanged;
            }
            if (_tracker != null)
            {
                _tracker.Changed -= ReportChanged;
            }
            if (Report != null)
            {
                Report.Dispose();
            }
            // Set last so that any thread still waiting on Initialized is released.
            _initialized.Set();
        }
    }
}
