using System;
using System.Collections.Generic;
using System.Threading;
using Welnovel.Panel.ColumnUtils;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Xunit;

namespace Welnovel.Panel.Tests
{
    public class ColumnUtilsTests
    {
        /// <summary>
        /// Records each popup text with its parameters filled in, so the test compares final
        /// strings.
        /// </summary>
        private class Popup : IPopupMessageService
        {
            public readonly List<string> Messages = new List<string>();

            public void ShowMessage(string message, string[] messageParams, uint color)
            {
                Messages.Add(string.Format(message, messageParams));
            }
        }

        [Fact]
        public void SavingTheColumnConfigWithoutUsbDrivesTellsTheUser()
        {
            var popup = new Popup();
            // MessageHelper is static. The popup service is cleared in finally so later tests do
            // not write into this list.
            MessageHelper.Init(null, popup);
            try
            {
                // The test machine has no removable media, so nothing is written.
                ColumnConfigurator.Instance.SaveColumnConfig(new Param("J", 1, "ColumnType", new ParamInfos()));
                Assert.Equal(new[] { "No USB drives" }, popup.Messages);
            }
            finally
            {
                MessageHelper.Init(null, null);
            }
        }
    }
}
