using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using UPSMonitor;
using UPSMonitor.ViewModels;
using Xunit;

namespace Welnovel.Programs.Tests
{
    // UPSMonitor's start (App_OnStartup, WPF) hosts UpsMonitorService with the tray's view model at the endpoint of
    // its .config; Browser's UPS monitor button (PageStart.StartUpsMonitor, WPF) calls it through UpsMonitorClient's
    // default endpoint in Browser's .config. Each side runs here in a domain with its program's .config. The service
    // runs the tray's Show and Hide commands, whose checks need WPF's Application: Mono lacks it, so the calls end there.
    public class UpsMonitorServiceTests
    {
        [Fact]
        public void BrowsersUpsButtonRunsTheTrayCommandsOfTheRunningMonitor()
        {
            var upsMonitor = Domain("UPSMonitor.exe.config");
            var browser = Domain("Browser.exe.config");
            // Mono's WCF looks the contract named by the .config up in the loaded assemblies in turn and stops at one
            // with WPF types (UPSMonitor, which this assembly brings in): Browser is loaded first, as in its process.
            browser.Load(typeof(UpsMonitorClient).Assembly.FullName);
            try
            {
                upsMonitor.DoCallBack(() =>
                {
                    var host = new ServiceHost(new UpsMonitorService(new NotifyIconViewModel()));
                    host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
                    host.Open();
                    AppDomain.CurrentDomain.SetData("host", host);
                });
                browser.DoCallBack(() =>
                {
                    using (var upsMonitorClient = new UpsMonitorClient())
                    {
                        upsMonitorClient.Open();
                        AppDomain.CurrentDomain.SetData("Show", Fault(upsMonitorClient.ShowMainWindow));
                        AppDomain.CurrentDomain.SetData("Hide", Fault(upsMonitorClient.HideMainWindow));
                        upsMonitorClient.Close();
                    }
                });
                foreach (var call in new[] { "Show", "Hide" })
                {
                    var fault = (string)browser.GetData(call);
                    Assert.Contains("UpsMonitorService." + call + "MainWindow", fault);
                    Assert.Contains("SimpleDelegateCommand.CanExecute", fault);
                    Assert.Contains("PresentationFramework", fault);
                }
            }
            finally
            {
                upsMonitor.DoCallBack(() => ((ServiceHost)AppDomain.CurrentDomain.GetData("host"))?.Close());
                AppDomain.Unload(browser);
                AppDomain.Unload(upsMonitor);
            }
        }

        private static string Fault(Action call)
        {
            var fault = Assert.Throws<FaultException<ExceptionDetail>>(call);
            return fault.Detail.Message + "\n" + fault.Detail.StackTrace;
        }

        private static AppDomain Domain(string config)
        {
            var directory = Path.GetDirectoryName(typeof(UpsMonitorServiceTests).Assembly.Location);
            return AppDomain.CreateDomain(config, null,
                new AppDomainSetup { ApplicationBase = directory, ConfigurationFile = Path.Combine(directory, config) });
        }
    }
}
