using System.Collections.Generic;
using Microsoft.Win32;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Xunit;

namespace Welnovel.Panel.UI.Tests
{
    /// <summary>The services of Welnovel.Panel.UI.Common under the Panel's screens: popup messages and the tablet switch of the on-screen keyboard.</summary>
    public class PanelUiCommonTests
    {
        [Fact]
        public void PopupMessageClearsThenShowsTheMessageOnceTheWindowHasSetItsDelegate()
        {
            var shown = new List<string>();
            // With no delegate set, the message has nowhere to go and is dropped, so "lost" never
            // appears in the list.
            PopupMessageService.SetMessageDelegate(null);
            PopupMessageService.ShowMessage("lost");

            PopupMessageService.SetMessageDelegate((text, color) => shown.Add(text + "|" + color.ToString("X")));
            PopupMessageService.ShowMessage("Нет связи с хроматографом");
            PopupMessageService.SetMessageDelegate(null);

            // Each message arrives twice: first as an empty text that clears the popup, then as
            // the text itself, both in the same colour.
            Assert.Equal(new[] { "|FFFF0000", "Нет связи с хроматографом|FFFF0000" }, shown);
        }

        [Fact]
        public void TheKeyboardShowsOnATabletNamedByTheIsTabletValueOfThePanelKey()
        {
            const string key = @"Software\Welnovel\CrystallPanels2";
            // Whether the key existed decides the cleanup. An existing key loses only the test
            // value, while a key made here is removed whole.
            var existed = Registry.LocalMachine.OpenSubKey(key) != null;
            using (var panelKey = Registry.LocalMachine.CreateSubKey(key))
                panelKey.SetValue("IsTablet", 1);
            try
            {
                Assert.True(RegistryHelper.IsTablet);
                // A missing value, or a missing key, gives the type's default instead of throwing.
                Assert.Equal(0, RegistryHelper.GetValue<int>(key, "Missing"));
                Assert.Null(RegistryHelper.GetValue<string>(key + @"\Missing", "IsTablet"));
            }
            finally
            {
                if (existed)
                    using (var panelKey = Registry.LocalMachine.CreateSubKey(key))
                        panelKey.DeleteValue("IsTablet", false);
                else
                    Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }
    }
}
