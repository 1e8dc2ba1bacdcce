/*
 * Keeps one shared, observable list of running chromatogram converters and starts new imports into
 * a target project. Convert resolves each buffer entry to its source project through the plugin
 * manager and collects the matching chromatograms. It then creates a ChromatogramsConverter, adds
 * it to the list through the GUI dispatcher and starts it asynchronously. When the converter
 * reports completion, it is removed from the list the same way. Any failed lookup logs a message
 * and returns null without starting a conversion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Welnovel.Converter.Common.CommonControls;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.CommonTypes.Helpers;

namespace Welnovel.Converter.Common
{
    public class ConvertionManager : ObservableCollection<ChromatogramsConverter>
    {
        private static ConvertionManager _instance;
        public static ConvertionManager Instance
        {
            // Created on first access and kept for the life of the process; there is no locking
            // around creation.
            get { return _instance ?? (_instance = new ConvertionManager()); }
        }

        public ChromatogramsConverter Convert(ProjectBase targetProject)
        {
            var buffer = ChromatogramsBufferSerializer.FromClipboard();
            return Convert(targetProject, buffer);
        }

        public ChromatogramsConverter Convert(ProjectBase targetProject, ChromatogramBuffers chromatogramBuffers)
        {
            // Saved so the MultiProject branch can restore it if the dialog or the project lookup
            // throws.
            var previousProjectId = targetProject.ProjectId;

            try
            {
                // For a MultiProject the id is cleared and then chosen again through the dialog.
                // If any step throws, the previous id is restored and no import is started.
                if (targetProject is MultiProject)
                {
                    targetProject.ProjectId = null;
                    var ent = DialogCheckFormat.Execute();
                    targetProject.ProjectId = ent.GetProjectByPath(targetProject.Path).Id;
                }
            }
            catch (Exception ex)
            {
                targetProject.ProjectId = previousProjectId;
                EventsLogger.Current.InfoMessage(this, ex.Message);
                return null;
            }

            var allChromatograms = new List<ChromatogramBase>();
            // Every buffer must resolve to a plugin, a project and a non-empty chromatogram list;
            // the first one that does not aborts the whole import, even if earlier buffers
            // matched.
            foreach (var chromatogramsBuffer in chromatogramBuffers)
            {
                var plugin = PluginsManager.Instance.GetPluginById(chromatogramsBuffer.PluginId);

                if (plugin == null)
                {
                    EventsLogger.Current.InfoMessage(this, string.Format("Нет плагина с идентификатором {0}", chromatogramsBuffer.PluginId));
                    return null;
                }

                var project = plugin.GetProjectByPath(chromatogramsBuffer.ProjectPath);
                if (project == null)
                {
                    EventsLogger.Current.InfoMessage(this, string.Format("Нет проекта {0}", chromatogramsBuffer.ProjectPath));
                    return null;
                }

                if (chromatogramsBuffer.Chromatograms == null || !chromatogramsBuffer.Chromatograms.Any())
                {
                    EventsLogger.Current.InfoMessage(this, "Нет хроматограмм в буфере обмена");
                    return null;
                }
                project.ChromatogramsExt.GetEnumerator();

                // Blocks the calling thread, with no timeout, until the source project's
                // Initialized handle is signaled.
                project.Initialized.WaitOne();
                // Pairs every project chromatogram with every path in the buffer and keeps those
                // whose paths are equal ignoring case, skipping null or empty paths on either
                // side. Example: with project chromatograms A.cdf and B.cdf and buffer paths
                // "b.CDF" and "B.cdf", B.cdf is added twice and A.cdf not at all; results follow
                // the project's order, not the buffer's.
                allChromatograms.AddRange(project.ChromatogramsExt.SelectMany(chromatogram => chromatogramsBuffer.Chromatograms, (chromatogram, chromatogramPath) => new {chromatogram, chromatogramPath}).Where(b => !string.IsNullOrEmpty(b.chromatogram.Path) && !string.IsNullOrEmpty(b.chromatogramPath) && b.chromatogram.Path.ToUpper() == b.chromatogramPath.ToUpper()).Select(b => b.chromatogram));
            }
            var converter = new ChromatogramsConverter(allChromatograms.ToList(), targetProject);
            try
            {
                // Removal from the list is driven by this handler; it is attached before
                // ConvertAsync is called, so completion cannot be missed.
                converter.ConvertionFinished += ConverterConvertionFinished;

                // The collection is changed through the GUI dispatcher, since WPF views bound to
                // an ObservableCollection expect change notifications on that thread.
                ThreadHelper.QueueUserWorkItem(() =>
                                                 {
                                                     try
                                                     {
                                                         GuiDispatcher.Invoke(new Action(() => Add(converter)), System.Windows.Threading.DispatcherPriority.Normal);
                                                     } catch (Exception e)
                                                     {
                                                         EventsLogger.Error(this, e, "{C735091C-329D-47CE-AA6E-210C1E76562A}");
                                                     }
                                                 });
            } catch (Exception ex)
            {
                EventsLogger.Current.ErrorMessage(this, ex, "{CFA78A98-6D21-41F3-856D-3F915CCB4E09}", false);
            }

            // Started whether or not the subscription and queuing above succeeded.
            converter.ConvertAsync(true);

            return converter;
        }

        /// <summary>
        /// Detaches itself, so it runs once per converter, then removes the converter through the
        /// GUI dispatcher at Background priority; a sender that is not a ChromatogramsConverter is
        /// ignored.
        /// </summary>
        private void ConverterConvertionFinished(object sender, EventArgs e)
        {
            var converter = sender as ChromatogramsConverter;
            if (converter == null) return;

            converter.ConvertionFinished -= ConverterConvertionFinished;

            ThreadHelper.QueueUserWorkItem(() =>
                                      {
                                          try
                                          {
                                              GuiDispatcher.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                                            new Action(() => Remove(converter)));
                                          } catch (Exception exception)
                                          {
                                              EventsLogger.Error(this, exception, "{0C13DEB8-AA37-4DA4-A3FB-360CB5D82F5F}");
                                          }
                                      });
        }
    }
}
