/*
 * Base class for settings objects that are stored as XML files in a hidden .config folder. The
 * constructor works out the folder and the file path. Load deserializes from that file and copies
 * both paths from the default instance onto the loaded object. If the file is missing or reading
 * it fails, Load returns the default instance itself. Save raises OnSave before writing, so
 * handlers can adjust fields first.
 */
using System;
using System.IO;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    public abstract class AppConfig
    {
        private String _rootPath;
        private String _fullPath;

        public event Action OnSave;

        public void RaiseOnSave()
        {
            Action handler = OnSave;
            if (handler != null)
            {
                handler();
            }
        }

        public void Save()
        {
            RaiseOnSave();
            try
            {
                if (!Directory.Exists(_rootPath))
                {
                    // The folder is made hidden only when Save creates it. Exceptions from
                    // creating the folder or serializing are swallowed inside this try.
                    Directory.CreateDirectory(_rootPath).Attributes |= FileAttributes.Hidden;
                }

                Serializer.SerializeToXml(this, _fullPath);
            }
            catch
            {
            }
        }

        public static T Load<T>(T defaultAppConfig) where T : AppConfig
        {
            try
            {
                if (File.Exists(defaultAppConfig._fullPath))
                {
                    var c = Serializer.DeserializeFromXml<T>(defaultAppConfig._fullPath);
                    if (c != null)
                    {
                        c._rootPath = defaultAppConfig._rootPath;
                        c._fullPath = defaultAppConfig._fullPath;
                        return c;
                    }
                }
            }
            catch
            {
            }

            return defaultAppConfig;
        }

        protected AppConfig(String name, params String[] paths)
        {
            // With paths "A","B" this gives A\B\.config. A relative result is placed under the
            // common application data folder, so name "X" ends at ...\A\B\.config\X.xml.
            var p = Path.Combine(paths.Concat(new[] { ".config" }).ToArray());
            _rootPath = Path.IsPathRooted(p) ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), p);
            _fullPath = Path.Combine(_rootPath, name + ".xml");
        }
    }
}
