/*
 * Reads, adds and removes Analytic 2.x project records stored as subkeys of one HKEY_LOCAL_MACHINE
 * key, always through the 32-bit registry view. Each subkey name is the record's id. The
 * presenters read records to build their list. CreateProject registers new files here, and
 * deleting a project removes its subkey.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Welnovel.Converter.Analytic2Plugin
{
    public static class AnlProjectManager
    {
        private const string ProjectsKey = "Software\\Welnovel\\Analytic250\\RecordManager\\Projects\\";

        /// <summary>
        /// As a lazy iterator it keeps the registry keys open while the caller enumerates, and a
        /// missing Projects key yields nothing. Absent values become empty strings through
        /// Convert.ToString.
        /// </summary>
        public static IEnumerable<ProjectRecord> GetRecords()
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var projectsKey = localMachine.OpenSubKey(ProjectsKey, false))
                {
                    var projectsKeyNames = projectsKey?.GetSubKeyNames();
                    if (projectsKeyNames != null)
                    {
                        foreach (var projectsKeyName in projectsKeyNames)
                        {
                            using (var key = projectsKey.OpenSubKey(projectsKeyName))
                            {
                                if (key != null)
                                {

                                    // Id comes from the subkey name, not from the stored Id value.
                                    yield return new ProjectRecord
                                    {
                                        Comment = Convert.ToString(key.GetValue("Comment")),
                                        Name = Convert.ToString(key.GetValue("Name")),
                                        Path = Convert.ToString(key.GetValue("Path")),
                                        Version = Convert.ToString(key.GetValue("Version")),
                                        Id = projectsKeyName
                                    };
                                }
                            }
                        }
                    }
                }
            }
        }

        public static void RegisterProject(string path)
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var projectsKey = localMachine.OpenSubKey(ProjectsKey, true))
                {
                    // A missing Projects key makes the call return without effect.
                    if (projectsKey == null) return;
                    // The "B" format gives a braced GUID, used both as the subkey name and as the
                    // stored Id value.
                    var projectId = Guid.NewGuid().ToString("B");
                    var newProject = projectsKey.CreateSubKey(projectId);
                    if (newProject == null) return;
                    newProject.SetValue("Path", path);
                    newProject.SetValue("Id", projectId);
                    // Name is the file name without extension, e.g. "C:\p\Demo.ANP" gives "Demo".
                    newProject.SetValue("Name", System.IO.Path.GetFileNameWithoutExtension(path) ?? "");
                    newProject.SetValue("Version", "10");
                }
            }
        }


        public static void DeleteProject(string id)
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                // DeleteSubKey throws when the key is missing or has subkeys; the presenter's
                // DeleteProject catches and logs this.
                localMachine.DeleteSubKey(ProjectsKey + id);
            }
        }
    }
}
