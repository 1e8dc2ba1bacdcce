/*
 * Loads a method file into the active profile. It reads the package and its channel list, records
 * the file name as the last method, and activates the channels on one or more sessions. It then
 * sends the package's instrument XML in Run mode and may start the run. When there are several
 * sessions, the user picks them through an editor shown on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Session;
using Welnovel.Panel.TaskManager.Helpers;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Properties;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Welnovel.Panel.UI.Helpers
{
    static class MethodLoader
    {
        /// <summary>
        /// With exactly one session, the channels go straight to it. With several, the user chooses
        /// only when none of them has ChannelsSettings; if any does, nothing is activated here.
        /// With zero sessions, All is true and an empty editor is shown.
        /// </summary>
        static void ActivateChannels(IList<string> channels, Profile.Profile profile)
        {
            if (channels == null || channels.Count == 0)
                return;

            if (profile.Sessions.Items.Count == 1)
            {
                profile.ActivateChannels(channels, profile.Sessions.Items[0]);
                return;
            }

            if (profile.Sessions.Items.All(s => string.IsNullOrEmpty(s.ChannelsSettings)))
            {
                PanelThreadHelper.Invoke(() =>
                {
                    var items = profile.Sessions.Items.Select(i => new
                    {
                        Session = i,
                        EditableItem = new EditableItem<bool>(i.Name, null){Value = false}
                    }).ToArray();

                    var editor = new EditorControl
                        {
                            Title = Resources.MethodLoader_ActivateChannels,
                            EditableItems = items.Select(i => i.EditableItem).ToArray()
                        };

                    // Activation happens only after the editor closes with Confirm set, and only
                    // for the sessions that were ticked.
                    editor.Exited += () =>
                        {
                            if (!editor.Confirm) 
                                return;

                            foreach (var s in items.Where(i => true.Equals(i.EditableItem.Value)).Select(i => i.Session))
                            {
                                profile.ActivateChannels(channels, s);
                            }
                        };

                    ContentHostingService.Show(editor);
                });
            }
        }

        public static void LoadMethod(string method, bool runMethod)
        {
            if (!File.Exists(method)) return;
            IList<string> channels;
            var package = MethodHelper.GetChannels(MethodHelper.GetPackage(method), out channels);
            // The last method name is stored before the profile check, so it updates even when no
            // profile is active.
            LastMethodHelper.Instance.LastMethod = Path.GetFileName(method);
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) return;
            ActivateChannels(channels, profile);
            if (profile.Instrument == null) return;

            // Instrument calls run on a worker thread, and SetModeXml is issued before
            // RunMethod(0) within the same work item.
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                profile.Instrument.SetModeXml(ModeType.Run, package.Chromatogram.InstrumentXml);

                if (runMethod)
                    profile.Instrument.RunMethod(0);
            });

            // The audit entry is written as soon as the work is queued, not after the instrument
            // accepts the method.
            InstrumentAudit.Start(Resources.TransferredMethodLog, method);
        }
    }
}
