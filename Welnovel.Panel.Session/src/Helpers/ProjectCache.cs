/*
 * Keeps one opened chromatogram project per path and, for each, tracks the newest dated version of
 * every method. A method file name, stripped of folder and extension, is decoded by DalreLia into
 * an original name and a date. The map keys on the original name and stores the encoded name of
 * the chosen version. It is filled at construction, extended when the project's method list
 * reports additions, and filled lazily by GetLastDateMethod on a miss.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Project;

namespace Welnovel.Panel.Session.Helpers
{
    public class ProjectWrapper : IDisposable
    {
        private readonly Project _project;
        /// <summary>
        /// Maps an original method name to the encoded name of its chosen version; a null value
        /// records that no version was found.
        /// </summary>
        readonly ConcurrentDictionary<string, string> _lastDateMethods = new ConcurrentDictionary<string, string>();

        public ProjectWrapper(Project project)
        {
            _project = project;
            if (_project.Methods is INotifyCollectionChanged)
                ((INotifyCollectionChanged)_project.Methods).CollectionChanged += MethodsCollectionChanged;
            AdjustMethods();
        }

        public Project Project
        {
            get { return _project; }
        }

        private void AdjustMethods()
        {
            // The lock makes each read-then-write sequence atomic; the concurrent dictionary alone
            // only protects single operations.
            lock (_lastDateMethods)
            {
                var allMethods =
                   _project.Methods.Select(m => DalreLia.DecodeName(Path.GetFileNameWithoutExtension(m))).Where(MethodsFilter)
                               .ToArray();

                var groupMethods = allMethods.GroupBy(m => m.OriginalName);

                foreach (var group in groupMethods)
                {
                    // Within each group the entry that comes last in the project's method list
                    // wins; no date ordering is applied here.
                    _lastDateMethods[group.Key] = group.Last().ToString();
                }
            }

        }

        private bool MethodsFilter(DalreLiaMethodName m)
        {
            return true;
        }

        private void MethodsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (_lastDateMethods)
            {
                // Only added names are processed. A new version replaces the stored one only when
                // its date is strictly later, so an equal date keeps the stored entry.
                if (e.NewItems != null)
                {
                    var newMethods =
                      e.NewItems.OfType<string>().Select(m => DalreLia.DecodeName(Path.GetFileNameWithoutExtension(m))).Where(
                          MethodsFilter);
                    foreach (var newMethod in newMethods)
                    {
                        string methodName;
                        if (!_lastDateMethods.TryGetValue(newMethod.OriginalName, out methodName))
                        {
                            _lastDateMethods[newMethod.OriginalName] = newMethod.ToString();
                        }
                        else if (newMethod.DateTime > DalreLia.DecodeName(methodName).DateTime)
                            _lastDateMethods[newMethod.OriginalName] = newMethod.ToString();

                    }
                }
            }
        }


        public void Dispose()
        {
            _project.Dispose();
            if (_project.Methods is INotifyCollectionChanged)
                ((INotifyCollectionChanged)_project.Methods).CollectionChanged -= MethodsCollectionChanged;
        }

        public string GetLastDateMethod(string originalMethod)
        {
            if (string.IsNullOrEmpty(originalMethod))
                return null;
            lock (_lastDateMethods)
            {
                string lastDateMethod;
                // A cached entry, including a stored null, is returned without rescanning the
                // project.
                if (_lastDateMethods.TryGetValue(originalMethod, out lastDateMethod))
                    return lastDateMethod;
                var allMethods =
                   _project.Methods.Select(m => DalreLia.DecodeName(Path.GetFileNameWithoutExtension(m))).
                               ToArray();
                var matchingMethods = allMethods.Where(m => m.OriginalName == originalMethod).ToArray();
                // On a miss, names with a matching original name are sorted by date so the last is
                // the newest; with no match LastOrDefault yields null.
                var orderedMethods = matchingMethods.OrderBy(m => m.DateTime);
                var methodNames = orderedMethods.Select(m => m.ToString());
                var lastMethod = methodNames.LastOrDefault();

				// The result is stored even when null, so repeated misses for the same name skip
				// the scan.
				_lastDateMethods[originalMethod] = lastMethod;
                return lastMethod;
            }
        }
    }

    public class ProjectCache
    {
        private readonly ConcurrentDictionary<string, ProjectWrapper> _projects;

        /// <summary>
        /// Single shared cache, created by the static constructor before first use.
        /// </summary>
        public static ProjectCache Instance { get; private set; }

        static ProjectCache()
        {
            Instance = new ProjectCache();
        }

        private ProjectCache()
        {
            _projects = new ConcurrentDictionary<string, ProjectWrapper>();
        }

        public ProjectWrapper this[string path]
        {
            get
            {
                // GetOrAdd alone may run its factory more than once under contention and open the
                // same project twice; the lock lets only one caller create a wrapper for a path.
                // Keys compare as exact strings, so differently written paths get separate
                // wrappers.
                lock (_projects)
                {
                    return _projects.GetOrAdd(path, s => new ProjectWrapper(Welnovel.Chromatogram.Project.ProjectManager.CreateProject(path)));
                }
            }
        }
    }
}
