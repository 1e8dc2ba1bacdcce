/*
 * Editor control for a Modbus slave client's register map: routed commands add, delete, sort,
 * load, save and export the parameters kept in the client's input and holding register sets. The
 * tab selection picks the set: index 0 means input registers with the AtInput table, any other
 * index means holding registers with AtHolding. Commands that touch registers dereference Client,
 * so it needs a value before they run. AddClick adds a fresh instance of the clicked menu item's
 * parameter type to the selected set.
 */
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.ModBus.Slave.UI.Helpers;
using Welnovel.ModBus.Slave.UI.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Converter.Logger;
using Microsoft.Win32;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    /// <summary>
    /// Логика взаимодействия для SlaveControl.xaml
    /// </summary>
    public partial class SlaveControl
    {
        public static readonly DependencyProperty ClientProperty =
            DependencyProperty.Register("Client", typeof (SlaveClient), typeof (SlaveControl),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Cached instances, one per parameter type, built on the first read of AvailableParams and
        /// never rebuilt afterwards.
        /// </summary>
        private ModBusParam[] _availableParams;

        [SuppressMessage("Microsoft.Design", "CA1062:Проверить аргументы или открытые методы", Justification = "<Ожидание>")]
        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        public SlaveClient Client
        {
            get { return (SlaveClient) GetValue(ClientProperty); }
            set { SetValue(ClientProperty, value); }
        }

        public SlaveControl()
        {
            InitializeComponent();
            
            // The presenter is a static slot, so the most recently constructed SlaveControl
            // receives every message. Clearing Text first makes a repeated identical message still
            // change the property, so anything reacting to Text changes fires again.
            ModBusMessageHelper.MessagePresenter = (s =>
                                                    { 
                                                        TbxPopupMessage.Text = "";
                                                        TbxPopupMessage.Text = s;   
                                                    });       
        }

        [SuppressMessage("Microsoft.Design", "CA1065:Проверить, вызовет ли создание экземпляров этого типа в данном методе какое-либо исключение.")]
        public FrameworkElement ExtControl
        {
            get
            {
                // Detaches the side button panel from its parent so the caller can place it
                // elsewhere; a WPF element can have only one parent, and adding it while still
                // attached would throw.
                StackPanel tc = LeftSideButtonsControl;
                var parent = tc.Parent as Panel;
                if (parent != null)
                {
                    parent.Children.Remove(tc);
                }
                return tc;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Проверить аргументы или открытые методы")]
        public IEnumerable<ModBusParam> AvailableParams
        {
            get
            {
                // Each type in ParamTypes is instantiated through its parameterless constructor
                // and results that are not ModBusParam are dropped. The Where is deferred, so the
                // filter runs again on each enumeration and handler changes apply without
                // rebuilding the cache.
                return
                    (_availableParams ??
                     (_availableParams =
                      (SlaveClientSerializer.ParamTypes.Select(Activator.CreateInstance).
                           OfType<ModBusParam>().ToArray()))).Where(RaiseAvailableParamsFilter);
            }
        }

        public event Predicate<ModBusParam> AvailableParamsFilter;

        [SuppressMessage("Microsoft.Design", "CA1062:Проверить аргументы или открытые методы")]
        private void CommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Проверить аргументы или открытые методы")]
        private void CommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ModBusParam par = e.OriginalSource as ModBusParam;
            if (par == null)
            {
                return;
            }
            
        }

        private void CommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only when the table of the selected tab has a selected parameter.
            AddressTable table = (TcRegisters.SelectedIndex == 0) ? AtInput : AtHolding;
            e.CanExecute = table.SelectedParam != null;
        }

        private void CommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RegistersSet registersSet = (TcRegisters.SelectedIndex == 0) ? Client.Cache.InputRegisters : Client.Cache.HoldingRegisters;
            AddressTable table = (TcRegisters.SelectedIndex == 0) ? AtInput : AtHolding;
            ModBusParam parm = table.SelectedParam;

            if (parm == null)
            {
                return;
            }

            // The parameter is disposed before it leaves the set; the selection then moves to the
            // last parameter in the table's set, or null when it is empty, which disables Delete.
            parm.Dispose();
            registersSet.Remove(parm);

            table.SelectedParam = table.RegistersSet.LastOrDefault();
            
        }

        private void CommandLoadCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandLoadExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadSettings();
        }

        private void LoadSettings()
        {
            try
            {
                var o = new OpenFileDialog
                                    {
                                        DefaultExt = ".mbs"
                                    };
                // Cancelling the dialog returns without touching the client.
                if (o.ShowDialog() == false)
                {
                    return;
                }
                // FileShare.ReadWrite lets other processes keep the file open while it is read.
                // Errors from the dialog, the file or SlaveClientSerializer.Load are logged and
                // not rethrown.
                using (var fs = new FileStream(o.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    SlaveClientSerializer.Load(Client, fs);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{201EB0FC-B389-4DAD-93CA-A306D8D990E0}"); 
            }
        }

        private void CommandSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var o = new SaveFileDialog
                            {
                                DefaultExt = ".mbs"
                            };
                if (o.ShowDialog() == false)
                {
                    return;
                }
                // FileMode.Create overwrites an existing file from its start; failures are logged
                // and swallowed as in LoadSettings.
                using (var fs = new FileStream(o.FileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    SlaveClientSerializer.Serialize(Client, fs);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{D498A4D0-29E2-4261-B9A9-CAC24E37EF90}");
            }
        }

        private void CommandSortCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ComamndSortExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Both sets are sorted by address, whichever tab is selected.
            Client.Cache.InputRegisters.Sort(param => param.Address);
            Client.Cache.HoldingRegisters.Sort(param => param.Address);
        }

        protected virtual bool RaiseAvailableParamsFilter(ModBusParam obj)
        {
            // With no subscriber every parameter passes. With several, a multicast Predicate
            // returns only the last handler's result, so earlier handlers cannot exclude a
            // parameter.
            Predicate<ModBusParam> handler = AvailableParamsFilter;
            if (handler == null)
            {
                return true;
            }
            return handler(obj);
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            var parm = mi.DataContext as ModBusParam;
            if (parm == null)
            {
                return;
            }
            // A new instance of the DataContext's runtime type is added, so the object shown on
            // the menu never enters a register set itself.
            var newParam = (ModBusParam)Activator.CreateInstance(parm.GetType());
            (TcRegisters.SelectedIndex == 0
                 ? Client.Cache.InputRegisters
                 : Client.Cache.HoldingRegisters).AddNew(newParam);
        }

        private void SlaveControlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Client == null)
            {
                return;
            }
            // Runs on both showing and hiding, turning off the client's editor mode each time.
            Client.Settings.EditorActive = false;
        }

        private void CommandExportMapCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandExportMapExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var sb = new System.Text.StringBuilder();

            // Output is tab-separated text so fields fall into separate cells when pasted into a
            // spreadsheet. For DeviceNumber 3 this line reads "Slave ID: 3", and the resource
            // title repeats the number as {0} with AddressType as {1}.
            sb.AppendLine($"Slave ID: {Client.Settings.DeviceNumber}\t \t \t \t ");
            sb.AppendLine(String.Format(Properties.Resources.SlaveControl_CommandExportMapTitle, Client.Settings.DeviceNumber, Client.Settings.AddressType));
            
            sb.AppendLine("Input\t \t \t \t");
            foreach (var param in Client.Cache.InputRegisters)
            {
                // Each row holds address, name, type text, length, description and comment.
                sb.AppendLine($"{param.Address}\t{param.Name}\t{param.ParamTypeStr}\t{param.Length}\t{param.Description}\t{param.Comment}");
            }
            sb.AppendLine("Holding\t \t \t \t ");
            foreach (var param in Client.Cache.HoldingRegisters)
            {
                sb.AppendLine($"{param.Address}\t{param.Name}\t{param.ParamTypeStr}\t{param.Length}\t{param.Description}\t{param.Comment}");
            }
            CustomClipboard.SetText(sb.ToString());
            ModBusMessageHelper.ShowMessage(Properties.Resources.SlaveControl_CopiedToClipboard);
        }
    }
}
