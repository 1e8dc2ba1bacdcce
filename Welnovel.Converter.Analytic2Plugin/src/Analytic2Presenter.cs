/*
 * Shows the registered Analytic 2.x projects as one root node. Project records come from the
 * registry, and each is wrapped in a project presenter and sorted by name. The node's path and
 * name are fixed, so renaming does nothing. Deleting closes the project and removes its file and
 * registry record. It then resets the cache and raises a Reset change so the list is rebuilt.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media.Imaging;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic2Plugin
{
    internal class Analytic2Presenter : ProjectsManagerPresenter
    {
        public override string Path
        {
            get { return "{C63D1E3E-5E0B-4E7E-B325-7B690217936F}"; }
            set { }
        }

        protected override void SetName(string value)
        {
        }

        protected override string GetName()
        {
            return Properties.Resources.Projects;
        }

        protected override BitmapImage GetImage()
        {
            return IconToBitmapImage(ImageResources.Analytic2Images.anlprojects);
        }

        protected override IEnumerable<Presenter> GetPresenters()
        {
            var records = AnlProjectManager.GetRecords().ToList();
            // The list is rebuilt only when the record count differs from the cached count; e.g. 3
            // cached and 4 records closes the three and builds four new presenters.
            if (Projects.Count != records.Count)
            {
                CloseProjects();
                Projects.Clear();
                var collection = records.Select(projectRecord => new Analytic2ProjectPresenter(projectRecord.Path, this)
                {ProjectId = projectRecord.Id}).Cast<ProjectPresenter>().ToList();
                Projects.AddRange(collection.OrderBy((ProjectPresenter p) => p.Name));
            }
            return Projects;
        }

        protected override string GetId()
        {
            return Analytic2Consts.ID;
        }

        protected override void DeleteProject(string projectPath)
        {
            var project = Projects.Where(project1 => project1.Path == projectPath).FirstOrDefault();
            // An unknown path is ignored, leaving the file and the registry untouched.
            if (project == null)
            {
                return;
            }
            // The project is closed before its file is deleted; a file or registry failure is only
            // logged, and the list is still refreshed.
            project.Project.Close();
            try
            {
                if (System.IO.File.Exists(projectPath))
                {
                    System.IO.File.Delete(projectPath);
                }
                AnlProjectManager.DeleteProject(project.ProjectId);
            }
            catch (System.Exception e)
            {
                EventsLogger.Current.ErrorMessage("Невозможно удалить проект", e, "{CD4F6B57-29D5-41D9-A75D-208E78899951}");
            }
            ResetCache();
            ChangeCollection(NotifyCollectionChangedAction.Reset);
        }
    }
}
