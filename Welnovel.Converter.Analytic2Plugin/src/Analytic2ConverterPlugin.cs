/*
 * Exposes the Analytic 2.x format to the converter host as an MEF export and hands out presenters,
 * projects and chromatograms. A new project is created as a database file and registered in the
 * registry. The presenter cache is then reset, so the project list rebuilds. Chromatograms are
 * read through an IbProvider opened on the project path. A single read opens its own provider. A
 * lazy sequence shares one provider and closes it after the last item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Welnovel.Converter.Analytic2Plugin.Controls;
using Welnovel.Converter.Analytic2Plugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;
using Welnovel.Converter.Analytic2Plugin.Properties;
using Analytic2Chromatogram = Welnovel.Converter.Analytic2Plugin.DataClasses.Analytic2Chromatogram;

namespace Welnovel.Converter.Analytic2Plugin
{
    [Export(typeof(IConverterPlugin))]
    public class Analytic2ConverterPlugin : IConverterPlugin, IBasicProjectPlugin
    {
        private Presenter _presenter;

        public string Name => Analytic2Consts.ID;

        public string[] Extension
        {
            get { return new[] { Analytic2Consts.EXTENSION }; }
        }

        public string Format => string.Format(Resources.Format, Analytic2Consts.SPECIFIC_ID, Extension[0]);

        /// <summary>
        /// Created on first access and reused, so CreateProject's cache reset reaches the same
        /// presenter the host shows.
        /// </summary>
        public Presenter Root => _presenter ?? (_presenter = new Analytic2Presenter());

        public ProjectBase GetProjectByPath(string path)
        {
            return new Analytic2Project(path);
        }

        public ProjectBase CreateProject(string projectName)
        {
            var path =
                System.IO.Path.Combine(@"C:\Аналитик 2.6\Проекты", projectName + Analytic2Consts.EXTENSION.Replace("*", ""));

            // The order is database file, registry entry, then cache reset, so the rebuilt list
            // already sees the new registry record.
            IbProvider.CreateDataBase(path);
            AnlProjectManager.RegisterProject(path);
            ((Analytic2Presenter)Root).ResetCache();
            ((Analytic2Presenter) Root).ChangeCollection(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
            return GetProjectByPath(path);
        }


        public string GetNextNewProjectName()
        {
            return "Новый проект";
        }

        public string Id => Analytic2Consts.ID;

        public ChromatogramBase GetChromatogramByPath(string projectPath, string chromatogramPath)
        {
            // Declared outside the try so the finally can close it when opening or reading fails;
            // any failure is logged and null is returned.
            IbProvider provider = null;
            try
            {
                provider = new IbProvider(projectPath);
                var chromatogram = new Analytic2Chromatogram();
                chromatogram.FromNative(
                    new Analytic2ProjectDataPack(chromatogramPath, provider));
                return chromatogram;
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage(this, e, "{D8B12B88-933D-4FC6-8230-C6A4F2BC4EFD}");
            }
            finally
            {
                provider?.Close();
            }
            return null;
        }

        public IEnumerable<ChromatogramBase> GetChromatogramsByPath(string projectPath, IList<string> chromatograms,
            ProgressEventHandler progress)
        {
            // As an iterator, nothing runs until enumeration starts; the provider is opened then
            // and closed after the last path is yielded.
            var provider = new IbProvider(projectPath);
            var progressValue = 0;
            foreach (var path in chromatograms)
            {
                var chromatogram = new Analytic2Chromatogram();
                chromatogram.FromNative(
                    new Analytic2ProjectDataPack(path, provider));
                yield return chromatogram;
                // Runs after the consumer takes each item, passing 0 for the first, 1 for the
                // second and so on.
                progress?.Invoke(progressValue++);
            }
            provider.Close();
        }

        public ChromatogramBase GetChromatogramInstance()
        {
            return new Analytic2Chromatogram();
        }


        public TargetPathControlBase TargetPathControl => new Analytic2TargetPathControl();

        public bool IsSendableByEmail => false;

        public string FriendlyName => Analytic2Consts.FRIENDLY_NAME;

        /// <summary>
        /// Matches the value Analytic2Project reports.
        /// </summary>
        public int ProjectTypeId => 2;

        public bool IsFolderProject => false;
    }
}
