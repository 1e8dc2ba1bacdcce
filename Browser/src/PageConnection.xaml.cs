/*
 * Code-behind for a connection page. It writes a network settings INI file from five checked text
 * boxes into a folder the user picks. It also copies the selected device's address into an edit
 * field, checks and normalises the new address, and applies it with the device set to Idle. It can
 * open the device's web interface, start Windows tools, go back, or show help. The browser and
 * manual pages are kept on NavigatorHelper, created on first use and reused by later calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Browser.Properties;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welnovel.MoxaManagement;
using MessageBox = System.Windows.MessageBox;
using Clipboard = System.Windows.Clipboard;

namespace Browser
{
	/// <summary>
	/// Interaction logic for PageConnection.xaml
	/// </summary>
	[Localizable(false)]
	public partial class PageConnection : Page, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the handler to a local before the null test keeps a handler that is removed
			// between the test and the call from causing a null reference.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) 
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private Moxa _selectedMoxa;
		/// <summary>
		/// The device the other handlers act on. SelectIpSelectionChanged copies its address into
		/// NewMoxaIp, and the apply and expert handlers read it.
		/// </summary>
		public Moxa SelectedMoxa
		{ 
			get { return _selectedMoxa; }
			set
			{ 
				_selectedMoxa = value;
				OnPropertyChanged("SelectedMoxa");
			}
		}

		private string _newMoxaIp;
		/// <summary>
		/// The address text being edited. NewIpChanged puts this value back into the box when the
		/// typed text fails the pattern, and Pm2IpApplyClick writes it back in normalised form.
		/// </summary>
		public string NewMoxaIp
		{ 
			get { return _newMoxaIp; }
			set
			{ 
				_newMoxaIp = value;
				OnPropertyChanged("NewMoxaIp");
			}
		}

		public PageConnection()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Only the shape is tested: four dot-separated runs of one to three digits, found anywhere
		/// in the text. Digit values are not range-checked here.
		/// </summary>
		private static bool IsIpAddress(string address)
		{
			Regex ipRegex = new Regex(@"\b(?:\d{1,3}\.){3}\d{1,3}\b");
			return ipRegex.IsMatch(address);
		}

		private void Pm3IpSaveClick(object sender, RoutedEventArgs e)
		{
			// All five fields must pass before anything is built or written; if any fails, only
			// the error message is shown.
			if (IsIpAddress(Pm3NewIp.Text) && IsIpAddress(Pm3NewMask.Text) && IsIpAddress(Pm3NewGateway.Text) &&
				IsIpAddress(Pm3NewIpUsb.Text) && IsIpAddress(Pm3NewMaskUsb.Text))
			{
				var settingsData = string.Empty;
				settingsData += "[SETTINGS]" + Environment.NewLine;
				settingsData += "Name=1.ini" + Environment.NewLine;
				settingsData += Environment.NewLine;
				settingsData += "[COMMON]" + Environment.NewLine;
				settingsData += "IPAddress = " + Pm3NewIp.Text + Environment.NewLine;
				settingsData += "IPMask = " + Pm3NewMask.Text + Environment.NewLine;
				settingsData += "USBIPAddress = " + Pm3NewIpUsb.Text + Environment.NewLine;
				settingsData += "USBIPMask = " + Pm3NewMaskUsb.Text + Environment.NewLine;
				settingsData += "DefaultGateway = " + Pm3NewGateway.Text;
				settingsData = settingsData.Replace(" ", "");
				// If the dialog is cancelled, nothing is written and no message is shown.
				var folderBrowser = new System.Windows.Forms.FolderBrowserDialog{Description = Properties.Resources.ConnectionSelectUsb, ShowNewFolderButton = false, RootFolder = Environment.SpecialFolder.MyComputer};
				if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// CreateDirectory makes the settings subfolder when it is missing and does
					// nothing when it exists, so the write below always has a target folder.
					Directory.CreateDirectory(Path.Combine(folderBrowser.SelectedPath, "settings"));
					// WriteAllText replaces any existing 1.ini. Encoding.UTF8 writes a byte order
					// mark at the start of the file.
					File.WriteAllText(Path.Combine(folderBrowser.SelectedPath, "settings", "1.ini"), settingsData, Encoding.UTF8);
					MessageBox.Show(Properties.Resources.ConnectionSavePm3IpResult);
				}
			}
			else
			{
				MessageBox.Show(Properties.Resources.ConnectionIpIncorrect);
			}
		}

		private void SelectIpSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var m = SelectedMoxa;
			// When the selection is cleared, the edit field keeps its last text.
			if (m == null) return;
			NewMoxaIp = m.IpAddress.ToString();
		}

		private void Pm2IpApplyClick(object sender, RoutedEventArgs e)
		{
			var m = SelectedMoxa;
			if (m == null)
			{
				return;
			}
			int octet;
			var parts = NewMoxaIp.Split('.');
			if (parts.Length != 4 || parts.Any(p => !int.TryParse(p, out octet) || octet < 0 || octet > 255))
			{
				MessageBox.Show(Properties.Resources.ConnectionIpIncorrect);
				return;
			}
			var apiIp = parts.Select(int.Parse);
			NewMoxaIp = string.Join(".", apiIp);
			var ip = IPAddress.Parse(NewMoxaIp);
			// Sends the new address together with the Idle operation mode.
			m.SetSettings(ip, OperationMode.Idle);
		}

		private void Pm2IpExpertClick(object sender, RoutedEventArgs e)
		{
			var m = SelectedMoxa;
			var url = m != null ? "http://" + m.IpAddress : "http://" + NewMoxaIp;
			if (!IsValidIp(url))
			{
				return;
			}

			// The browser page is created only once; later calls navigate the same instance.
			if (NavigatorHelper.WebBrowser == null)
			{
				NavigatorHelper.WebBrowser = new PageWebBrowser();
			}
			NavigatorHelper.WebBrowser.WBrowser.Navigate(url);
			if (NavigationService != null)
			{
				NavigationService.Navigate(NavigatorHelper.WebBrowser);
			}
		}

		private static bool IsValidIp(string address)
		{
			var ipRegex = new Regex(@"\b(?:\d{1,3}\.){3}\d{1,3}\b");
			return ipRegex.IsMatch(address);
		}

		private void NewIpChanged(object sender, TextChangedEventArgs e)
		{
			var ipBox = (TextBox)sender;
			if (ipBox == null)
			{
				return;
			}
			if (!IsValidIp(ipBox.Text))
			{
				ipBox.Text = NewMoxaIp;
			}
		}

		/// <summary>
		/// One handler is shared by several buttons and chooses its action by the button's Name;
		/// names that are not listed do nothing. NCPA.CPL opens Network Connections, and
		/// devmgmt.msc opens Device Manager.
		/// </summary>
		private void ButtonClick(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button == null)
			{
				return;
			}
			var name = button.Name;
			switch (name)
			{
				case "Pm3CompIp":
				case "Pm2CompIp":
					Process.Start("control.exe", "NCPA.CPL");
					break;
				case "Pm3Panel":
				case "Pm2Panel":
					Process.Start(NavigatorHelper.PathPanel20);
					break;
				case "Pm2Ports":
				case "Pm1Ports":
					Process.Start("devmgmt.msc");
					break;
			}
		}

		private void BackClick(object sender, RoutedEventArgs e)
		{
			if (NavigationService != null)
			{
				// Goes back only when there is a history entry to go back to.
				if (NavigationService.CanGoBack)
				{
					NavigationService.GoBack();
				}
			}
		}

		private void HelpClick(object sender, RoutedEventArgs e)
		{
			var manual = NavigatorHelper.GetDocPathByHelpId("navigator_connections");
			if (NavigationService == null)
			{
				return;
			}
			// The shared manual page is created once. OpenDocument runs on every call, so a page
			// that already exists still loads the connection help document.
			if (NavigatorHelper.Manuals == null)
			{
				NavigatorHelper.Manuals = new PageManuals(manual);
			}
			NavigationService.Navigate(NavigatorHelper.Manuals);
			NavigatorHelper.Manuals.OpenDocument(manual);
		}
	}
}
