using System;
using System.Windows.Media.Imaging;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;
using Microsoft.Win32;

namespace Welnovel.Converter.Analytic2Plugin
{
    internal class Analytic2ProjectPresenter : ProjectPresenter
    {
        public Analytic2ProjectPresenter(string path, CollectionPresenter parent) : base(path, parent)
        {
        }

        protected override void SetName(string value)
        {
            try
            {
                // Only the file name without extension is swapped; the folder part of the path
                // and the extension are kept as they are.
                var oldPath = System.IO.Path.GetFileNameWithoutExtension(Path) ?? "";
                var newPath = value;
                var oldFileName = System.IO.Path.GetFileName(Path) ?? "";
                var newFullPath = Path.Substring(0, Path.Length - oldFileName.Length) + newPath +
                    oldFileName.Substring(oldPath.Length);
                // The 32-bit registry view is used so the key is found under the same node on
                // 64-bit Windows as on 32-bit.
                var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                    RegistryView.Registry32)
                    .OpenSubKey("Software\\Welnovel\\Analytic250\\RecordManager\\Projects\\" + Project.Id, true);
                // With no registry entry the file is still moved, so the project file and its
                // record can disagree.
                // The stored path may carry a "localhost:" server prefix for Firebird; it is
                // stripped to get a plain file path for the move.
                System.IO.File.Move(Path.Replace("localhost:", ""), newFullPath.Replace("localhost:", ""));
                if (key != null)
                {
                    key.SetValue("Name", value);
                    key.SetValue("Path", newFullPath);
                }
                // Runs only after a successful move; any failure is logged and the parent is not
                // updated.
                _parent.Update(value);
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage(this, e, "{425EFA86-69E9-4923-9F45-1BF63FC03893}");
            }
        }

        protected override BitmapImage GetImage()
        {
            return IconToBitmapImage(ImageResources.Analytic2Images.project);
        }

        protected override ProjectBase GetProjectInstance(string path)
        {
            return new Analytic2Project(path) {ProjectId = ProjectId};
        }
    }
}
